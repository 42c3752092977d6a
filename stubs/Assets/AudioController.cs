// Stand-in for the audio asset's AudioController: there is no sound here, so it prints what it plays.
using System;

public static class AudioController
{
	public static void Play(string audioID) { Console.WriteLine("Audio: " + audioID); }

	public static void PlayMusic(string audioID) { Console.WriteLine("Music: " + audioID); }
}
