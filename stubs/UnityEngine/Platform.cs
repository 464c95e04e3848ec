// Stand-in for Unity's device and platform API: Debug, Application, PlayerPrefs, Screen, SystemInfo, Handheld, AndroidJavaClass, JsonUtility, WWW, WWWForm, Ping.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Debug
	{
		static readonly object l = new object();
		static void Write(string s) { lock (l) Console.Out.WriteLine(s); }
		public static void Log(object message) { Write("" + message); }
		public static void LogWarning(object message) { Write("Warning: " + message); }
		public static void LogError(object message) { Write("Error: " + message); }
		public static void LogException(Exception exception) { Write("Exception: " + exception); }
	}

	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		static Dictionary<string, string> settings;

		// From ProjectSettings.json beside the assembly.
		static string Setting(string k)
		{
			if (settings == null)
			{
				string f = Path.Combine(AppContext.BaseDirectory, "ProjectSettings.json");
				settings = File.Exists(f) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(f)) : new Dictionary<string, string>();
			}
			string v;
			return settings.TryGetValue(k, out v) ? v : "";
		}

		public static string productName { get { return Setting("productName"); } }
		public static string version { get { return Setting("version"); } }
		public static string bundleIdentifier { get { return Setting("bundleIdentifier"); } }
		public static string persistentDataPath { get { return Directory.CreateDirectory(EngineHost.PersistentDataPath).FullName; } }
		/// <summary>
		/// This stub always reports Android, whatever the host OS, unlike Unity, which reports the
		/// platform actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static NetworkReachability internetReachability { get { return EngineHost.Reachability; } }
		public static int targetFrameRate { get; set; } = -1;

		// Host side: Quit was called; the URLs OpenURL was given.
		public static bool QuitRequested { get; private set; }
		public static readonly List<string> OpenedURLs = new List<string>();

		/// <summary>
		/// This stub only sets QuitRequested and the process keeps running, unlike Unity, where
		/// Quit ends the player.
		/// </summary>
		public static void Quit() { QuitRequested = true; }
		/// <summary>
		/// This stub only records the URL, unlike Unity, which hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { OpenedURLs.Add(url); }
		public static void LoadLevel(string name) { SceneManager.LoadScene(name); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return SceneManager.LoadSceneAsync(levelName); }

		internal static void Reset() { QuitRequested = false; OpenedURLs.Clear(); targetFrameRate = -1; }
	}

	// Kept in memory; written to PlayerPrefs.json in persistentDataPath by Save (and at quit), read from it on first use.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> d;
		static string FilePath { get { return Path.Combine(EngineHost.PersistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> D
		{
			get
			{
				if (d != null) return d;
				d = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)))
					{
						string v = kv.Value.Substring(2);
						d[kv.Key] = kv.Value[0] == 'i' ? int.Parse(v, CultureInfo.InvariantCulture) : kv.Value[0] == 'f' ? float.Parse(v, CultureInfo.InvariantCulture) : v;
					}
				return d;
			}
		}

		static T Get<T>(string key, T def) { object v; return D.TryGetValue(key, out v) && v is T ? (T)v : def; }

		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { D[key] = value; }
		public static void SetFloat(string key, float value) { D[key] = value; }
		public static void SetString(string key, string value) { D[key] = value; }
		public static bool HasKey(string key) { return D.ContainsKey(key); }
		public static void DeleteKey(string key) { D.Remove(key); }

		public static void Save()
		{
			var o = D.ToDictionary(kv => kv.Key, kv => (kv.Value is int ? "i:" : kv.Value is float ? "f:" : "s:") + string.Format(CultureInfo.InvariantCulture, "{0}", kv.Value));
			Directory.CreateDirectory(EngineHost.PersistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(o));
		}

		internal static void Clear()
		{
			d = null;
			if (File.Exists(FilePath)) File.Delete(FilePath);
		}
	}

	// Screen size and dpi are set by the host.
	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; } = 320;
		public static int sleepTimeout { get; set; } = -2;
		static Screen() { EngineHost.Resetting += () => { width = 1280; height = 720; dpi = 320; sleepTimeout = -2; }; }
	}

	public static class SleepTimeout { public const int NeverSleep = -1; }

	public static class SystemInfo
	{
		// Set by the host.
		public static string graphicsDeviceVersion { get; set; } = "OpenGL ES 3.2";

		static SystemInfo() { EngineHost.Resetting += () => graphicsDeviceVersion = "OpenGL ES 3.2"; }
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum TouchScreenKeyboardType { Default, ASCIICapable }

	public static class Handheld
	{
		// Host side: the movies played.
		public static readonly List<string> Movies = new List<string>();

		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			// This stub only records the path and reports success without playing anything, unlike
			// Unity, which plays the movie full screen.
			Movies.Add(path);
			return true;
		}
	}

	// Records every call; the notification plug-in's SaveData(file, text) writes the file in persistentDataPath.
	public class AndroidJavaClass
	{
		// Host side: (class, method, arguments) of every CallStatic.
		public static readonly List<(string className, string method, object[] args)> Calls = new List<(string, string, object[])>();
		readonly string m_Class;

		public AndroidJavaClass(string className) { m_Class = className; }

		public void CallStatic(string methodName, params object[] args)
		{
			// This stub records the call and acts only on SaveData with two arguments; every other
			// method does nothing, unlike Unity, which calls the static Java method through JNI.
			Calls.Add((m_Class, methodName, args));
			if (methodName == "SaveData" && args.Length == 2)
				File.WriteAllText(Path.Combine(Application.persistentDataPath, (string)args[0]), (string)args[1]);
		}
	}

	public static class JsonUtility
	{
		/// <summary>
		/// This stub uses System.Text.Json with fields included, so public settable properties are
		/// filled too, which Unity's JsonUtility never does, since it reads only serializable
		/// fields.
		/// </summary>
		public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true }); }
	}

	public class WWWForm
	{
		const string Boundary = "----WWWFormBoundary";
		readonly List<(string name, byte[] value, string file)> m_Fields = new List<(string, byte[], string)>();
		bool Multipart { get { return m_Fields.Any(f => f.file != null); } }

		public void AddField(string fieldName, string value) { m_Fields.Add((fieldName, Encoding.UTF8.GetBytes(value), null)); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { m_Fields.Add((fieldName, contents, fileName)); }

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", Multipart ? "multipart/form-data; boundary=" + Boundary : "application/x-www-form-urlencoded" } }; }
		}

		// The encoded body: url-encoded fields, or multipart when binary data was added.
		public byte[] data
		{
			get
			{
				if (!Multipart) return Encoding.UTF8.GetBytes(string.Join("&", m_Fields.Select(f => Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(f.value)))));
				var m = new MemoryStream();
				foreach (var f in m_Fields)
				{
					string h = "--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\""
						+ (f.file != null ? "; filename=\"" + f.file + "\"\r\nContent-Type: application/octet-stream" : "") + "\r\n\r\n";
					m.Write(Encoding.UTF8.GetBytes(h));
					m.Write(f.value);
					m.Write(Encoding.UTF8.GetBytes("\r\n"));
				}
				m.Write(Encoding.UTF8.GetBytes("--" + Boundary + "--\r\n"));
				return m.ToArray();
			}
		}
	}

	// The request runs on HttpClient in the background; isDone turns true when it ends.
	public class WWW : CustomYieldInstruction
	{
		// Host side: when set (e.g. "http://127.0.0.1:8080"), every request goes there instead, same path and query.
		public static string Redirect;
		static readonly HttpClient http = new HttpClient();
		static WWW() { EngineHost.Resetting += () => Redirect = null; }
		volatile bool m_Done;

		public bool isDone { get { return m_Done; } }
		public byte[] bytes { get; private set; }
		public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }
		public string error { get; private set; }
		public override bool keepWaiting { get { return !m_Done; } }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			if (Redirect != null) url = Redirect.TrimEnd('/') + new Uri(url).PathAndQuery;
			var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null) req.Content = new ByteArrayContent(postData);
			if (headers != null)
				foreach (var h in headers)
					if (!h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) req.Headers.TryAddWithoutValidation(h.Key, h.Value);
					else if (req.Content != null) req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
			http.SendAsync(req).ContinueWith(t =>
			{
				try
				{
					HttpResponseMessage r = t.Result;
					bytes = r.Content.ReadAsByteArrayAsync().Result;
					if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
				catch (Exception e) { error = (e.InnerException ?? e).Message; }
				m_Done = true;
			});
		}
	}

	// Done on a later frame; time -1 when the host says the network is not reachable.
	public class Ping
	{
		readonly int m_Frame = Time.frameCount;
		readonly double m_Start = Time.m_Real;
		readonly bool m_Ok = EngineHost.Reachability != NetworkReachability.NotReachable;
		readonly bool m_Ip;

		// As on the device, only an IP address is pinged: a host name is not looked up and never answers.
		public Ping(string address) { m_Ip = System.Net.IPAddress.TryParse(address, out _); }
		public bool isDone { get { return m_Ip && Time.frameCount > m_Frame; } }
		public int time { get { return isDone && m_Ok ? (int)((Time.m_Real - m_Start) * 1000) : -1; } }
	}
}
