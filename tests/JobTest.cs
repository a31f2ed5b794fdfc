/*
 * Runs VP.dll as a child process under dotnet for each case and checks its exit code, its first
 * output line and whether it leaves vpout.txt in its working folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace VP.Tests
{
	public class JobTest
	{
		// Runs VP.dll as a user does, with the shipped card of stubs/reader.txt.
		[Theory]
		[InlineData("1234", "FINGER-01", "0", true)]
		[InlineData("1234", "FINGER-02", "0", false)]
		[InlineData("0000", "FINGER-01", "25344", false)]
		[InlineData("1234", null, "0", false)]
		public void ChecksTheCardHolder(string pin, string finger, string result, bool matched)
		{
			// A fresh folder for each run, so a vpout.txt found there can only come from this run.
			string folder = Directory.CreateTempSubdirectory().FullName;
			var start = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardInput = true, RedirectStandardOutput = true };
			start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "VP.dll"));
			if (finger != null)
				start.ArgumentList.Add(finger);
			using var vp = Process.Start(start);
			vp.StandardInput.WriteLine(pin);
			vp.StandardInput.Close();
			// Output is read to the end before waiting, so a full pipe cannot block the child.
			string output = vp.StandardOutput.ReadToEnd();
			vp.WaitForExit();
			Assert.Equal(0, vp.ExitCode);

			Assert.StartsWith("PinPad Reader" + result + Environment.NewLine, output);
			string vpout = Path.Combine(folder, "vpout.txt");
			Assert.Equal(matched, File.Exists(vpout));
			// vpout.txt holds a file path, and the text of the file it names is what gets
			// compared.
			if (matched)
				Assert.Equal("1234567890123456", File.ReadAllText(File.ReadAllText(vpout)));
		}
	}
}
