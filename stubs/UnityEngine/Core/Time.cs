// Stand-in for the Unity engine (UnityEngine.dll): Time, from a real clock; the player loop advances it once a frame.
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch s_Clock = Stopwatch.StartNew();
		static double s_LastFrame;
		internal static double s_Time;
		static float s_DeltaTime;
		static int s_FrameCount;

		public static float time { get { return (float)s_Time; } }
		public static float deltaTime { get { return s_DeltaTime; } }
		public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get { return s_FrameCount; } }

		internal static void Advance()
		{
			double now = s_Clock.Elapsed.TotalSeconds;
			s_DeltaTime = (float)((now - s_LastFrame) * timeScale);
			s_LastFrame = now;
			s_Time += s_DeltaTime;
			s_FrameCount++;
		}
	}
}
