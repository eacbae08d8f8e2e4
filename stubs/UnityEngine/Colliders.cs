// Stand-in for UnityEngine.Collider, BoxCollider, Rigidbody, CharacterController (the engine cannot be had here): world boxes and trigger messages, no physics.
using System.Collections.Generic;

namespace UnityEngine
{
	// a plain collider is a unit box around its transform
	public class Collider : Component
	{
		internal static Dictionary<(Collider, Collider), bool> itsOverlaps = new Dictionary<(Collider, Collider), bool>();

		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual Vector3 LocalSize { get { return Vector3.one; } }

		// the axis-aligned world box around the 8 transformed corners
		void GetBox(out Vector3 theCenter, out Vector3 theExtents)
		{
			Transform aTransform = transform;
			Vector3 aHalf = LocalSize / 2f;
			theCenter = aTransform.TransformPoint(LocalCenter);
			Vector3 anX = aTransform.TransformPoint(LocalCenter + new Vector3(aHalf.x, 0, 0)) - theCenter;
			Vector3 aY = aTransform.TransformPoint(LocalCenter + new Vector3(0, aHalf.y, 0)) - theCenter;
			Vector3 aZ = aTransform.TransformPoint(LocalCenter + new Vector3(0, 0, aHalf.z)) - theCenter;
			// A rotated BoxCollider thus counts as the larger axis-aligned box around it, so it
			// can report overlaps that Unity, which tests the rotated box, would not.
			theExtents = new Vector3(
				Mathf.Abs(anX.x) + Mathf.Abs(aY.x) + Mathf.Abs(aZ.x),
				Mathf.Abs(anX.y) + Mathf.Abs(aY.y) + Mathf.Abs(aZ.y),
				Mathf.Abs(anX.z) + Mathf.Abs(aY.z) + Mathf.Abs(aZ.z));
		}

		// the object with a Rigidbody or CharacterController this collider moves with, or null
		GameObject GetBody()
		{
			for (Transform aTransform = transform; aTransform != null; aTransform = aTransform.itsParent)
			{
				foreach (Component aComponent in aTransform.itsGameObject.itsComponents)
				{
					if (aComponent is Rigidbody || aComponent is CharacterController)
						return aTransform.itsGameObject;
				}
			}
			return null;
		}

		// after Update: OnTriggerEnter on a pair's first overlap, OnTriggerExit when it ends (also by deactivating or disabling)
		internal static void CheckTriggers()
		{
			// Unity sends trigger messages in its physics step, before Update, and also sends
			// OnTriggerStay while a pair overlaps; here only enter and exit are sent, once a
			// frame.
			List<Collider> aColliders = new List<Collider>();
			foreach (GameObject aGameObject in Frame.itsObjects)
			{
				if (aGameObject.itsDestroyed || !aGameObject.activeInHierarchy)
					continue;
				foreach (Component aComponent in aGameObject.itsComponents)
				{
					if (aComponent is Collider && ((Collider)aComponent).enabled)
						aColliders.Add((Collider)aComponent);
				}
			}
			int aCount = aColliders.Count;
			Vector3[] aCenters = new Vector3[aCount];
			Vector3[] anExtents = new Vector3[aCount];
			GameObject[] aBodies = new GameObject[aCount];
			for (int i = 0; i < aCount; i++)
			{
				aColliders[i].GetBox(out aCenters[i], out anExtents[i]);
				aBodies[i] = aColliders[i].GetBody();
			}
			HashSet<(Collider, Collider)> aNow = new HashSet<(Collider, Collider)>();
			List<(Collider, Collider)> anEntered = new List<(Collider, Collider)>();
			for (int i = 0; i < aCount; i++)
			{
				if (aBodies[i] == null)
					continue;
				for (int j = 0; j < aCount; j++)
				{
					if (j == i || (aBodies[j] != null && j < i) || aBodies[j] == aBodies[i] || !(aColliders[i].isTrigger || aColliders[j].isTrigger))
						continue;
					Vector3 aDistance = aCenters[i] - aCenters[j];
					if (Mathf.Abs(aDistance.x) > anExtents[i].x + anExtents[j].x || Mathf.Abs(aDistance.y) > anExtents[i].y + anExtents[j].y || Mathf.Abs(aDistance.z) > anExtents[i].z + anExtents[j].z)
						continue;
					(Collider, Collider) aPair = aColliders[i].itsID < aColliders[j].itsID ? (aColliders[i], aColliders[j]) : (aColliders[j], aColliders[i]);
					aNow.Add(aPair);
					if (!itsOverlaps.ContainsKey(aPair))
						anEntered.Add(aPair);
				}
			}
			List<(Collider, Collider)> anExited = new List<(Collider, Collider)>();
			foreach ((Collider, Collider) aPair in itsOverlaps.Keys)
			{
				if (!aNow.Contains(aPair))
					anExited.Add(aPair);
			}
			itsOverlaps.Clear();
			foreach ((Collider, Collider) aPair in aNow)
				itsOverlaps[aPair] = true;
			foreach ((Collider, Collider) aPair in anExited)
			{
				if (aPair.Item1.itsDestroyed || aPair.Item2.itsDestroyed)
					continue;
				Send(aPair.Item1, "OnTriggerExit", aPair.Item2);
				Send(aPair.Item2, "OnTriggerExit", aPair.Item1);
			}
			foreach ((Collider, Collider) aPair in anEntered)
			{
				Send(aPair.Item1, "OnTriggerEnter", aPair.Item2);
				Send(aPair.Item2, "OnTriggerEnter", aPair.Item1);
			}
		}

		// to the collider's object and to its body's object; disabled behaviours get it too, as in the engine
		static void Send(Collider theCollider, string theName, Collider theOther)
		{
			if (theCollider.itsDestroyed || !theCollider.itsGameObject.activeInHierarchy)
				return;
			GameObject aBody = theCollider.GetBody();
			foreach (GameObject aGameObject in new GameObject[] { theCollider.itsGameObject, aBody == theCollider.itsGameObject ? null : aBody })
			{
				if (aGameObject == null)
					continue;
				foreach (Component aComponent in aGameObject.itsComponents.ToArray())
				{
					if (!aComponent.itsDestroyed)
						Frame.Call(aComponent, theName, theOther);
				}
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return size; } }
	}

	public class Rigidbody : Component
	{
	}

	public class CharacterController : Collider
	{
		/// <summary>
		/// Unlike Unity, the y of speed is kept, no gravity is applied, nothing blocks the move,
		/// and the result is always true instead of whether the controller is grounded.
		/// </summary>
		public bool SimpleMove(Vector3 speed)
		{
			transform.position = transform.position + speed * Time.deltaTime;
			return true;
		}
	}
}
