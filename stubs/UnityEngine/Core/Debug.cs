// Stand-in for the engine's Debug: logs go to the console.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		// The start program and tests may listen to what the game logs.
		public static event Action<string, string> Logged;

		static void Write(string kind, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(kind == "Log" ? text : kind + ": " + text);
			Logged?.Invoke(kind, text);
		}
		public static void Log(object message) { Write("Log", message); }
		public static void LogWarning(object message) { Write("Warning", message); }
		public static void LogError(object message) { Write("Error", message); }
		public static void LogException(Exception exception) { Write("Exception", exception); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}
}
