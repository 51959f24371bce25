// The start: builds the scene named on the command line, then reads commands from standard input
// (see README.md). It stands in for the engine's scene loading and frame loop.
using System;
using System.Linq;

public static class Program
{
	public static int Main(string[] args)
	{
		if (args.Length == 0) {
			Console.Error.WriteLine("usage: dotnet run --project example -- menu | match <GameMode> | single <mode> | portal");
			return 1;
		}
		Scenes.Build(args[0], string.Join(" ", args.Skip(1)));
		Console.Write(Host.Changes());
		string line;
		while ((line = Console.ReadLine()) != null) {
			Console.WriteLine("> " + line);
			Console.Write(Host.Execute(line));
		}
		return 0;
	}
}
