// Stand-in for UnityEngine.Resources (the engine cannot be had here): no assets exist, so Load gives a blank clip of that name.
namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path)
		{
			return new AudioClip(path);
		}

		public static void UnloadAsset(Object assetToUnload)
		{
		}
	}
}
