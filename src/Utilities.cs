using Microsoft.VisualBasic;
using System;
using System.Text;

namespace VP
{
	public class Utilities
	{
		// Hex digits into bytes from bin[0] on; length gets their count.
		public void Str2Bin(string hex, ref byte[] bin, ref int length)
		{
			byte[] bytes = Convert.FromHexString(hex);
			bytes.CopyTo(bin, 0);
			length = bytes.Length;
		}

		// The first size characters of text, each as two upper-case hex digits.
		public string Bin2Str(ref string text, int size)
		{
			return Convert.ToHexString(Encoding.Latin1.GetBytes(Strings.Left(text, size)));
		}
	}
}
