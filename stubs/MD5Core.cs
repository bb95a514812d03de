// Stand-in for the MD5Core hashing helper: hands on to .NET's MD5. Own code.
using System;
using System.Security.Cryptography;
using System.Text;

public static class MD5Core
{
	/// <summary>Hex digest (lower case) of the UTF-8 bytes of the text.</summary>
	public static string GetHashString(string input)
	{
		return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(input)));
	}
}
