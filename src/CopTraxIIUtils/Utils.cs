using System;

namespace CopTraxIIUtils
{
	public static class Utils
	{
		/// <summary>
		/// Turns each pair of hex digits into one byte, in order.
		/// </summary>
		/// <param name="hex">Hex string.</param>
		public static byte[] HexStringToByteArray(String hex)
		{
			// Throws FormatException on an odd length or a non-hex character.
			return Convert.FromHexString(hex);
		}
	}
}
