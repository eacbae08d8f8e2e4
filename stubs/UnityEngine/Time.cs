// Stand-in for UnityEngine.Time (the engine cannot be had here): advanced by Frame.Step; game time is scaled, real time is not.
namespace UnityEngine
{
	public static class Time
	{
		internal static double itsTime;
		internal static double itsRealtime;

		public static float deltaTime { get; private set; }
		public static float time { get { return (float)itsTime; } }
		public static float realtimeSinceStartup { get { return (float)itsRealtime; } }
		public static float timeScale { get; set; } = 1f;

		internal static void Advance(float theDeltaTime)
		{
			deltaTime = theDeltaTime * timeScale;
			itsTime += deltaTime;
			itsRealtime += theDeltaTime;
		}

		internal static void Reset()
		{
			itsTime = 0;
			itsRealtime = 0;
			deltaTime = 0;
			timeScale = 1f;
		}
	}
}
