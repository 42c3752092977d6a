// The start: sets up the engine stand-in, boots the game and reads typed commands from standard input.
//   dotnet run -- [--url URL] [--timeout SECONDS] [--data FOLDER]
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
	const string Help = "commands: screen | press BUTTON [VALUE] | wait SECONDS | drive SECONDS [left|right] | boost SECONDS | turn | help | quit";

	public static int Main(string[] args)
	{
		string url = string.Empty;
		float timeout = 5f;
		string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TruckRacing");
		// Options come in pairs, so the loop steps by two and ignores a trailing flag with no
		// value. An unknown flag is skipped together with its value, and a bad --timeout number
		// throws before the game boots.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--url") url = args[i + 1];
			else if (args[i] == "--timeout") timeout = float.Parse(args[i + 1], CultureInfo.InvariantCulture);
			else if (args[i] == "--data") data = args[i + 1];
		}

		EngineHost.Reset(data);
		Game game = Game.Boot(url, timeout);
		Console.WriteLine(game.Describe());
		Console.WriteLine(Help);
		string line;
		// Ends at the end of input, when ReadLine gives null, or once Application.quitRequested is
		// set.
		while (!Application.quitRequested && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			// The second word is read as seconds for wait, drive and boost. A missing or
			// non-numeric word gives 1, so "wait" waits 1 second.
			float seconds = words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float s) ? s : 1f;
			Console.WriteLine("> " + line.Trim());
			switch (words[0])
			{
				case "screen": Console.Write(game.Describe()); break;
				case "press":
					if (words.Length < 2 || !game.Press(words[1], words.Length > 2 ? words[2] : null))
						Console.WriteLine("no such button here; buttons: " + string.Join(", ", game.ButtonsShown()));
					else Console.WriteLine("now on: " + game.ScreenName);
					break;
				case "wait": game.Wait(seconds); Console.WriteLine("now on: " + game.ScreenName); break;
				case "drive":
					// The side comes only from the third word. "drive 2 right" steers right, but
					// "drive right" drives for 1 second toward the node, because "right" lands in
					// the seconds slot.
					int side = words.Length > 2 ? (words[2] == "left" ? -1 : words[2] == "right" ? 1 : 0) : 0;
					game.Drive(seconds, false, side);
					Console.WriteLine("now on: " + game.ScreenName);
					break;
				case "boost": game.Drive(seconds, true); Console.WriteLine("now on: " + game.ScreenName); break;
				case "turn": game.Turn(); break;
				case "quit": Application.Quit(); break;
				default: Console.WriteLine(Help); break;
			}
		}
		EngineHost.Shutdown();
		return 0;
	}
}
