// The start: plays the engine's part. Builds GameCore and the splash scene, runs it, then the game
// screen with the emulator, and writes the last frame as a PNG.
using System;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : 120;
		string png = args.Length > 1 ? args[1] : "frame.png";

		Scenes.Register(Scenes.BuildGameCore());
		UnityEngine.SceneManagement.SceneManager.LoadScene("Splash");
		EngineHost.RunFrames(30);
		UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
		for (int i = 0; i < frames; i++)
		{
			EngineHost.Frame();
			// Real time, so the emulator thread steps between the engine's frames.
			Thread.Sleep(16);
		}

		PhoenixManager phoenix = UnityEngine.Object.FindObjectOfType<PhoenixManager>();
		File.WriteAllBytes(png, Scenes.ScreenShot(phoenix).EncodeToPNG());
		Console.WriteLine("FPS text: " + phoenix.txtFPS.text.Replace("\n", " | "));
		Console.WriteLine("Wrote " + png);
		EngineHost.SendQuit();
		UnityEngine.Object.Destroy(phoenix.gameObject);
		EngineHost.Frame();
		return 0;
	}
}
