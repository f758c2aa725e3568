// The engine's part, as a player does it for the first scene: an object with the StartGame script,
// then frames at about 30 a second until Application.Quit() or Ctrl-C. Each line "X Y" typed on
// standard input is a left click at that screen pixel (origin bottom left).
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

static class Program
{
	static void Main()
	{
		bool stop = false;
		Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop = true; };
		new Thread(ReadClicks) { IsBackground = true }.Start();

		new GameObject("StartGame").AddComponent<StartGame>();
		Stopwatch clock = Stopwatch.StartNew();
		double last = 0;
		while (!stop && !EngineLoop.QuitRequested)
		{
			Thread.Sleep(33);
			double now = clock.Elapsed.TotalSeconds;
			EngineLoop.Tick((float)(now - last));
			last = now;
		}
	}

	static void ReadClicks()
	{
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] parts = line.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 2 && float.TryParse(parts[0], out float x) && float.TryParse(parts[1], out float y))
				Input.QueueClick(x, y);
		}
	}
}
