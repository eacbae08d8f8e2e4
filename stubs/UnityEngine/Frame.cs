// Stand-in for the engine's player loop (the engine cannot be had here): the start program and the tests drive frames with Frame.Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Frame
	{
		internal static List<GameObject> itsObjects = new List<GameObject>();
		internal static List<Object> itsToDestroy = new List<Object>();
		internal static List<Coroutine> itsCoroutines = new List<Coroutine>();
		internal static int itsFrameCount;
		static readonly Dictionary<(Type, string, int), MethodInfo> itsMethods = new Dictionary<(Type, string, int), MethodInfo>();

		public static bool QuitRequested { get; internal set; }

		public static void Step(float theDeltaTime = 1f / 60f)
		{
			itsFrameCount++;
			Time.Advance(theDeltaTime);
			bool aStarted = true;
			while (aStarted)
			{
				aStarted = false;
				foreach (Component aComponent in Running(false))
				{
					if (!aComponent.itsStarted && IsRunning(aComponent))
					{
						aComponent.itsStarted = true;
						aStarted = true;
						Call(aComponent, "Start");
					}
				}
			}
			// FixedUpdate runs exactly once per step whatever the delta time, unlike the engine,
			// which runs it zero or more times per frame at its fixed timestep.
			CallAll("FixedUpdate");
			CallAll("Update");
			foreach (Coroutine aCoroutine in itsCoroutines.ToArray())
			{
				if (aCoroutine.IsReady)
					aCoroutine.Resume();
			}
			// Trigger checks run here, after Update and the coroutines, whereas the engine raises
			// trigger messages in its physics step, before Update.
			Collider.CheckTriggers();
			CallAll("LateUpdate");
			foreach (Coroutine aCoroutine in itsCoroutines.ToArray())
			{
				if (aCoroutine.itsEndOfFrame && !aCoroutine.itsDone)
					aCoroutine.Resume();
			}
			itsCoroutines.RemoveAll(c => c.itsDone);
			while (itsToDestroy.Count > 0)
			{
				Object[] aList = itsToDestroy.ToArray();
				itsToDestroy.Clear();
				foreach (Object anObject in aList)
					DestroyNow(anObject);
			}
			itsObjects.RemoveAll(o => o.itsDestroyed);
			Input.EndFrame();
		}

		public static void Press(KeyCode theKey)
		{
			Input.itsKeys.Add(theKey);
		}

		public static void MouseButton(int theButton, bool theDown)
		{
			(theDown ? Input.itsButtonsDown : Input.itsButtonsUp).Add(theButton);
		}

		public static void Mouse(Vector3 thePosition)
		{
			Input.itsMousePosition = thePosition;
		}

		public static void Axis(string theName, float theValue)
		{
			Input.itsAxes[theName] = theValue;
		}

		public static void Clear()
		{
			foreach (GameObject aGameObject in itsObjects)
			{
				aGameObject.itsDestroyed = true;
				foreach (Component aComponent in aGameObject.itsComponents)
					aComponent.itsDestroyed = true;
			}
			itsObjects.Clear();
			itsToDestroy.Clear();
			itsCoroutines.Clear();
			Collider.itsOverlaps.Clear();
			itsFrameCount = 0;
			Time.Reset();
			Input.Reset();
			QuitRequested = false;
			Application.internetReachability = Application.startReachability;
			PlayerPrefs.Reload();
			KGFAccessor.Clear();
		}

		public static List<GameObject> GetAllObjects()
		{
			return itsObjects.FindAll(o => !o.itsDestroyed);
		}

		// enabled components of active objects, in creation order; theStarted: only those that had Start
		static List<Component> Running(bool theStarted)
		{
			List<Component> aList = new List<Component>();
			foreach (GameObject aGameObject in itsObjects)
			{
				if (aGameObject.itsDestroyed || !aGameObject.activeInHierarchy)
					continue;
				foreach (Component aComponent in aGameObject.itsComponents)
				{
					if (aComponent.IsEnabled && (aComponent.itsStarted || !theStarted))
						aList.Add(aComponent);
				}
			}
			return aList;
		}

		static bool IsRunning(Component theComponent)
		{
			return !theComponent.itsDestroyed && theComponent.IsEnabled && theComponent.itsGameObject.activeInHierarchy;
		}

		static void CallAll(string theName)
		{
			foreach (Component aComponent in Running(true))
			{
				if (IsRunning(aComponent))
					Call(aComponent, theName);
			}
		}

		// calls the instance method theName (private and inherited too) with matching parameter count; false if there is none
		internal static bool Call(Component theComponent, string theName, params object[] theArgs)
		{
			if (theName == "Reset")
				return false;
			MethodInfo aMethod = FindMethod(theComponent.GetType(), theName, theArgs == null ? 0 : theArgs.Length);
			if (aMethod == null)
				return false;
			try
			{
				object aResult = aMethod.Invoke(theComponent, aMethod.GetParameters().Length == 0 ? null : theArgs);
				if (aResult is IEnumerator && theComponent is MonoBehaviour)
					StartCoroutine((MonoBehaviour)theComponent, (IEnumerator)aResult);
			}
			catch (TargetInvocationException anException)
			{
				Debug.LogError(anException.InnerException);
			}
			return true;
		}

		static MethodInfo FindMethod(Type theType, string theName, int theCount)
		{
			MethodInfo aMethod;
			if (itsMethods.TryGetValue((theType, theName, theCount), out aMethod))
				return aMethod;
			for (Type aType = theType; aType != null && aMethod == null; aType = aType.BaseType)
			{
				foreach (MethodInfo aCandidate in aType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (aCandidate.Name == theName && aCandidate.GetParameters().Length == theCount && !aCandidate.IsGenericMethodDefinition)
					{
						aMethod = aCandidate;
						break;
					}
				}
			}
			itsMethods[(theType, theName, theCount)] = aMethod;
			return aMethod;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour theOwner, IEnumerator theRoutine)
		{
			if (!theOwner.itsGameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + theOwner.name + "' is inactive!");
				return null;
			}
			Coroutine aCoroutine = new Coroutine(theOwner, theRoutine);
			itsCoroutines.Add(aCoroutine);
			aCoroutine.Resume();
			return aCoroutine;
		}

		internal static void StopCoroutines(Component theOwner)
		{
			foreach (Coroutine aCoroutine in itsCoroutines)
			{
				if (aCoroutine.itsOwner == (object)theOwner)
					aCoroutine.itsDone = true;
			}
		}

		// the deferred part of Object.Destroy: OnDisable (if active), OnDestroy (if awoken), then gone
		static void DestroyNow(Object theObject)
		{
			if (theObject.itsDestroyed)
				return;
			GameObject aGameObject = theObject as GameObject;
			Component aComponent = theObject as Component;
			if (aGameObject != null)
			{
				List<GameObject> aList = aGameObject.CollectHierarchy(new List<GameObject>(), true);
				if (aGameObject.activeInHierarchy)
					GameObject.Deactivate(aGameObject.CollectHierarchy(new List<GameObject>(), false));
				foreach (GameObject anObject in aList)
				{
					foreach (Component aPart in anObject.itsComponents.ToArray())
					{
						if (aPart.itsAwoken)
							Call(aPart, "OnDestroy");
						aPart.itsDestroyed = true;
						StopCoroutines(aPart);
					}
					anObject.itsDestroyed = true;
				}
				Transform aParent = aGameObject.transform.itsParent;
				if (aParent != null)
					aParent.itsChildren.Remove(aGameObject.transform);
			}
			else if (aComponent != null)
			{
				// Destroying a Transform is silently ignored here, whereas the engine logs an
				// error that the Transform cannot be destroyed.
				if (aComponent is Transform)
					return;
				if (aComponent.itsGameObject.activeInHierarchy && aComponent.itsAwoken && aComponent.IsEnabled)
					Call(aComponent, "OnDisable");
				if (aComponent.itsAwoken)
					Call(aComponent, "OnDestroy");
				StopCoroutines(aComponent);
				aComponent.itsGameObject.itsComponents.Remove(aComponent);
				aComponent.itsDestroyed = true;
			}
			else
				theObject.itsDestroyed = true;
		}
	}
}
