// Stand-in for the Unity engine's Time, Input, Application, PlayerPrefs, Debug and script
// attributes. The host sets isPlaying and isWebPlayer; PlayerPrefs live in a key=value file.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class SerializeField : Attribute { }
	public class HideInInspector : Attribute { }
	public class ExecuteInEditMode : Attribute { }

	public class RequireComponent : Attribute
	{
		public readonly Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
	}

	public static class Input
	{
		// True only in the step in which the host pressed the button.
		public static bool GetMouseButtonDown(int button) { return button == Engine.pressedButton; }
	}

	public static class Application
	{
		public static bool isPlaying { get; set; }
		public static bool isWebPlayer { get; set; }
		public static string loadedLevelName { get; internal set; }

		/// <summary>
		/// The new scene is built at once, within this call, unlike Unity, where the load finishes
		/// in the next frame.
		/// </summary>
		public static void LoadLevel(string name) { Engine.LoadScene(name); }
		/// <summary>
		/// This only prints and the host loop goes on, unlike a built Unity player, which closes.
		/// </summary>
		public static void Quit() { Console.WriteLine("[quit] Application.Quit"); }
	}

	public static class PlayerPrefs
	{
		const string File = "PlayerPrefs.txt";
		static Dictionary<string, int> values;

		static Dictionary<string, int> Values {
			get {
				if (values == null) {
					values = new Dictionary<string, int>();
					if (System.IO.File.Exists(File)) {
						foreach (string[] pair in System.IO.File.ReadAllLines(File).Select(l => l.Split('='))) values[pair[0]] = int.Parse(pair[1]);
					}
				}
				return values;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static int GetInt(string key) { return Values.TryGetValue(key, out int value) ? value : 0; }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void DeleteAll() { Values.Clear(); }
		public static void Save() { System.IO.File.WriteAllLines(File, Values.Select(p => p.Key + "=" + p.Value)); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine("[log] " + message); }
		public static void LogWarning(object message) { Console.WriteLine("[warning] " + message); }
		public static void LogError(object message) { Console.WriteLine("[error] " + message); }
	}
}
