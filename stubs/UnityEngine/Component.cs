// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (the engine cannot be had here): owner object, shortcuts, enabled, coroutines.
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject itsGameObject;
		internal bool itsAwoken;
		internal bool itsStarted;

		public GameObject gameObject { get { return itsGameObject; } }
		public Transform transform { get { return itsGameObject.transform; } }

		public override string name
		{
			get { return itsGameObject.name; }
			set { itsGameObject.name = value; }
		}

		internal virtual bool IsEnabled { get { return true; } }

		public T GetComponent<T>()
		{
			return itsGameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return itsGameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return itsGameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return itsGameObject.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return itsGameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public void SendMessage(string theName)
		{
			itsGameObject.SendMessage(theName);
		}

		public void SendMessage(string theName, object theValue)
		{
			itsGameObject.SendMessage(theName, theValue);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
	}

	public class Behaviour : Component
	{
		internal bool itsEnabled = true;

		public bool enabled
		{
			get { return itsEnabled; }
			set
			{
				if (value == itsEnabled)
					return;
				itsEnabled = value;
				if (itsAwoken && !itsDestroyed && itsGameObject.activeInHierarchy)
					Frame.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}

		internal override bool IsEnabled { get { return itsEnabled; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Frame.StartCoroutine(this, routine);
		}
	}
}
