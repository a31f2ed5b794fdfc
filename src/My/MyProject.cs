namespace VP.My
{
	// The one path of Visual Basic's My namespace that Module1 calls: Computer.FileSystem.OpenTextFileWriter.
	internal static class MyProject
	{
		internal static class Computer
		{
			internal class FileSystem : Microsoft.VisualBasic.FileIO.FileSystem
			{
			}
		}
	}
}
