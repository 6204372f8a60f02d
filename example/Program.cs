// Starts the game and plays the host's part: commands from standard input, one a line; a seed may be given.
using System;

public static class Program
{
	public static void Main(string[] args)
	{
		Host.Start(args.Length > 0 ? int.Parse(args[0]) : Environment.TickCount);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Host.Run(line);
		}
	}
}
