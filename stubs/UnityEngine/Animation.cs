// Stand-in for the engine's animation (Animation, AnimationState, AnimationClip): placeholder states by name, nothing moves.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length { get { return 1f; } }
	}

	public class AnimationState
	{
		string itsName;
		AnimationClip itsClip;
		float itsSpeed = 1f;

		internal AnimationState(string theName, AnimationClip theClip)
		{
			itsName = theName;
			itsClip = theClip;
		}

		public string name { get { return itsName; } }
		public AnimationClip clip { get { return itsClip; } }
		public float length { get { return itsClip.length; } }
		public float speed { get { return itsSpeed; } set { itsSpeed = value; } }
	}

	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> itsStates = new List<AnimationState>();
		string itsPlaying;

		/// The engine's way to give an Animation its clips (the scene builder uses it).
		public void AddClip(AnimationClip clip, string newName)
		{
			itsStates.RemoveAll(aState => aState.name == newName);
			itsStates.Add(new AnimationState(newName, clip));
		}

		AnimationState Find(string theName)
		{
			return itsStates.Find(aState => aState.name == theName);
		}

		/// A state not set up yet is made on demand, with a placeholder clip.
		public AnimationState this[string name]
		{
			get
			{
				AnimationState aState = Find(name);
				if (aState == null)
				{
					AnimationClip aClip = new AnimationClip();
					aClip.name = name;
					AddClip(aClip, name);
					aState = Find(name);
				}
				return aState;
			}
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState aState = Find(name);
			return aState != null ? aState.clip : null;
		}

		public int GetClipCount()
		{
			return itsStates.Count;
		}

		public bool Play(string animation)
		{
			itsPlaying = this[animation].name;
			return true;
		}

		public void CrossFade(string animation)
		{
			Play(animation);
		}

		public void CrossFade(string animation, float fadeLength)
		{
			Play(animation);
		}

		public void Stop()
		{
			itsPlaying = null;
		}

		public bool IsPlaying(string name)
		{
			return itsPlaying == name;
		}

		public IEnumerator GetEnumerator()
		{
			return itsStates.GetEnumerator();
		}
	}
}
