using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's scene for a test, with its own save folder, so no test sees another's state.
/// </summary>
public static class TestScene {
	public static void Start() {
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Settings.Apply(dir);
		Host.Quiet = true;
		// The Parse stand-in answers on worker threads: on two cores the pool would add them too slowly for Until.
		ThreadPool.SetMinThreads(8, 8);
		AdsStandIn.Reset();
		GoogleIABStandIn.Reset();
		UmengStandIn.Events.Clear();
		Scene.Build();
		Commands.Threaded = false;
	}

	// Runs typed commands one after another, with the frames between them that a finger leaves.
	public static string Play(params string[] lines) {
		string last = "";
		foreach(string line in lines) {
			last = Commands.Run(line);
			Host.Frames(2);
		}
		return last;
	}

	// Frames pass (the services answer through the frame loop or worker threads) until the screen shows the text.
	public static string Until(string text) {
		string show = "";
		for(int i = 0; i < 400 && !(show = Scene.Show()).Contains(text); i++) {
			Host.Frame();
			Thread.Sleep(2);
		}
		Assert.Contains(text, show);
		return show;
	}
}
