// Stand-in for UnityEngine.Input (the engine cannot be had here): keys, buttons and mouse set through Frame for the next frame, axes held.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static HashSet<KeyCode> itsKeys = new HashSet<KeyCode>();
		internal static HashSet<int> itsButtonsDown = new HashSet<int>();
		internal static HashSet<int> itsButtonsUp = new HashSet<int>();
		internal static Dictionary<string, float> itsAxes = new Dictionary<string, float>();
		internal static Vector3 itsMousePosition;

		public static Vector3 mousePosition { get { return itsMousePosition; } }

		// a pressed key is down and up within the same frame
		public static bool GetKeyDown(KeyCode key)
		{
			return itsKeys.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return itsKeys.Contains(key);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return itsButtonsDown.Contains(button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return itsButtonsUp.Contains(button);
		}

		public static float GetAxis(string axisName)
		{
			float aValue;
			return itsAxes.TryGetValue(axisName, out aValue) ? aValue : 0f;
		}

		internal static void EndFrame()
		{
			itsKeys.Clear();
			itsButtonsDown.Clear();
			itsButtonsUp.Clear();
		}

		internal static void Reset()
		{
			EndFrame();
			itsAxes.Clear();
			itsMousePosition = Vector3.zero;
		}
	}
}
