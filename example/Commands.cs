using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

/// <summary>
/// One typed command a line, each doing what a finger does: tap NAME, tap ROW COL (a cube),
/// swipe ROW COL up|down|left|right, frames N, wait SECONDS, show, quit.
/// </summary>
public static class Commands {
	// Set by the program when a frame thread runs the loop at real speed; otherwise frames run here.
	public static bool Threaded;

	public static string Run(string line) {
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if(w.Length == 0) {
			return "";
		}
		switch(w[0]) {
		case "tap":
			int row, colum;
			if(w.Length == 3 && int.TryParse(w[1], out row) && int.TryParse(w[2], out colum)) {
				return Swipe(row, colum, "none");
			}
			return Tap(string.Join(" ", w, 1, w.Length - 1));
		case "swipe":
			if(w.Length < 4) {
				return "usage: swipe ROW COL up|down|left|right";
			}
			return Swipe(int.Parse(w[1]), int.Parse(w[2]), w[3]);
		case "frames":
			Frames(int.Parse(w[1]));
			return "";
		case "wait":
			Wait(double.Parse(w[1], CultureInfo.InvariantCulture));
			return "";
		case "show":
			return Locked(() => Scene.Show());
		case "quit":
			return "";
		}
		return "unknown command: " + w[0];
	}

	static string Locked(Func<string> f) {
		lock(Program.FrameLock) {
			return f();
		}
	}

	static string Tap(string name) {
		return Locked(() => {
			GameObject go = Scene.Find(name);
			if(go == null) {
				return "no " + name + " on the screen";
			}
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			return "";
		});
	}

	// Touch 0 goes down on the cube at (row, colum) and moves 40 pixels the given way, or not at all for a tap.
	static string Swipe(int row, int colum, string dir) {
		return Locked(() => {
			GameCube cube = null;
			foreach(GameObject go in Host.Objects()) {
				GameCube c = go != null && go.activeInHierarchy ? go.GetComponent(typeof(GameCube)) as GameCube : null;
				if(c != null && c.GetCOX() == row && c.GetCOY() == colum && !c.IsDestroying()) {
					cube = c;
				}
			}
			if(cube == null) {
				return "no cube at " + row + " " + colum;
			}
			float dx = dir == "left" ? -40 : dir == "right" ? 40 : 0;
			float dy = dir == "down" ? -40 : dir == "up" ? 40 : 0;
			Host.Touch(300, 500);
			cube.gameObject.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			Host.Touch(300 + dx, 500 + dy);
			cube.gameObject.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			Host.EndTouch();
			return "";
		});
	}

	static void Frames(int n) {
		if(Threaded) {
			int end = Host.FrameCount + n;
			while(Host.FrameCount < end) {
				Thread.Sleep(5);
			}
		} else {
			Host.Frames(n);
		}
	}

	// Lets real seconds pass; the game's timers read the clock.
	static void Wait(double seconds) {
		if(Threaded) {
			Thread.Sleep(TimeSpan.FromSeconds(seconds));
			return;
		}
		Stopwatch watch = Stopwatch.StartNew();
		int frames = 0;
		while(watch.Elapsed.TotalSeconds < seconds) {
			Host.Frame();
			frames++;
			double ahead = frames * Host.DeltaTime - watch.Elapsed.TotalSeconds;
			if(ahead > 0) {
				Thread.Sleep(TimeSpan.FromSeconds(ahead));
			}
		}
	}
}
