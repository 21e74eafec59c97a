// Stands in for the engine's UnityEngine.Time: frame and fixed-step clocks, advanced by EngineHost.Step.
namespace UnityEngine
{
	public static class Time
	{
		internal static double s_time;
		internal static double s_fixedTime;
		internal static double s_unscaledTime;
		internal static float s_deltaTime;
		internal static float s_smoothDeltaTime;
		internal static float s_timeScale = 1f;
		internal const double FixedDeltaTime = 0.02;
		internal static int s_frameCount;
		internal static bool s_inFixedStep;

		internal static void Reset()
		{
			s_time = 0;
			s_fixedTime = 0;
			s_unscaledTime = 0;
			s_deltaTime = 0f;
			s_smoothDeltaTime = 0f;
			s_timeScale = 1f;
			s_frameCount = 0;
			s_inFixedStep = false;
		}

		/// <summary>Advances the clocks by one frame of frameTime unscaled seconds.</summary>
		internal static void BeginFrame(double frameTime)
		{
			s_frameCount++;
			s_unscaledTime += frameTime;
			s_deltaTime = (float)(frameTime * s_timeScale);
			s_time += frameTime * s_timeScale;
			s_smoothDeltaTime = s_frameCount == 1 ? s_deltaTime : s_smoothDeltaTime + (s_deltaTime - s_smoothDeltaTime) * 0.2f;
		}

		/// <summary>Scaled seconds since the start (the fixed-step time inside FixedUpdate).</summary>
		public static float time { get { return (float)(s_inFixedStep ? s_fixedTime : s_time); } }

		/// <summary>The frame's scaled duration (the fixed step inside FixedUpdate).</summary>
		public static float deltaTime { get { return s_inFixedStep ? (float)FixedDeltaTime : s_deltaTime; } }

		public static float smoothDeltaTime { get { return s_smoothDeltaTime; } }
		public static float realtimeSinceStartup { get { return (float)s_unscaledTime; } }
		public static int frameCount { get { return s_frameCount; } }

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value < 0f ? 0f : value; }
		}
	}
}
