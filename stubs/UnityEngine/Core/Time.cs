// Stand-in for the engine's Time: game time advanced by Host's frames.
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static float scale = 1f;
		static float levelLoadTime;

		public static float time { get; private set; }
		/// <summary>
		/// Settable in this stub, unlike Unity, where deltaTime is read-only.
		/// </summary>
		public static float deltaTime { get { return inFixedTimeStep ? fixedDeltaTime : frameDelta; } set { frameDelta = value; } }
		static float frameDelta;
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>
		/// Returns the raw frame delta. Unity smooths deltaTime over recent frames.
		/// </summary>
		public static float smoothDeltaTime { get { return frameDelta; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get { return scale; } set { scale = value; } }
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		internal static bool inFixedTimeStep;

		internal static void BeginFrame(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			frameDelta = dt * scale;
			time += frameDelta;
		}
		internal static void LevelLoaded() { levelLoadTime = time; }
		internal static void Reset() { time = 0f; frameDelta = 0f; scale = 1f; levelLoadTime = 0f; }
	}
}
