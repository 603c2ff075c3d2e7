// Stand-in for Unity's engine (UnityEngine), not Unity: PlayerPrefs, Time, Screen, Input, Debug, Application,
// Resources, WWW, textures, camera, audio and coroutines. Settings live on Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine {
	/// <summary>Saved values, kept as JSON in Host.PlayerPrefsFile (written on each change, read on first use and on Host.Reset).</summary>
	public static class PlayerPrefs {
		class Store {
			public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
		}
		static Store store;
		static readonly object gate = new object();
		static Store S { get { return store ??= Read(); } }

		internal static void Load() { lock (gate) store = Read(); }
		static Store Read() {
			try {
				if (File.Exists(Host.PlayerPrefsFile)) return JsonSerializer.Deserialize<Store>(File.ReadAllText(Host.PlayerPrefsFile)) ?? new Store();
			} catch (Exception e) { Debug.LogWarning("PlayerPrefs: unreadable " + Host.PlayerPrefsFile + ": " + e.Message); }
			return new Store();
		}
		/// <summary>
		/// Runs on every Set and Delete call, so a value reaches the file without Save; Unity keeps
		/// changes in memory until Save or quit.
		/// </summary>
		static void Write() {
			string dir = Path.GetDirectoryName(Path.GetFullPath(Host.PlayerPrefsFile));
			Directory.CreateDirectory(dir);
			File.WriteAllText(Host.PlayerPrefsFile, JsonSerializer.Serialize(S));
		}
		static void Remove(string key) { S.Ints.Remove(key); S.Floats.Remove(key); S.Strings.Remove(key); }

		public static int GetInt(string key, int defaultValue = 0) { lock (gate) return S.Ints.TryGetValue(key, out int v) ? v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { lock (gate) return S.Floats.TryGetValue(key, out float v) ? v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { lock (gate) return S.Strings.TryGetValue(key, out string v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { lock (gate) { Remove(key); S.Ints[key] = value; Write(); } }
		public static void SetFloat(string key, float value) { lock (gate) { Remove(key); S.Floats[key] = value; Write(); } }
		public static void SetString(string key, string value) { lock (gate) { Remove(key); S.Strings[key] = value ?? ""; Write(); } }
		public static bool HasKey(string key) { lock (gate) return S.Ints.ContainsKey(key) || S.Floats.ContainsKey(key) || S.Strings.ContainsKey(key); }
		public static void DeleteKey(string key) { lock (gate) { Remove(key); Write(); } }
		public static void DeleteAll() { lock (gate) { store = new Store(); Write(); } }
		public static void Save() { lock (gate) Write(); }
	}

	public static class Time {
		public static float deltaTime { get { return Host.DeltaTime; } }
		/// <summary>Game time in seconds at the start of this frame.</summary>
		public static float time { get { return (float)Host.time; } }
		public static int frameCount { get { return Host.FrameCount; } }
	}

	public static class Screen {
		public static int width { get { return Host.screenWidth; } }
		public static int height { get { return Host.screenHeight; } }
	}

	public struct Touch {
		public Vector2 position { get; internal set; }
	}

	public static class Input {
		/// <summary>
		/// Reports at most one touch, taken from Host.touch, where Unity reports every finger on
		/// the screen.
		/// </summary>
		public static int touchCount { get { return Host.touch.HasValue ? 1 : 0; } }
		public static Touch GetTouch(int index) {
			if (index != 0 || !Host.touch.HasValue) throw new IndexOutOfRangeException("Index out of bounds.");
			return new Touch { position = Host.touch.Value };
		}
	}

	public static class Debug {
		public static void Log(object message) { if (!Host.Quiet) Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { if (!Host.Quiet) Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { if (!Host.Quiet) Console.Error.WriteLine("Error: " + message); }
	}

	public static class Application {
		/// <summary>
		/// Opens nothing: the URL is only added to Host.OpenedUrls, where Unity hands it to the
		/// system to open.
		/// </summary>
		public static void OpenURL(string url) { Host.OpenedUrls.Add(url); }
	}

	public class TextAsset : Object {
		public string text { get; internal set; }
	}

	public static class Resources {
		/// <summary>The file under Host.ResourcesFolder whose path without extension is `path`, as a TextAsset; null if none.</summary>
		public static Object Load(string path) {
			string full = Path.Combine(Host.ResourcesFolder, path.Replace('/', Path.DirectorySeparatorChar));
			string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			string file = Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
				.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == stem);
			return file == null ? null : new TextAsset { name = stem, text = File.ReadAllText(file) };
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>A running coroutine; resumed once a frame (after Update) when what it yielded is done.</summary>
	public sealed class Coroutine : YieldInstruction {
		internal readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		object waitingFor;
		double until;
		int steppedAt = -1;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

		internal void Resume() {
			if (done) return;
			if (owner.destroyed || !owner.go.activeInHierarchy) { done = true; return; }
			if (steppedAt == Host.CurrentFrame) return;
			if (waitingFor is WaitForSeconds && Host.time + 1e-6 < until) return;
			if (waitingFor is WWW w && !w.isDone) return;
			if (waitingFor is Coroutine c && !c.done) return;
			Step();
		}

		internal void Step() {
			steppedAt = Host.CurrentFrame;
			try {
				if (!routine.MoveNext()) { done = true; return; }
			} catch (Exception e) { Host.Report(e); done = true; return; }
			waitingFor = routine.Current;
			if (waitingFor is WaitForSeconds ws) until = Host.time + ws.seconds;
			else if (waitingFor is IEnumerator inner) waitingFor = owner.StartCoroutine(inner);
		}
	}

	/// <summary>A download: file:// URLs and URLs under a Host.UrlFolders prefix are read from this machine; done on a later frame.</summary>
	public class WWW : IDisposable {
		readonly int startFrame;
		byte[] data = new byte[0];
		readonly string err;

		public WWW(string url) {
			this.url = url;
			startFrame = Host.CurrentFrame;
			string bare = url.Split('?', '#')[0], path = null;
			if (bare.StartsWith("file://")) path = Uri.UnescapeDataString(bare.Substring(7));
			else foreach (KeyValuePair<string, string> kv in Host.UrlFolders.OrderByDescending(k => k.Key.Length))
				if (bare.StartsWith(kv.Key)) {
					path = Path.Combine(kv.Value, Uri.UnescapeDataString(bare.Substring(kv.Key.Length).TrimStart('/')));
					break;
				}
			if (path == null) err = "Couldn't resolve host";
			else if (!File.Exists(path)) err = bare.StartsWith("file://") ? "Couldn't open file " + path : "404 Not Found";
			else data = File.ReadAllBytes(path);
		}

		public string url { get; }
		public bool isDone { get { return Host.CurrentFrame > startFrame; } }
		public string error { get { return err; } }
		public byte[] bytes { get { return data; } }
		public string text { get { return Encoding.UTF8.GetString(data); } }
		/// <summary>A new texture on each access; the 8x8 placeholder when the bytes are no image.</summary>
		public Texture2D texture {
			get {
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(data);
				return t;
			}
		}
		/// <summary>Lets the downloaded bytes go.</summary>
		public void Dispose() { data = new byte[0]; }
	}

	public class Texture : Object {
		internal int w, h;
		public virtual int width { get { return w; } }
		public virtual int height { get { return h; } }
	}

	/// <summary>Holds PNG bytes; the size comes from the PNG header. No pixels are decoded.</summary>
	public class Texture2D : Texture {
		byte[] png;

		public Texture2D(int width, int height) { w = width; h = height; }

		/// <summary>
		/// Only a PNG header is recognised, so JPEG bytes, which Unity decodes, give the 8x8
		/// placeholder and false here.
		/// </summary>
		public bool LoadImage(byte[] data) {
			if (data != null && data.Length >= 24 && data[0] == 0x89 && Encoding.ASCII.GetString(data, 1, 3) == "PNG"
				&& Encoding.ASCII.GetString(data, 12, 4) == "IHDR") {
				w = BigEndian(data, 16);
				h = BigEndian(data, 20);
				png = data;
				return true;
			}
			w = h = 8; // Unity's "?" placeholder
			png = null;
			return false;
		}

		/// <summary>
		/// Returns the loaded PNG bytes unchanged, or a blank transparent PNG of the current size,
		/// where Unity encodes the texture's pixels.
		/// </summary>
		public byte[] EncodeToPNG() { return png != null ? (byte[])png.Clone() : BlankPng(w, h); }

		static int BigEndian(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }

		// A transparent RGBA image of the given size.
		static byte[] BlankPng(int width, int height) {
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
			byte[] header = new byte[13];
			Put(header, 0, width);
			Put(header, 4, height);
			header[8] = 8; // bits per channel
			header[9] = 6; // RGBA
			Chunk(png, "IHDR", header);
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true))
				zs.Write(new byte[(long)height * (width * 4 + 1)]); // each row: filter 0, then zero pixels
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void Put(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data) {
			byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray(), n = new byte[4];
			Put(n, 0, data.Length);
			s.Write(n);
			s.Write(body);
			uint crc = 0xFFFFFFFF;
			foreach (byte x in body) {
				crc ^= x;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			Put(n, 0, (int)~crc);
			s.Write(n);
		}
	}

	public class Camera : Behaviour {
		public float orthographicSize { get; set; } = 5f;
	}

	public class AudioClip : Object {
		/// <summary>
		/// The length, channel, frequency and stream arguments are ignored and the clip keeps only
		/// its name, while Unity builds a clip with those samples.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
			return new AudioClip { name = name };
		}
	}

	/// <summary>Plays nothing; each clip it is asked to play (on an active, enabled source) is added to Host.PlayedSounds.</summary>
	public class AudioSource : Behaviour {
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public void Play() { Played(clip); }
		/// <summary>
		/// Empty body: nothing plays here, and a clip that has been played stays in
		/// Host.PlayedSounds; Unity halts the playing clip.
		/// </summary>
		public void Stop() { }
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { Played(clip); }
		void Played(AudioClip c) {
			if (c != null && enabled && gameObject.activeInHierarchy) Host.PlayedSounds.Add(c.name);
		}
	}
}
