// Stand-in for UnityEngine.Time: advanced by the stand-in's frame loop, never by the clock.
namespace UnityEngine
{
	public static class Time
	{
		internal static float s_Time;
		internal static float s_DeltaTime;
		internal static float s_UnscaledTime;
		internal static float s_UnscaledDeltaTime;
		internal static double s_Realtime;
		internal static float s_FixedTime;
		internal static int s_FrameCount;
		internal static bool s_InFixedStep;
		static float s_TimeScale = 1f;

		public static float time
		{
			get { return s_InFixedStep ? s_FixedTime : s_Time; }
		}

		public static float deltaTime
		{
			get { return s_InFixedStep ? fixedDeltaTime : s_DeltaTime; }
		}

		public static float unscaledTime
		{
			get { return s_UnscaledTime; }
		}

		public static float unscaledDeltaTime
		{
			get { return s_UnscaledDeltaTime; }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)s_Realtime; }
		}

		public static int frameCount
		{
			get { return s_FrameCount; }
		}

		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value; }
		}

		internal static void BeginFrame(float pDeltaTime)
		{
			s_FrameCount++;
			s_UnscaledDeltaTime = pDeltaTime;
			s_UnscaledTime += pDeltaTime;
			s_Realtime += pDeltaTime;
			// This stub does not cap deltaTime, whereas Unity limits it to Time.maximumDeltaTime.
			s_DeltaTime = pDeltaTime * s_TimeScale;
			s_Time += s_DeltaTime;
		}

		internal static void Reset()
		{
			s_Time = 0f;
			s_DeltaTime = 0f;
			s_UnscaledTime = 0f;
			s_UnscaledDeltaTime = 0f;
			s_Realtime = 0.0;
			s_FixedTime = 0f;
			s_FrameCount = 0;
			s_InFixedStep = false;
			s_TimeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
