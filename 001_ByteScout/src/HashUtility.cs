using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// md5 calc
/// </summary>	
static class HashUtility
{
	[ThreadStatic]
	static MD5 md5 = null;

	/// <summary>
	/// Computes MD5 fingerprint. MD5 implementation is not thread-safe,
	/// so we store that in TLS
	/// </summary>
	/// <param name="text"></param>
	/// <returns></returns>
	public static string ComputeHexHash( string text )
	{
		StringBuilder builder = new StringBuilder();
		if( !string.IsNullOrEmpty( text ) )
		{
			if( null == md5 )
			{
				md5 = MD5.Create();
			}

			byte[] hash = HashUtility.md5.ComputeHash( Encoding.Default.GetBytes( text ) );
			for( int i = 0; i < hash.Length; ++i )
			{
				byte b = hash[i];
				builder.Append( b.ToString( "x2" ) );
			}
		}
		return builder.ToString();
	}
}
