/// <summary>
/// What is being encrypted or decrypted: a string object or the data of a stream. Each has its own
/// crypt filter (/StrF and /StmF).
/// </summary>
internal enum CryptScope
{
	String,
	Stream
}
