// Stand-in for the engine's player: loads the main level and plays it with the commands read from standard input.
using System;

public static class Program
{
	public static void Main(string[] args)
	{
		MainLevel.Load();
		Commands commands = new Commands();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0)
				continue;
			Console.WriteLine("> " + line);
			if (line == "quit")
				break;
			string output = commands.Run(line);
			if (output.Length > 0)
				Console.WriteLine(output);
		}
	}
}
