/*
 * Stand-in for the engine: Screen, Time, PlayerPrefs (a file), Application, Debug, SystemInfo and
 * TextAsset, configured by Engine settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using System.Text;

namespace UnityEngine {
	public enum RuntimePlatform {
		IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
	}
	/// <summary>
	/// Unity also defines a value for a carrier data network, so reachability in this stub is only
	/// ever none or the local network.
	/// </summary>
	public enum NetworkReachability {
		NotReachable = 0, ReachableViaLocalAreaNetwork = 2
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	// Size from the setting "screen" ("WxH", default 480x800).
	public static class Screen {
		static int Dim(int i) {
			var parts = Engine.Setting("screen", "480x800").ToLowerInvariant().Split('x');
			return int.Parse(parts[i], CultureInfo.InvariantCulture);
		}
		public static int width {
			get {
				return Dim(0);
			}
		}
		public static int height {
			get {
				return Dim(1);
			}
		}
		public static int sleepTimeout = SleepTimeout.SystemSetting;
		public static bool showCursor = true;
		public static bool lockCursor;
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	// Kept in the file named by the setting "prefs" (written on every change, read on first use); memory only without it.
	public static class PlayerPrefs {
		static Dictionary<string, object> values;
		static string file;

		internal static void Forget() {
			values = null;
			file = null;
		}

		static Dictionary<string, object> Values {
			get {
				if (values != null) {
					return values;
				}
				values = new Dictionary<string, object>();
				file = Engine.Setting("prefs", null);
				if (file == null || !File.Exists(file)) {
					return values;
				}
				foreach (var line in File.ReadAllLines(file)) {
					var p = line.Split(new[] { '\t' }, 3);
					if (p.Length < 3) {
						continue;
					}
					string key = Unescape(p[1]), v = p[2];
					if (p[0] == "int") {
						values[key] = int.Parse(v, CultureInfo.InvariantCulture);
					} else if (p[0] == "float") {
						values[key] = float.Parse(v, CultureInfo.InvariantCulture);
					} else {
						values[key] = Unescape(v);
					}
				}
				return values;
			}
		}

		static string Escape(string s) {
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}
		static string Unescape(string s) {
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				if (s[i] != '\\' || i + 1 == s.Length) {
					sb.Append(s[i]);
					continue;
				}
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}

		static void Set(string key, object value) {
			Values[key] = value;
			Save();
		}

		public static void Save() {
			if (file == null || values == null) {
				return;
			}
			var sb = new StringBuilder();
			foreach (var kv in values) {
				string type = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
				string v = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture)
					: kv.Value is int ? ((int)kv.Value).ToString(CultureInfo.InvariantCulture) : Escape((string)kv.Value);
				sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(v).Append('\n');
			}
			File.WriteAllText(file, sb.ToString());
		}

		public static void SetInt(string key, int value) {
			Set(key, value);
		}
		public static int GetInt(string key) {
			return GetInt(key, 0);
		}
		public static int GetInt(string key, int defaultValue) {
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}
	}

	public static class Application {
		// From the setting "platform" (a RuntimePlatform name), default LinuxPlayer.
		public static RuntimePlatform platform {
			get {
				return (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), Engine.Setting("platform", "LinuxPlayer"), true);
			}
		}
		public static bool isMobilePlatform {
			get {
				var p = platform;
				return p == RuntimePlatform.Android || p == RuntimePlatform.IPhonePlayer;
			}
		}
		public static bool runInBackground;
		public static int targetFrameRate = -1;
		// From this machine's network interfaces: one that is up, not loopback and has an address is the local network.
		public static NetworkReachability internetReachability {
			get {
				foreach (var nic in NetworkInterface.GetAllNetworkInterfaces()) {
					if (nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback && nic.GetIPProperties().UnicastAddresses.Count > 0) {
						return NetworkReachability.ReachableViaLocalAreaNetwork;
					}
				}
				return NetworkReachability.NotReachable;
			}
		}
		// The scene registered under this index is built at the end of the frame.
		public static void LoadLevel(int index) {
			Engine.pendingLevel = index;
		}
		public static void Quit() {
			Engine.IsQuitting = true;
		}
		/// <summary>
		/// Only prints the address to the engine's output, unlike Unity, which opens it in the
		/// system browser.
		/// </summary>
		public static void OpenURL(string url) {
			Engine.Print("url: " + url);
		}
	}

	public static class Debug {
		public static void Log(object message) {
			Engine.Print("log: " + message);
		}
	}

	public static class SystemInfo {
		/// <summary>
		/// Fixed at 4096 in this stub, whereas Unity reports the limit of the machine's graphics
		/// device.
		/// </summary>
		public static int maxTextureSize {
			get {
				return 4096;
			}
		}
		// From the setting "battery" (0..1), default 1.
		public static float batteryLevel {
			get {
				return float.Parse(Engine.Setting("battery", "1"), CultureInfo.InvariantCulture);
			}
		}
	}

	/// <summary>
	/// Has no text or bytes in this stub, unlike Unity's TextAsset, which exposes both.
	/// </summary>
	public class TextAsset : Object {
	}
}
