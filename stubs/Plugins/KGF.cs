// Stand-in for the KGF framework: object registry, delegates, debug, utilities, spline, orbit cam, sky box, validator and 2D GUI types.
using System;
using System.Collections.Generic;
using UnityEngine;

// Registers with KGFAccessor in Awake, then calls KGFAwake; subclasses override KGFAwake instead of declaring Awake.
public class KGFObject : MonoBehaviour
{
	protected virtual void Awake()
	{
		KGFAccessor.Add(this);
		KGFAwake();
	}

	protected virtual void KGFAwake()
	{
	}

	protected virtual void OnDestroy()
	{
		KGFAccessor.Remove(this);
	}
}

public static class KGFAccessor
{
	static List<KGFObject> itsObjects = new List<KGFObject>();

	internal static void Add(KGFObject theObject)
	{
		if (!itsObjects.Contains(theObject))
		{
			itsObjects.Add(theObject);
		}
	}

	internal static void Remove(KGFObject theObject)
	{
		itsObjects.Remove(theObject);
	}

	public static void Clear()
	{
		itsObjects.Clear();
	}

	// The first registered live object of type T or a subclass, else null.
	public static T GetObject<T>() where T : KGFObject
	{
		foreach (KGFObject anObject in itsObjects)
		{
			if (anObject is T && anObject != null)
			{
				return (T)anObject;
			}
		}
		return null;
	}

	public static List<T> GetObjects<T>() where T : KGFObject
	{
		List<T> aList = new List<T>();
		foreach (KGFObject anObject in itsObjects)
		{
			if (anObject is T && anObject != null)
			{
				aList.Add((T)anObject);
			}
		}
		return aList;
	}
}

// Handlers run in subscription order.
public class KGFDelegate
{
	List<Action<object, EventArgs>> itsHandlers = new List<Action<object, EventArgs>>();

	public static KGFDelegate operator +(KGFDelegate theMyDelegate, Action<object, EventArgs> theDelegate)
	{
		theMyDelegate.itsHandlers.Add(theDelegate);
		return theMyDelegate;
	}

	public static KGFDelegate operator -(KGFDelegate theMyDelegate, Action<object, EventArgs> theDelegate)
	{
		theMyDelegate.itsHandlers.Remove(theDelegate);
		return theMyDelegate;
	}

	public void Trigger(object theSender)
	{
		Trigger(theSender, EventArgs.Empty);
	}

	public void Trigger(object theSender, EventArgs theArgs)
	{
		foreach (Action<object, EventArgs> aHandler in itsHandlers.ToArray())
		{
			aHandler(theSender, theArgs);
		}
	}
}

public static class KGFDebug
{
	public static void Log(string theMessage)
	{
		Debug.Log(theMessage);
	}

	public static void LogError(string theMessage)
	{
		Debug.LogError(theMessage);
	}
}

public static class KGFUtility
{
	static Dictionary<string, int> itsLayers = new Dictionary<string, int>
	{
		{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }, { "Editor", 8 }
	};

	// Rises from 0 to theMaxValue in theTransitionTime, stays up thePingStayTime, falls back in
	// theTransitionTime, stays at 0 thePongStayTime, and repeats.
	public static float PingPong(float theTime, float theMaxValue, float thePingStayTime, float thePongStayTime, float theTransitionTime)
	{
		float aPeriod = 2f * theTransitionTime + thePingStayTime + thePongStayTime;
		float aTime = Mathf.Repeat(theTime, aPeriod);
		if (aTime < theTransitionTime)
		{
			return theMaxValue * aTime / theTransitionTime;
		}
		aTime -= theTransitionTime;
		if (aTime < thePingStayTime)
		{
			return theMaxValue;
		}
		aTime -= thePingStayTime;
		if (aTime < theTransitionTime)
		{
			return theMaxValue * (1f - aTime / theTransitionTime);
		}
		return 0f;
	}

	public static void SetLayerRecursively(GameObject theGameObject, string theLayerName)
	{
		int aLayer;
		itsLayers.TryGetValue(theLayerName, out aLayer);
		foreach (Transform aTransform in theGameObject.GetComponentsInChildren<Transform>(true))
		{
			aTransform.gameObject.layer = aLayer;
		}
	}

	public static void Shuffle<T>(T[] theArray)
	{
		for (int i = theArray.Length - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T aTemp = theArray[i];
			theArray[i] = theArray[j];
			theArray[j] = aTemp;
		}
	}
}

public static class KGFSplineUtil
{
	// Catmull-Rom through the points: theSteps samples per segment plus the last point, so point k
	// of the input is theResult[k * theSteps].
	public static void CatmullRomEasy(Vector3[] thePoints, out Vector3[] theResult, int theSteps)
	{
		int aCount = thePoints.Length;
		if (aCount < 2 || theSteps < 1)
		{
			theResult = (Vector3[])thePoints.Clone();
			return;
		}
		theResult = new Vector3[(aCount - 1) * theSteps + 1];
		for (int i = 0; i < aCount - 1; i++)
		{
			Vector3 a = i > 0 ? thePoints[i - 1] : 2f * thePoints[0] - thePoints[1];
			Vector3 b = thePoints[i];
			Vector3 c = thePoints[i + 1];
			Vector3 d = i + 2 < aCount ? thePoints[i + 2] : 2f * thePoints[aCount - 1] - thePoints[aCount - 2];
			for (int s = 0; s < theSteps; s++)
			{
				float u = (float)s / theSteps;
				theResult[i * theSteps + s] = 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (c - a) * u + 2f * b);
			}
		}
		theResult[theResult.Length - 1] = thePoints[aCount - 1];
	}
}

public class KGFOrbitCam : KGFObject
{
	public bool itsInputEnabled = true;

	public void EnableInput(bool theEnable)
	{
		itsInputEnabled = theEnable;
	}

	public void ResetAllInstant()
	{
	}

	public void ShakeSimple(float theTime, float theStrength, float theFrequency)
	{
	}
}

public class KGFOrbitCamSettings : KGFObject
{
	public void Apply()
	{
	}
}

public class KGFSkyBox : KGFObject
{
	public void Enable(bool theEnable)
	{
		gameObject.SetActive(theEnable);
	}
}

public class KGFMessageList
{
}

public interface KGFIValidator
{
	KGFMessageList Validate();
}

public interface KGFIGui2D
{
	int GetLayer();
	void RenderGUI();
}

// Nothing is drawn; a button reports a press when the start program has set its caption in itsPressed for a GUI pass.
public static class KGFGUIUtility
{
	public enum eStyleButton { eButton }

	public static string itsPressed;

	public static bool Button(string theText, eStyleButton theStyle, params GUILayoutOption[] theOptions)
	{
		return theText == itsPressed;
	}

	public static void Label(string theText, params GUILayoutOption[] theOptions)
	{
	}
}
