// Stand-in for UnityEngine.GameObject (the engine cannot be had here): components, activation with Awake/OnEnable/OnDisable, SendMessage by name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> itsComponents = new List<Component>();
		internal bool itsActiveSelf = true;
		Transform itsTransform;

		public GameObject(string name)
		{
			this.name = name;
			itsTransform = new Transform();
			itsTransform.itsGameObject = this;
			itsComponents.Add(itsTransform);
			Frame.itsObjects.Add(this);
		}

		// an unregistered copy of theSource's own state, for Instantiate
		internal GameObject(GameObject theSource, Transform theParent)
		{
			name = theSource.name;
			layer = theSource.layer;
			itsActiveSelf = theSource.itsActiveSelf;
			itsTransform = new Transform();
			itsTransform.itsGameObject = this;
			itsTransform.itsLocalPosition = theSource.itsTransform.itsLocalPosition;
			itsTransform.itsLocalRotation = theSource.itsTransform.itsLocalRotation;
			itsTransform.itsLocalScale = theSource.itsTransform.itsLocalScale;
			if (theParent != null)
			{
				itsTransform.itsParent = theParent;
				theParent.itsChildren.Add(itsTransform);
			}
			itsComponents.Add(itsTransform);
		}

		public Transform transform { get { return itsTransform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is kept here, whereas the engine accepts only layers 0 to 31 and reports an
		/// error for other values.
		/// </summary>
		public int layer { get; set; }

		public bool activeSelf { get { return itsActiveSelf; } }

		public bool activeInHierarchy
		{
			get { return itsActiveSelf && (itsTransform.itsParent == null || itsTransform.itsParent.itsGameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (value == itsActiveSelf)
				return;
			if (value)
			{
				itsActiveSelf = true;
				if (activeInHierarchy)
					Activate();
				return;
			}
			List<GameObject> aList = activeInHierarchy ? CollectHierarchy(new List<GameObject>(), false) : null;
			itsActiveSelf = false;
			if (aList != null)
				Deactivate(aList);
		}

		// theList gets this object and its descendants (pre-order); inactive subtrees only if theIncludeInactive
		internal List<GameObject> CollectHierarchy(List<GameObject> theList, bool theIncludeInactive)
		{
			theList.Add(this);
			foreach (Transform aChild in itsTransform.itsChildren)
			{
				if (theIncludeInactive || aChild.itsGameObject.itsActiveSelf)
					aChild.itsGameObject.CollectHierarchy(theList, theIncludeInactive);
			}
			return theList;
		}

		// Awake (once) and OnEnable for this newly active object and its active descendants
		internal void Activate()
		{
			foreach (GameObject aGameObject in CollectHierarchy(new List<GameObject>(), false))
			{
				foreach (Component aComponent in aGameObject.itsComponents.ToArray())
					Wake(aComponent);
			}
		}

		static void Wake(Component theComponent)
		{
			if (theComponent.itsDestroyed || !theComponent.itsGameObject.activeInHierarchy)
				return;
			if (!theComponent.itsAwoken)
			{
				theComponent.itsAwoken = true;
				Frame.Call(theComponent, "Awake");
			}
			if (theComponent.IsEnabled && !theComponent.itsDestroyed && theComponent.itsGameObject.activeInHierarchy)
				Frame.Call(theComponent, "OnEnable");
		}

		internal static void Deactivate(List<GameObject> theList)
		{
			foreach (GameObject aGameObject in theList)
			{
				foreach (Component aComponent in aGameObject.itsComponents.ToArray())
				{
					if (aComponent.itsAwoken && aComponent.IsEnabled)
						Frame.Call(aComponent, "OnDisable");
					Frame.StopCoroutines(aComponent);
				}
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type theType)
		{
			Component aComponent = (Component)Activator.CreateInstance(theType, true);
			aComponent.itsGameObject = this;
			itsComponents.Add(aComponent);
			Wake(aComponent);
			return aComponent;
		}

		public T GetComponent<T>()
		{
			foreach (Component aComponent in itsComponents)
			{
				if (aComponent is T)
					return (T)(object)aComponent;
			}
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			return itsComponents.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] aFound = GetComponentsInChildren<T>(false);
			return aFound.Length > 0 ? aFound[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> aList = new List<T>();
			foreach (GameObject aGameObject in CollectHierarchy(new List<GameObject>(), includeInactive))
			{
				if (!includeInactive && !aGameObject.activeInHierarchy)
					continue;
				foreach (Component aComponent in aGameObject.itsComponents)
				{
					if (aComponent is T)
						aList.Add((T)(object)aComponent);
				}
			}
			return aList.ToArray();
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public void SendMessage(string theName)
		{
			Send(theName, null);
		}

		public void SendMessage(string theName, object theValue)
		{
			Send(theName, new object[] { theValue });
		}

		/// <summary>
		/// Finding no matching method on any component is silently ignored here, whereas the
		/// engine's SendMessage by default logs an error that the message has no receiver.
		/// </summary>
		void Send(string theName, object[] theArgs)
		{
			if (!activeInHierarchy)
				return;
			foreach (Component aComponent in itsComponents.ToArray())
			{
				if (!aComponent.itsDestroyed && !Frame.Call(aComponent, theName, theArgs) && theArgs != null)
					Frame.Call(aComponent, theName);
			}
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject aGameObject = new GameObject(type.ToString());
			aGameObject.AddComponent<MeshFilter>();
			aGameObject.AddComponent<MeshRenderer>();
			// This adds the base Collider type, where the engine adds a shape-specific collider
			// such as a SphereCollider for a sphere.
			aGameObject.AddComponent<Collider>();
			return aGameObject;
		}
	}
}
