// Stand-in for the iTween tween plugin: Catmull-Rom path math, and tweens that run as iTween components over Time.deltaTime (every ease is linear).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear }
	/// <summary>
	/// iTween also has a loop type that restarts from the beginning; only none and pingPong exist
	/// here.
	/// </summary>
	public enum LoopType { none, pingPong }

	enum Kind { Value, Move, Scale, Color }

	Kind itsKind;
	Hashtable itsArgs;
	float itsTime;
	float itsDelay;
	float itsElapsed;
	LoopType itsLoopType;
	bool itsReverse;
	bool itsStopped;
	bool itsIsLocal;
	Vector3 itsFrom;
	Vector3 itsTo;
	Renderer[] itsRenderers;
	Color[] itsFromColors;
	Color itsToColor;

	// Keys are case-insensitive ("OnUpdate" finds "onupdate").
	public static Hashtable Hash(params object[] args)
	{
		Hashtable aHash = new Hashtable(StringComparer.OrdinalIgnoreCase);
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			aHash[args[i]] = args[i + 1];
		}
		return aHash;
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		iTween aTween = Launch(target, args, Kind.Value);
		aTween.itsFrom = new Vector3(GetFloat(args, "from", 0f), 0f, 0f);
		aTween.itsTo = new Vector3(GetFloat(args, "to", 0f), 0f, 0f);
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween aTween = Launch(target, args, Kind.Move);
		aTween.itsIsLocal = args.Contains("islocal") && (bool)args["islocal"];
		aTween.itsFrom = aTween.itsIsLocal ? target.transform.localPosition : target.transform.position;
		// Only the "position" key is read; the x, y, z, path and speed keys that iTween accepts
		// are ignored, and a missing position throws when unboxed.
		aTween.itsTo = (Vector3)args["position"];
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		iTween aTween = Launch(target, args, Kind.Scale);
		aTween.itsFrom = target.transform.localScale;
		aTween.itsTo = (Vector3)args["scale"];
	}

	// Fades the material colours of the renderers of the object and its children.
	public static void ColorTo(GameObject target, Color color, float time)
	{
		iTween aTween = Launch(target, Hash("time", time), Kind.Color);
		aTween.itsRenderers = target.GetComponentsInChildren<Renderer>();
		aTween.itsFromColors = new Color[aTween.itsRenderers.Length];
		for (int i = 0; i < aTween.itsRenderers.Length; i++)
		{
			aTween.itsFromColors[i] = aTween.itsRenderers[i].material.color;
		}
		aTween.itsToColor = color;
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween aTween in target.GetComponents<iTween>())
		{
			aTween.itsStopped = true;
			Destroy(aTween);
		}
	}

	/// <summary>
	/// Draws nothing, where iTween draws the path as gizmo lines.
	/// </summary>
	public static void DrawPathGizmos(Vector3[] path, Color color)
	{
	}

	public static void DrawPathGizmos(Transform[] path, Color color)
	{
	}

	public static Vector3 PointOnPath(Vector3[] path, float percent)
	{
		return Interpolate(PadPath(path), percent);
	}

	public static Vector3 PointOnPath(Transform[] path, float percent)
	{
		return PointOnPath(ToPoints(path), percent);
	}

	// Sum of the distances between points sampled 20 per section with PointOnPath.
	public static float PathLength(Vector3[] path)
	{
		Vector3[] aPadded = PadPath(path);
		int aSamples = (path.Length - 1) * 20;
		float aLength = 0f;
		Vector3 aPrevious = Interpolate(aPadded, 0f);
		for (int i = 1; i <= aSamples; i++)
		{
			Vector3 aPoint = Interpolate(aPadded, (float)i / aSamples);
			aLength += Vector3.Distance(aPrevious, aPoint);
			aPrevious = aPoint;
		}
		return aLength;
	}

	static Vector3[] ToPoints(Transform[] thePath)
	{
		Vector3[] aPoints = new Vector3[thePath.Length];
		for (int i = 0; i < thePath.Length; i++)
		{
			aPoints[i] = thePath[i].position;
		}
		return aPoints;
	}

	// One control point is extrapolated before the first and after the last point.
	static Vector3[] PadPath(Vector3[] thePath)
	{
		int aCount = thePath.Length;
		Vector3[] aPadded = new Vector3[aCount + 2];
		Array.Copy(thePath, 0, aPadded, 1, aCount);
		aPadded[0] = thePath[0] + (thePath[0] - thePath[1]);
		aPadded[aCount + 1] = thePath[aCount - 1] + (thePath[aCount - 1] - thePath[aCount - 2]);
		return aPadded;
	}

	// Percent spreads evenly over the sections; outside 0..1 the end sections are extended.
	static Vector3 Interpolate(Vector3[] thePadded, float thePercent)
	{
		int aSections = thePadded.Length - 3;
		int aSection = Mathf.Clamp(Mathf.FloorToInt(thePercent * aSections), 0, aSections - 1);
		float u = thePercent * aSections - aSection;
		Vector3 a = thePadded[aSection];
		Vector3 b = thePadded[aSection + 1];
		Vector3 c = thePadded[aSection + 2];
		Vector3 d = thePadded[aSection + 3];
		return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (c - a) * u + 2f * b);
	}

	static float GetFloat(Hashtable theArgs, string theKey, float theDefault)
	{
		return theArgs.Contains(theKey) ? Convert.ToSingle(theArgs[theKey]) : theDefault;
	}

	static iTween Launch(GameObject theTarget, Hashtable theArgs, Kind theKind)
	{
		iTween aTween = theTarget.AddComponent<iTween>();
		aTween.itsKind = theKind;
		aTween.itsArgs = theArgs;
		aTween.itsTime = GetFloat(theArgs, "time", 1f);
		aTween.itsDelay = GetFloat(theArgs, "delay", 0f);
		aTween.itsLoopType = theArgs.Contains("looptype") ? (LoopType)theArgs["looptype"] : LoopType.none;
		return aTween;
	}

	GameObject GetCallbackTarget(string theKey)
	{
		return itsArgs.Contains(theKey) ? (GameObject)itsArgs[theKey] : gameObject;
	}

	void Update()
	{
		if (itsStopped)
		{
			return;
		}
		if (itsDelay > 0f)
		{
			itsDelay -= Time.deltaTime;
			return;
		}
		itsElapsed += Time.deltaTime;
		float aPercent = itsTime > 0f ? Mathf.Clamp01(itsElapsed / itsTime) : 1f;
		Apply(itsReverse ? 1f - aPercent : aPercent);
		if (aPercent < 1f)
		{
			return;
		}
		if (itsLoopType == LoopType.none)
		{
			Destroy(this);
			// oncompleteparams is not passed on; the message always goes without an argument.
			if (itsArgs.Contains("oncomplete"))
			{
				GetCallbackTarget("oncompletetarget").SendMessage((string)itsArgs["oncomplete"]);
			}
			return;
		}
		itsElapsed = itsTime > 0f ? itsElapsed - itsTime : 0f;
		if (itsLoopType == LoopType.pingPong)
		{
			itsReverse = !itsReverse;
		}
	}

	void Apply(float thePercent)
	{
		Vector3 aValue = thePercent >= 1f ? itsTo : itsFrom + (itsTo - itsFrom) * thePercent;
		switch (itsKind)
		{
		case Kind.Value:
			// Only value tweens send onupdate; for move, scale and colour tweens the onupdate and
			// onstart keys are ignored.
			if (itsArgs.Contains("onupdate"))
			{
				GetCallbackTarget("onupdatetarget").SendMessage((string)itsArgs["onupdate"], aValue.x);
			}
			break;
		case Kind.Move:
			if (itsIsLocal)
			{
				transform.localPosition = aValue;
			}
			else
			{
				transform.position = aValue;
			}
			break;
		case Kind.Scale:
			transform.localScale = aValue;
			break;
		case Kind.Color:
			for (int i = 0; i < itsRenderers.Length; i++)
			{
				itsRenderers[i].material.color = Color.Lerp(itsFromColors[i], itsToColor, thePercent);
			}
			break;
		}
	}
}
