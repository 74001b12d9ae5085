// Stand-in for the Unity engine's Time (UnityEngine): a virtual clock advanced by EngineHost frame by frame.
namespace UnityEngine
{
	/// <summary>
	/// All clocks here, realtimeSinceStartup included, advance only by the frame delta handed to
	/// BeginFrame, whereas Unity's realtimeSinceStartup follows real elapsed time.
	/// </summary>
	public class Time
	{
		internal static double s_Time, s_UnscaledTime, s_Realtime, s_FixedTime, s_LevelLoadTime;
		internal static float s_DeltaTime, s_UnscaledDeltaTime, s_SmoothDeltaTime;
		internal static bool s_InFixedStep;
		static float s_TimeScale = 1f;
		static float s_FixedDeltaTime = 0.02f;

		internal static void Reset()
		{
			s_Time = s_UnscaledTime = s_Realtime = s_FixedTime = s_LevelLoadTime = 0;
			s_DeltaTime = s_UnscaledDeltaTime = s_SmoothDeltaTime = 0f;
			s_InFixedStep = false;
			s_TimeScale = 1f;
			s_FixedDeltaTime = 0.02f;
			maximumDeltaTime = 1f / 3f;
			frameCount = 0;
		}

		internal static void BeginFrame(float frameDelta)
		{
			frameCount++;
			s_UnscaledDeltaTime = frameDelta;
			s_UnscaledTime += frameDelta;
			s_Realtime += frameDelta;
			s_DeltaTime = Mathf.Min(frameDelta, maximumDeltaTime) * s_TimeScale;
			s_Time += s_DeltaTime;
			s_SmoothDeltaTime = frameCount == 1 ? s_DeltaTime : s_SmoothDeltaTime + (s_DeltaTime - s_SmoothDeltaTime) * 0.2f;
		}

		public static float time { get { return (float)(s_InFixedStep ? s_FixedTime : s_Time); } }
		public static float deltaTime { get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; } }
		public static float unscaledTime { get { return (float)s_UnscaledTime; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
		public static float smoothDeltaTime { get { return s_SmoothDeltaTime; } }
		public static float fixedTime { get { return (float)s_FixedTime; } }
		public static float fixedDeltaTime { get { return s_FixedDeltaTime; } set { s_FixedDeltaTime = Mathf.Max(value, 0.0001f); } }
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
		public static float realtimeSinceStartup { get { return (float)s_Realtime; } }
		public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelLoadTime); } }
		public static int frameCount { get; private set; }
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = Mathf.Max(0f, value); } }
	}
}
