// Stand-in for UnityEngine.Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame (the engine cannot be had here): resumed by Frame.Step.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal float itsSeconds;

		public WaitForSeconds(float seconds)
		{
			itsSeconds = seconds;
		}
	}

	public class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour itsOwner;
		internal bool itsDone;
		internal bool itsEndOfFrame;
		IEnumerator itsRoutine;
		int itsFrame;
		double itsWaitUntil;

		internal Coroutine(MonoBehaviour theOwner, IEnumerator theRoutine)
		{
			itsOwner = theOwner;
			itsRoutine = theRoutine;
		}

		// yield null and WaitForSeconds resume in a later frame; WaitForEndOfFrame is resumed by Frame after LateUpdate
		internal bool IsReady
		{
			get { return !itsDone && !itsEndOfFrame && Frame.itsFrameCount > itsFrame && Time.itsTime >= itsWaitUntil; }
		}

		internal void Resume()
		{
			itsEndOfFrame = false;
			if (itsOwner.itsDestroyed || !itsOwner.itsGameObject.activeInHierarchy)
			{
				itsDone = true;
				return;
			}
			bool aMore;
			try
			{
				aMore = itsRoutine.MoveNext();
			}
			catch (Exception anException)
			{
				Debug.LogError(anException);
				aMore = false;
			}
			if (!aMore)
				itsDone = true;
			if (itsDone)
				return;
			object aYield = itsRoutine.Current;
			itsFrame = Frame.itsFrameCount;
			itsWaitUntil = double.MinValue;
			// A yielded Coroutine resumes the next frame here, like yield null, unlike Unity,
			// which waits until that Coroutine finishes.
			if (aYield is WaitForSeconds)
				itsWaitUntil = Time.itsTime + ((WaitForSeconds)aYield).itsSeconds;
			itsEndOfFrame = aYield is WaitForEndOfFrame;
		}
	}
}
