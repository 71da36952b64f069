/// <summary>
/// Exposes one read-only IsReady flag.
/// </summary>
internal interface IReadyState
{
	bool IsReady
	{
		get;
	}
}
