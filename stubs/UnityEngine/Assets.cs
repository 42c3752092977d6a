// Stand-in for the Unity engine's assets and services: Resources (files of src/Resources copied beside
// the program), TextAsset, Texture2D (PNG size read from its header, bytes kept), Sprite, Material,
// RenderSettings, PlayerPrefs (a file under persistentDataPath, written on Save), Debug (to standard
// error), Application (OpenURL and Quit printed), WWW (over HttpClient), Camera, Light and ParticleSystem.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Resources
	{
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path)
		{
			string full = Path.Combine(root, path);
			string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			string file = Directory.GetFiles(dir, stem + ".*").FirstOrDefault();
			if (file == null) return null;
			byte[] bytes = File.ReadAllBytes(file);
			if (Path.GetExtension(file).ToLowerInvariant() == ".png")
			{
				var texture = new Texture2D(2, 2) { name = stem };
				texture.LoadImage(bytes);
				return texture;
			}
			return new TextAsset(bytes) { name = stem };
		}

		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
	}

	public class TextAsset : Object
	{
		public TextAsset(byte[] bytes) { this.bytes = bytes; }
		public byte[] bytes { get; private set; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
	}

	public class Texture2D : Object
	{
		byte[] encoded = new byte[0];

		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		public int width { get; private set; }
		public int height { get; private set; }

		// Takes a PNG: its size comes from the IHDR header; the bytes are kept as they are.
		public bool LoadImage(byte[] data)
		{
			// Only data with the PNG signature is accepted, so JPG data returns false here,
			// whereas Unity's LoadImage also decodes JPG; no pixels are decoded.
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			encoded = data;
			return true;
		}

		/// <summary>
		/// Returns the loaded file's bytes unchanged, or an empty array if nothing was loaded,
		/// whereas Unity encodes the texture's current pixels.
		/// </summary>
		public byte[] EncodeToPNG() { return encoded; }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture.name };
		}
	}

	public class Material : Object
	{
		public Material(string name) { this.name = name; }
	}

	public static class RenderSettings
	{
		public static Material skybox;
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> values = new Dictionary<string, object>();
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		internal static void Reload()
		{
			values = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) return;
			var saved = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath));
			foreach (var entry in saved)
			{
				string v = entry.Value[1];
				values[entry.Key] = entry.Value[0] == "int" ? int.Parse(v, CultureInfo.InvariantCulture)
					: entry.Value[0] == "float" ? (object)float.Parse(v, CultureInfo.InvariantCulture) : v;
			}
		}

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			var saved = values.ToDictionary(e => e.Key, e => new[]
			{
				e.Value is int ? "int" : e.Value is float ? "float" : "string",
				Convert.ToString(e.Value, CultureInfo.InvariantCulture)
			});
			File.WriteAllText(FilePath, JsonSerializer.Serialize(saved));
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine("Log: " + message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
	}

	public static class Application
	{
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-data");
		public static bool quitRequested;

		public static void OpenURL(string url) { Console.WriteLine("Application.OpenURL: " + url); }

		public static void Quit()
		{
			Console.WriteLine("Application.Quit");
			// Unlike Unity, the process keeps running; the flag only stops EngineHost.Run from
			// starting further frames.
			quitRequested = true;
		}
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;
		byte[] data;
		string failure;
		Texture2D downloaded;

		public WWW(string url)
		{
			EngineHost.BeginIO();
			Task.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage response = await client.GetAsync(url, cancel.Token))
					{
						data = await response.Content.ReadAsByteArrayAsync();
						if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
				catch (Exception e) { failure = e.Message; }
				finally { done = true; EngineHost.EndIO(); }
			});
		}

		public bool isDone { get { return done; } }
		public string error { get { return done ? failure : null; } }
		public byte[] bytes { get { return data; } }

		public Texture2D texture
		{
			get
			{
				if (downloaded == null)
				{
					downloaded = new Texture2D(8, 8);
					downloaded.LoadImage(data);
				}
				return downloaded;
			}
		}

		public void Dispose() { cancel.Cancel(); }
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// Disabled cameras count here, whereas Unity returns the first enabled camera tagged
		/// MainCamera.
		/// </summary>
		public static Camera main { get { return EngineHost.FindAll(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.tag == "MainCamera"); } }
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = string.Empty;
		public Color color = Color.white;
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
	}

	public class Slider : Behaviour
	{
		/// <summary>
		/// A plain field: unlike Unity's Slider, setting it neither clamps it to a range nor raises
		/// onValueChanged.
		/// </summary>
		public float value;
	}
}
