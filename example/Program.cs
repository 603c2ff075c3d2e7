using System;
using System.IO;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: does Unity's part as the host. It builds the scene, runs the frame loop at real speed
/// on its own thread and reads one command a line from standard input.
/// </summary>
public static class Program {
	public static readonly object FrameLock = new object();

	public static void Main(string[] args) {
		Settings.Apply(Environment.GetEnvironmentVariable("GAME_SAVE_DIR") ?? "save");
		Host.Quiet = Environment.GetEnvironmentVariable("UNITY_LOG") != "1";
		Scene.Build();
		Commands.Threaded = true;
		bool running = true;
		Thread loop = new Thread(() => {
			while(running) {
				lock(FrameLock) {
					Host.Frame();
				}
				Thread.Sleep(TimeSpan.FromSeconds(Host.DeltaTime));
			}
		});
		loop.IsBackground = true;
		loop.Start();
		string line;
		while((line = Console.ReadLine()) != null) {
			if(line.Trim() == "quit") {
				break;
			}
			string answer = Commands.Run(line);
			if(answer.Length > 0) {
				Console.WriteLine(answer.TrimEnd());
			}
		}
		running = false;
		loop.Join();
	}
}
