// Stands in for the engine's UnityEngine.Application, Debug and Handheld: level loading, the data
// folder, and the outputs a player would notice (log lines, opened URLs, quitting), printed and
// recorded in EngineHost.Log.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		internal static int s_loadedLevel;
		internal static string s_persistentDataPath;

		public static int loadedLevel { get { return s_loadedLevel; } }

		/// <summary>Loads the level at the end of the frame.</summary>
		public static void LoadLevel(int index)
		{
			EngineHost.s_pendingLevel = index;
		}

		/// <summary>PERSISTENT_DATA_PATH, else a "game-data" folder in the user's local application data.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (s_persistentDataPath == null)
				{
					string env = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
					s_persistentDataPath = !string.IsNullOrEmpty(env)
						? env
						: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-data");
					Directory.CreateDirectory(s_persistentDataPath);
				}
				return s_persistentDataPath;
			}
		}

		public static void OpenURL(string url)
		{
			EngineHost.Output("OpenURL: " + url);
		}

		public static void ExternalEval(string script)
		{
			EngineHost.Output("ExternalEval: " + script);
		}

		/// <summary>Saves the player prefs and asks the host to end the run.</summary>
		public static void Quit()
		{
			PlayerPrefs.Save();
			EngineHost.QuitRequested = true;
			EngineHost.Output("Quit");
		}
	}

	public static class Debug
	{
		public static void Log(object message) { EngineHost.Output(ToText(message)); }
		public static void LogWarning(object message) { EngineHost.Output("Warning: " + ToText(message)); }
		public static void LogError(object message) { EngineHost.Output("Error: " + ToText(message)); }

		public static void LogException(Exception exception)
		{
			EngineHost.Output("Exception: " + exception.GetType().Name + ": " + exception.Message + Environment.NewLine + exception.StackTrace);
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

		private static string ToText(object message) { return message != null ? message.ToString() : "Null"; }
	}

	public static class Handheld
	{
		/// <summary>Shakes the device; there is none here, so the shake is logged where the player sees it.</summary>
		public static void Vibrate()
		{
			EngineHost.Output("Vibrate");
		}
	}
}
