// Stand-in for UnityEngine.Transform (the engine cannot be had here): local pose, parent chain to world space, children.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 itsLocalPosition;
		internal Quaternion itsLocalRotation = Quaternion.identity;
		internal Vector3 itsLocalScale = Vector3.one;
		internal Transform itsParent;
		internal List<Transform> itsChildren = new List<Transform>();

		// setting keeps the world pose; moving under an (in)active parent (de)activates like the engine
		public Transform parent
		{
			get { return itsParent; }
			set
			{
				if (ReferenceEquals(value, itsParent))
					return;
				Vector3 aPosition = position;
				Quaternion aRotation = rotation;
				Vector3 aScale = lossyScale;
				bool aWasActive = itsGameObject.activeInHierarchy;
				List<GameObject> anActive = aWasActive ? itsGameObject.CollectHierarchy(new List<GameObject>(), false) : null;
				if (itsParent != null)
					itsParent.itsChildren.Remove(this);
				itsParent = value;
				if (value != null)
					value.itsChildren.Add(this);
				position = aPosition;
				rotation = aRotation;
				itsLocalScale = value == null ? aScale : Divide(aScale, value.lossyScale);
				bool anIsActive = itsGameObject.activeInHierarchy;
				if (aWasActive && !anIsActive)
					GameObject.Deactivate(anActive);
				else if (!aWasActive && anIsActive)
					itsGameObject.Activate();
			}
		}

		public Vector3 localPosition
		{
			get { return itsLocalPosition; }
			set { itsLocalPosition = value; }
		}

		public Vector3 position
		{
			get { return itsParent == null ? itsLocalPosition : itsParent.TransformPoint(itsLocalPosition); }
			set { itsLocalPosition = itsParent == null ? value : itsParent.InverseTransformPoint(value); }
		}

		public Quaternion localRotation
		{
			get { return itsLocalRotation; }
			set { itsLocalRotation = value; }
		}

		public Quaternion rotation
		{
			get { return itsParent == null ? itsLocalRotation : itsParent.rotation * itsLocalRotation; }
			set { itsLocalRotation = itsParent == null ? value : Quaternion.Inverse(itsParent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return itsLocalRotation.eulerAngles; }
			set { itsLocalRotation = Quaternion.Euler(value); }
		}

		public Vector3 localScale
		{
			get { return itsLocalScale; }
			set { itsLocalScale = value; }
		}

		public Vector3 lossyScale
		{
			get { return itsParent == null ? itsLocalScale : Vector3.Scale(itsParent.lossyScale, itsLocalScale); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 aPoint = itsLocalPosition + itsLocalRotation * Vector3.Scale(itsLocalScale, position);
			return itsParent == null ? aPoint : itsParent.TransformPoint(aPoint);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			if (itsParent != null)
				position = itsParent.InverseTransformPoint(position);
			return Divide(Quaternion.Inverse(itsLocalRotation) * (position - itsLocalPosition), itsLocalScale);
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 aDirection = worldPosition - position;
			if (aDirection.sqrMagnitude > 1E-12f)
				rotation = Quaternion.LookRotation(aDirection, worldUp);
		}

		public void Rotate(Vector3 eulerAngles)
		{
			itsLocalRotation = itsLocalRotation * Quaternion.Euler(eulerAngles);
		}

		public void Translate(Vector3 translation)
		{
			position = position + TransformDirection(translation);
		}

		/// <summary>
		/// Children are read from a snapshot taken when the loop starts, so reparenting inside a
		/// foreach skips none of them; Unity's enumerator indexes the live child list, so moving
		/// children out while looping skips some.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return itsChildren.ToArray().GetEnumerator();
		}

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}
	}
}
