using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;



public class MiniMD5
{
	// Returns the MD5 Hash of the string as lowercase hex
	public static string md5Hash( string toHash )
	{
		// step 1, calculate MD5 hash from input
		var md5 = new MD5CryptoServiceProvider();
		// Encoding.Default depends on the platform, so non-ASCII input can hash differently on
		// different devices.
		string hash = BitConverter.ToString( md5.ComputeHash( Encoding.Default.GetBytes( toHash ) ) );
		// The hex pairs from BitConverter come with dashes; joining them and lowering the case
		// gives the usual 32-character lowercase hex form.
		hash = hash.Replace( "-", string.Empty ).ToLower();
		
		return hash;
	}
	
}



public static class MiniMD5Extensions
{

	public static string toMD5( this string toHash )
	{
		return MiniMD5.md5Hash( toHash );
	}

}
