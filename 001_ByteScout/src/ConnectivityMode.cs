internal enum ConnectivityMode
{
	Option0,
	Option1,
	Option2
}
