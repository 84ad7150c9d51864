/*
 * Console driver: boots with the data path and highscore base taken from environment variables,
 * then echoes and runs each input line. Parse errors are reported without stopping; it ends when
 * Run returns false and sends quit at end of input.
 */
using System;
using System.IO;

public static class Program
{
	public static void Main()
	{
		string dataPath = Environment.GetEnvironmentVariable("GAME_DATA") ?? "./save";
		string highscoreUrl = Environment.GetEnvironmentVariable("HIGHSCORE_URL") ?? "http://127.0.0.1:8089/";
		Start.Boot(Path.GetFullPath(dataPath), highscoreUrl, 1);
		string line;
		while((line = Console.ReadLine()) != null) {
			Console.WriteLine("> " + line);
			try {
				if(!Start.Run(line, Console.Out)) {
					return;
				}
			} catch(Exception e) when(e is FormatException || e is ArgumentException || e is IndexOutOfRangeException) {
				Console.WriteLine("bad command: " + e.Message);
			}
		}
		Start.Run("quit", Console.Out);
	}
}
