// Stand-in for UnityEngine.Object (the engine cannot be had here): name, Destroy at the frame's end, Instantiate (deep clone), destroyed objects compare equal to null.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int itsNextID = 1;

		internal int itsID = NextID();
		internal bool itsDestroyed;
		string itsName = "";

		public virtual string name
		{
			get { return itsName; }
			set { itsName = value; }
		}

		internal static int NextID()
		{
			return itsNextID++;
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		public static void Destroy(Object theObject)
		{
			if (!IsNull(theObject))
				Frame.itsToDestroy.Add(theObject);
		}

		internal static bool IsNull(Object theObject)
		{
			return (object)theObject == null || theObject.itsDestroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool aXNull = IsNull(x);
			bool aYNull = IsNull(y);
			if (aXNull || aYNull)
				return aXNull && aYNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, null, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, position, rotation);
		}
	}

	// Deep copy the way instantiating a prefab does: references into the cloned hierarchy are remapped.
	static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> itsFields = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, bool> itsHasReferences = new Dictionary<Type, bool>();

		public static Object Clone(Object theOriginal, Vector3? thePosition, Quaternion theRotation)
		{
			GameObject aRoot = theOriginal as GameObject;
			if (aRoot == null && theOriginal is Component)
				aRoot = ((Component)theOriginal).gameObject;
			Dictionary<object, object> aMap = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (aRoot == null)
			{
				Object anAsset = (Object)RuntimeHelpers.GetUninitializedObject(theOriginal.GetType());
				anAsset.itsID = Object.NextID();
				anAsset.name = theOriginal.name + "(Clone)";
				aMap[theOriginal] = anAsset;
				CopyFields(theOriginal, anAsset, typeof(Object), aMap);
				return anAsset;
			}

			List<GameObject> aSources = new List<GameObject>();
			aRoot.CollectHierarchy(aSources, true);
			foreach (GameObject aSource in aSources)
			{
				GameObject aClone = new GameObject(aSource, aSource == aRoot ? null : (Transform)aMap[aSource.transform.parent]);
				aMap[aSource] = aClone;
				aMap[aSource.transform] = aClone.transform;
				foreach (Component aComponent in aSource.itsComponents)
				{
					if (aComponent is Transform)
						continue;
					// The copy is made without running its constructor or field initializers, so
					// its fields hold only what CopyFields puts there later; Unity constructs each
					// new component, so its initializers do run.
					Component aCopy = (Component)RuntimeHelpers.GetUninitializedObject(aComponent.GetType());
					aCopy.itsID = Object.NextID();
					aCopy.itsGameObject = aClone;
					aClone.itsComponents.Add(aCopy);
					aMap[aComponent] = aCopy;
				}
			}
			GameObject aRootClone = (GameObject)aMap[aRoot];
			aRootClone.name = aRoot.name + "(Clone)";
			aRootClone.transform.position = thePosition ?? aRoot.transform.position;
			aRootClone.transform.rotation = thePosition.HasValue ? theRotation : aRoot.transform.rotation;
			foreach (GameObject aSource in aSources)
			{
				foreach (Component aComponent in aSource.itsComponents)
				{
					if (aComponent is Transform)
						continue;
					// Every instance field declared below Component is copied, private and
					// non-serialized ones included, with references into the source hierarchy
					// swapped for their clones; Unity's Instantiate copies only serialized fields
					// and leaves the rest at the values its constructor gives.
					CopyFields(aComponent, aMap[aComponent], typeof(Component), aMap);
				}
			}
			foreach (GameObject aSource in aSources)
				Frame.itsObjects.Add((GameObject)aMap[aSource]);
			if (aRootClone.activeInHierarchy)
				aRootClone.Activate();
			return aRoot == theOriginal ? aRootClone : (Object)aMap[theOriginal];
		}

		// copies the instance fields declared below theStop (exclusive) in the class chain
		static void CopyFields(object theSource, object theTarget, Type theStop, Dictionary<object, object> theMap)
		{
			foreach (FieldInfo aField in GetFields(theSource.GetType(), theStop))
				aField.SetValue(theTarget, CopyValue(aField.GetValue(theSource), theMap));
		}

		static FieldInfo[] GetFields(Type theType, Type theStop)
		{
			FieldInfo[] aFields;
			if (itsFields.TryGetValue(theType, out aFields))
				return aFields;
			List<FieldInfo> aList = new List<FieldInfo>();
			for (Type aType = theType; aType != null && aType != theStop && aType != typeof(object); aType = aType.BaseType)
				aList.AddRange(aType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			aFields = aList.ToArray();
			itsFields[theType] = aFields;
			return aFields;
		}

		// a struct holding references (e.g. a dictionary entry) is copied field by field too
		static bool HasReferences(Type theType)
		{
			bool aHas;
			if (itsHasReferences.TryGetValue(theType, out aHas))
				return aHas;
			itsHasReferences[theType] = false;
			if (!theType.IsPrimitive && !theType.IsEnum)
			{
				foreach (FieldInfo aField in theType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					aHas |= !aField.FieldType.IsValueType || HasReferences(aField.FieldType);
			}
			itsHasReferences[theType] = aHas;
			return aHas;
		}

		static object CopyValue(object theValue, Dictionary<object, object> theMap)
		{
			if (theValue == null || theValue is string || theValue is MemberInfo)
				return theValue;
			Type aValueType = theValue.GetType();
			if (aValueType.IsValueType)
			{
				if (!HasReferences(aValueType))
					return theValue;
				object aBox = RuntimeHelpers.GetUninitializedObject(aValueType);
				CopyFields(theValue, aBox, typeof(object), theMap);
				return aBox;
			}
			if (theValue is Delegate)
				return null;
			if (theValue is Object)
			{
				object aMapped;
				return theMap.TryGetValue(theValue, out aMapped) ? aMapped : theValue;
			}
			object aCopy;
			if (theMap.TryGetValue(theValue, out aCopy))
				return aCopy;
			if (theValue is Array)
			{
				Array anArray = (Array)theValue;
				Array aNewArray = (Array)anArray.Clone();
				theMap[theValue] = aNewArray;
				Type anElementType = aValueType.GetElementType();
				if (anArray.Rank == 1 && (!anElementType.IsValueType || HasReferences(anElementType)))
				{
					for (int i = 0; i < anArray.Length; i++)
						aNewArray.SetValue(CopyValue(anArray.GetValue(i), theMap), i);
				}
				return aNewArray;
			}
			if (aValueType.IsGenericType && aValueType.GetGenericTypeDefinition() == typeof(List<>) && typeof(Delegate).IsAssignableFrom(aValueType.GetGenericArguments()[0]))
			{
				aCopy = Activator.CreateInstance(aValueType);
				theMap[theValue] = aCopy;
				return aCopy;
			}
			aCopy = RuntimeHelpers.GetUninitializedObject(aValueType);
			theMap[theValue] = aCopy;
			CopyFields(theValue, aCopy, typeof(object), theMap);
			return aCopy;
		}
	}
}
