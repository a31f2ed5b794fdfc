// Stand-in for the card reader's SCAPI library: the reader, its PIN pad and the card in it, as reader.txt describes them.
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace VP
{
	internal static class SCAPI
	{
		static readonly string ReaderFile = Path.Combine(AppContext.BaseDirectory, "reader.txt");
		static readonly Dictionary<string, string> Card = File.Exists(ReaderFile)
			? File.ReadAllLines(ReaderFile).Where(l => l.Contains('=')).ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1))
			: new Dictionary<string, string>();
		static string applet;

		static string Value(string key)
		{
			return Card.GetValueOrDefault(key, "");
		}

		// Writes text at the start of a space-filled buffer, keeping the buffer's length.
		static void Put(ref string buffer, string text)
		{
			buffer = text.PadRight(buffer.Length).Substring(0, buffer.Length);
		}

		public static int ListReader(ref string list, ref int cindex)
		{
			if (Card.ContainsKey("Reader"))
				Put(ref list, "0:" + Value("Reader"));
			return 0;
		}

		public static int OpenReader(ref string reader, ref int cindex)
		{
			cindex = Card.ContainsKey("Reader") && reader == Value("Reader") ? 0 : -1;
			return cindex;
		}

		public static int GetCardStatus(ref string atr, ref int length, int size, ref int protocol, ref int cindex)
		{
			Put(ref atr, Value("ATR"));
			length = Value("ATR").Length;
			protocol = 1;
			return 0;
		}

		public static int SelectApplet(ref byte apdu, int length, ref int cindex)
		{
			string aid = Convert.ToHexString(MemoryMarshal.CreateReadOnlySpan(ref apdu, length));
			if (!Card.ContainsKey(aid))
				return 0x6A82;
			applet = aid;
			return 0;
		}

		public static int ReadData(int offsetHigh, int offsetLow, int length, ref string data, ref int cindex)
		{
			Put(ref data, Value(applet).Substring(offsetHigh * 256 + offsetLow, length));
			return 0;
		}

		public static int GetCardInfo(ref string serial, ref string pincde, ref string dob, ref string prompt, ref string model, ref int cindex)
		{
			Put(ref serial, Value("Serial"));
			Put(ref pincde, Value("PINCDE"));
			Put(ref dob, Value("DOB"));
			Put(ref prompt, Value("Prompt"));
			Put(ref model, Value("Model"));
			return 0;
		}

		// The PIN typed on the reader's pad is a line of standard input.
		public static int VerifyPIN(int reference, int mode, ref int length, ref int cindex)
		{
			if (applet == null)
				return 0x6986;
			string pin = Console.ReadLine() ?? "";
			length = pin.Length;
			return pin == Value("PIN") ? 0 : 0x6300;
		}

		public static int GetMatchStatus(int mid, int type, ref string match, int length, ref string response, ref int responseLength, ref int result, ref int cindex)
		{
			result = Strings.Left(match, length) == Value("Match") ? 1 : 0;
			if (result == 1)
			{
				Put(ref response, Value("Serial"));
				responseLength = Value("Serial").Length;
			}
			return 0;
		}

		public static int EnvelopeGMSx(int mode, ref string data, int length, ref string fileName, ref int fileSize, ref int cindex)
		{
			string envelope = Strings.Left(data, length);
			File.WriteAllText(envelope + ".gms", envelope);
			Put(ref fileName, Path.GetFullPath(envelope + ".gms"));
			fileSize = Path.GetFullPath(envelope + ".gms").Length;
			return 0;
		}
	}
}
