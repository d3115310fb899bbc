// Stands in for the Unity engine (not rebuilt): input, time, screen, log, application, saved
// preferences, resources and the layer matrix, as far as the game's scripts call them.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine {
	public enum KeyCode {
		Space
	}

	public enum RuntimePlatform {
		OSXEditor, WindowsEditor, LinuxPlayer
	}

	public class Gyroscope {
		public Vector3 gravity;
	}

	/// <summary>Keys and buttons share one set of names; the host holds them frame by frame.</summary>
	public static class Input {
		internal static HashSet<string> held = new HashSet<string>();
		internal static HashSet<string> before = new HashSet<string>();
		internal static Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly Gyroscope device = new Gyroscope();

		public static bool GetKeyDown(string name) { return held.Contains(name) && !before.Contains(name); }
		public static bool GetKeyDown(KeyCode key) { return GetKeyDown(key.ToString().ToLowerInvariant()); }
		public static bool GetButtonDown(string buttonName) { return GetKeyDown(buttonName); }
		public static bool GetButtonUp(string buttonName) { return !held.Contains(buttonName) && before.Contains(buttonName); }

		public static float GetAxis(string axisName) {
			float value;
			return axes.TryGetValue(axisName, out value) ? value : 0;
		}

		/// <summary>The device's tilt: lying flat unless the host sets another.</summary>
		public static Vector3 acceleration { get { return Host.tilt; } }
		public static Gyroscope gyro { get { return device; } }
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1;
	}

	public static class Screen {
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}
	}

	public static class Application {
		/// <summary>A player, not an editor.</summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		/// <summary>Clears the scene and builds the named one at the end of the frame.</summary>
		public static void LoadLevel(string name) {
			Host.loads.Add(new KeyValuePair<string, bool>(name, false));
		}

		/// <summary>Builds the named scene beside what is there at the end of the frame.</summary>
		public static void LoadLevelAdditive(string name) {
			Host.loads.Add(new KeyValuePair<string, bool>(name, true));
		}

		public static bool isLoadingLevel { get { return Host.loads.Count > 0; } }

		/// <summary>Nothing renders, so the picture is a blank (black) PNG of the screen's size.</summary>
		public static void CaptureScreenshot(string filename) {
			var pixels = new MemoryStream();
			using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal)) {
				zlib.Write(new byte[(Screen.width * 3 + 1) * Screen.height]);
			}
			byte[] header = new byte[13];
			System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header, Screen.width);
			System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), Screen.height);
			header[8] = 8;
			header[9] = 2;
			using (FileStream file = File.Create(filename)) {
				file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
				WriteChunk(file, "IHDR", header);
				WriteChunk(file, "IDAT", pixels.ToArray());
				WriteChunk(file, "IEND", new byte[0]);
			}
		}

		static void WriteChunk(Stream stream, string type, byte[] data) {
			byte[] chunk = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			uint crc = 0xFFFFFFFF;
			foreach (byte b in chunk) {
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			byte[] number = new byte[4];
			System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
			stream.Write(number);
			stream.Write(chunk);
			System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
			stream.Write(number);
		}
	}

	/// <summary>Kept in a plain text file, a "key value" line each: PLAYERPREFS_FILE names it, else
	/// PlayerPrefs.txt next to the program.</summary>
	public static class PlayerPrefs {
		static string path {
			get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt"); }
		}

		static Dictionary<string, int> Read() {
			if (!File.Exists(path)) return new Dictionary<string, int>();
			return File.ReadAllLines(path).Select(line => line.Split(' ')).Where(pair => pair.Length == 2)
				.ToDictionary(pair => pair[0], pair => int.Parse(pair[1]));
		}

		public static bool HasKey(string key) {
			return Read().ContainsKey(key);
		}

		public static int GetInt(string key) {
			int value;
			return Read().TryGetValue(key, out value) ? value : 0;
		}

		public static void SetInt(string key, int value) {
			Dictionary<string, int> prefs = Read();
			prefs[key] = value;
			File.WriteAllLines(path, prefs.Select(pair => pair.Key + " " + pair.Value));
		}
	}

	public static class Resources {
		/// <summary>Each file of Resources/path next to the program, in name order, is one Transform
		/// named after the file, with a child at each "x y z" line.</summary>
		public static Object[] LoadAll(string path, Type systemTypeInstance) {
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			if (!Directory.Exists(folder)) return new Object[0];
			var sets = new List<Object>();
			foreach (string file in Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal)) {
				var set = new GameObject(Path.GetFileNameWithoutExtension(file));
				foreach (string line in File.ReadAllLines(file)) {
					float[] p = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(n => float.Parse(n, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
					if (p.Length != 3) continue;
					var block = new GameObject(set.name + " block");
					block.transform.parent = set.transform;
					block.transform.localPosition = new Vector3(p[0], p[1], p[2]);
				}
				sets.Add(Host.Prefab(set).transform);
			}
			return sets.ToArray();
		}
	}

	public static class Physics {
		internal static HashSet<int> ignored = new HashSet<int>();

		public static void IgnoreLayerCollision(int layer1, int layer2) {
			ignored.Add(Pair(layer1, layer2));
		}

		internal static bool Ignores(int layer1, int layer2) {
			return ignored.Contains(Pair(layer1, layer2));
		}

		static int Pair(int layer1, int layer2) {
			return Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2);
		}
	}
}
