// Stand-in for the engine's enums (KeyCode, FogMode, PrimitiveType, NetworkReachability, TextureFormat, iPhoneGeneration).
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		Space = 32,
		Alpha1 = 49,
		Alpha2 = 50,
		A = 97,
		D = 100,
		N = 110,
		S = 115,
		W = 119,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
	}

	public enum FogMode
	{
		ExponentialSquared = 3,
	}

	public enum PrimitiveType
	{
		Sphere = 0,
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaLocalAreaNetwork = 2,
	}

	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
	}

	/// <summary>
	/// The engine's enum lists device generations; this one is empty.
	/// </summary>
	public enum iPhoneGeneration
	{
	}
}
