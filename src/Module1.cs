/*
 * Reads data from a smart card through SCAPI calls and, after a PIN check and a match against the
 * first command-line argument, saves a returned name to vpout.txt. The first reader is listed,
 * opened and queried, two applets are selected in turn, and data and card info are read into
 * preallocated space-filled strings. The PIN and match steps run whether or not that reader block
 * succeeded. Each step goes on only if the previous call returned 0.
 */
using VP.My;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace VP
{
	[StandardModule]
	internal sealed class Module1
	{
		[STAThread]
		public static void Main()
		{
			StreamWriter writer;
			string readerList;

			// transaction and cindex get the sentinels 99 and -99 before each call, so a value
			// seen afterwards was written by that call.
			int transaction = 99;
			int PINLen = 0;
			int cindex = -99;
			byte[] capdu = new byte[65];

			int caplength = 0;

			Utilities utilities = new Utilities();
			// ListReader fills this 1000-character buffer, and Trim then drops the unused padding.
			readerList = Strings.Space(1000);
			transaction = SCAPI.ListReader(ref readerList, ref cindex);
			readerList = readerList.Trim();

			if (readerList.Length > 0)
			{
				// The first two characters of the listed text are skipped to get the reader name.
				string reader = readerList.Substring(2);
				Console.Write(reader);

				transaction = 99;
				cindex = -99;
				transaction = SCAPI.OpenReader(ref reader, ref cindex);

				if (transaction == 0)
				{
					transaction = 99;
					cindex = -99;

					var cardATR = Strings.Space(100);
					int qtychar = 0;
					int cardATL = 100;

					int protocol = -999;
					transaction = SCAPI.GetCardStatus(ref cardATR, ref qtychar, cardATL, ref protocol, ref cindex);


					transaction = 99;
					cindex = -99;
					utilities.Str2Bin("A000000054480001", ref capdu, ref caplength);
					transaction = SCAPI.SelectApplet(ref capdu[0], caplength, ref cindex);

					if (transaction == 0)
					{
						transaction = 99;
						cindex = -99;

						int offsetHigh = 0;
						const int offsetLow = 4;
						const int dateBytesToRead = 13;

						string cprDate;
						// The string is sized to the 13 bytes ReadData reads at offset 4.
						cprDate = Strings.Space(dateBytesToRead);

						transaction = SCAPI.ReadData(offsetHigh, offsetLow, dateBytesToRead, ref cprDate, ref cindex);




						utilities.Str2Bin("A000000084060002", ref capdu, ref caplength); //pasive app
						transaction = SCAPI.SelectApplet(ref capdu[0], caplength, ref cindex);

						string serial = Strings.Space(16);
						string prompt = Strings.Space(20);
						string model = Strings.Space(20);

						string PINCDE = Strings.Space(20);
						string DOB = Strings.Space(20);


						transaction = SCAPI.GetCardInfo(ref serial, ref PINCDE, ref DOB, ref prompt, ref model, ref cindex);

					}

				}
				else
				{
					Console.WriteLine(Environment.NewLine + "[" + transaction.ToString() + "] " + cindex.ToString());
				}
			}


			utilities.Str2Bin("A000000084060002", ref capdu, ref caplength);
			transaction = SCAPI.SelectApplet(ref capdu[0], caplength, ref cindex);

			transaction = SCAPI.VerifyPIN(1, 0, ref PINLen, ref cindex);
			Console.WriteLine(transaction);
			if (transaction == 0)
			{
				int type = 0;
				int mid = 1;

				string matchbuff;
				string inbuf;

				int buflen = 0;
				int outlen = 0;
				int result = 0;

				string[] args;
				// GetCommandLineArgs puts the program path in args[0], so args[1] is the first
				// user argument.
				args = Environment.GetCommandLineArgs();
				if (args.Length < 2)
				{
					Console.WriteLine("No finger text given.");
					return;
				}
				Console.WriteLine("1" + args[1]);
				matchbuff = utilities.Bin2Str(ref args[1], 32);
				buflen = matchbuff.Length;

				// outlen passes the 64-character capacity of inbuf to GetMatchStatus.
				inbuf = Strings.Space(64);
				outlen = 64;
				result = 0;
				transaction = SCAPI.GetMatchStatus(mid, type, ref matchbuff, buflen, ref inbuf, ref outlen, ref result, ref cindex);
				if (transaction == 0)
					if (result == 1)
					{
						string fileName;
						// fileSize passes in the 255-character capacity of fileName; after the call it holds
						// the length of the name.
						int fileSize = 255;

						fileName = Strings.Space(fileSize);

						transaction = SCAPI.EnvelopeGMSx(1, ref inbuf, outlen, ref fileName, ref fileSize, ref cindex);

						if (transaction == 0)
						{
							// Only the first fileSize characters are kept; for example, 12 keeps
							// 12 of the 255.
							fileName = Strings.Left(fileName, fileSize);
							Console.Write(fileName);

							// Check if the file exists before creating a new one		
							if (File.Exists("vpout.txt"))
								File.Delete("vpout.txt");
							// The file is deleted first, so the append writer leaves only this
							// name, UTF-8 without a byte order mark.
							System.Text.Encoding utf8 = new System.Text.UTF8Encoding(false);
							writer = My.MyProject.Computer.FileSystem.OpenTextFileWriter("vpout.txt", true, utf8);
							writer.Write(fileName);
							writer.Close();
						}
					}
			}

		}
	}


}
