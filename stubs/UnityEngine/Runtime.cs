// Stand-in for the Unity engine's runtime services: time, input (set by the console player), the
// console log, PlayerPrefs (a file in persistentDataPath), Application, Screen, Resources, WWWForm,
// HideInInspector and scene loading.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime;
	}

	/// <summary>Touch and keys, set by the player for one frame at a time.</summary>
	public static class Input
	{
		public static Vector3 mousePosition;
		public static bool mouseDown, mouseHeld, mouseUp;
		public static KeyCode keyDown = KeyCode.None;

		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
		public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
		public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
		public static bool GetKeyDown(KeyCode key) => key == keyDown;
		public static bool GetKey(KeyCode key) => key == keyDown;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogError(object message) => Console.WriteLine("ERROR: " + message);
	}

	/// <summary>Kept in a file in persistentDataPath, written at the end of a frame that changed them.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string loadedFrom;
		static bool dirty;

		static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.txt");

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = File.Exists(FilePath)
						? File.ReadAllLines(FilePath).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
						: new Dictionary<string, string>();
				}
				return values;
			}
		}

		static void Set(string key, string value)
		{
			Values[key] = value;
			dirty = true;
		}

		public static int GetInt(string key) => Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : 0;
		public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
		public static float GetFloat(string key) => Values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f;
		public static void SetFloat(string key, float value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));

		/// <summary>Writes the prefs file if anything changed.</summary>
		public static void Flush()
		{
			if (!dirty)
				return;
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));
			dirty = false;
		}
	}

	public static class Application
	{
		public static int targetFrameRate;
		public static bool isEditor => false;
		public static bool quitRequested;

		/// <summary>A folder under the user's home; the player or a test may point it elsewhere.</summary>
		public static string persistentDataPath { get; set; } =
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".blockgame");

		public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

		/// <summary>Asks the player to end.</summary>
		public static void Quit() => quitRequested = true;
	}

	public enum SleepTimeout
	{
		NeverSleep = -1,
	}

	public static class Screen
	{
		public static int width => 720;
		public static int height => 1280;
		public static SleepTimeout sleepTimeout;
	}

	public static class Resources
	{
		/// <summary>A sprite when Resources/NAME.png ships beside the program, else null.</summary>
		public static T Load<T>(string path) where T : Sprite, new()
		{
			return File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png")) ? new T { name = path } : null;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspectorAttribute : Attribute
	{
	}

	public class WWWForm
	{
		readonly Dictionary<string, object> fields = new Dictionary<string, object>();

		public void AddField(string fieldName, string value) => fields[fieldName] = value;
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) => fields[fieldName] = contents;
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>The scene loads at the end of this frame.</summary>
		public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(sceneBuildIndex);
	}
}
