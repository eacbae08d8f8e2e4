// Stand-in for UnityEngine.Application and Screen (the engine cannot be had here): data folder from BF_DATA_PATH, no internet when BF_OFFLINE is 1, Quit ends the loop, fixed screen size.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				string aPath = Environment.GetEnvironmentVariable("BF_DATA_PATH");
				aPath = Path.GetFullPath(string.IsNullOrEmpty(aPath) ? "savedata" : aPath);
				Directory.CreateDirectory(aPath);
				return aPath;
			}
		}

		public static NetworkReachability internetReachability { get; set; } = startReachability;

		// what a scene starts with (Frame.Clear sets it again)
		internal static NetworkReachability startReachability
		{
			get { return Environment.GetEnvironmentVariable("BF_OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		public static void Quit()
		{
			Frame.QuitRequested = true;
		}

		public static void OpenURL(string url)
		{
			Console.Out.WriteLine("OpenURL: " + url);
		}
	}

	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}
}
