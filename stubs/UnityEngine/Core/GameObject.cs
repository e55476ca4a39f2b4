// Stand-in for UnityEngine.GameObject: a real hierarchy of components, activation with the lifecycle, Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		static readonly List<GameObject> sceneObjects = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool isAsset;
		internal bool dontDestroyOnLoad;
		Transform myTransform;
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			myTransform = new Transform();
			myTransform.go = this;
			components.Add(myTransform);
			if (!asset)
			{
				sceneObjects.Add(this);
			}
		}

		internal static List<GameObject> SceneObjects()
		{
			sceneObjects.RemoveAll(g => g.destroyed);
			return sceneObjects.ToList();
		}

		public Transform transform
		{
			get { return myTransform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return activeSelfFlag; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || isAsset)
				{
					return false;
				}
				for (Transform t = myTransform; t != null; t = t.parent)
				{
					if (!t.go.activeSelfFlag)
					{
						return false;
					}
				}
				return true;
			}
		}

		public bool active
		{
			get { return activeInHierarchy; }
			// Unity 4's legacy setter leaves a loaded prefab asset as it is: the game deactivates its bundle assets
			// (AvatarManager, UIPictureBookMonsterList) and uses their copies at once, as active objects.
			set
			{
				if (!isAsset)
				{
					SetActive(value);
				}
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value)
			{
				return;
			}
			bool was = activeInHierarchy;
			activeSelfFlag = value;
			Lifecycle.ActivationChanged(this, was);
		}

		public void SetActiveRecursively(bool state)
		{
			List<GameObject> all = myTransform.AllInHierarchy().Select(t => t.go).ToList();
			Dictionary<GameObject, bool> was = all.ToDictionary(g => g, g => g.activeInHierarchy);
			foreach (GameObject g in all)
			{
				g.activeSelfFlag = state;
			}
			foreach (GameObject g in all)
			{
				Lifecycle.ActivationChangedSelf(g, was[g]);
			}
		}

		public bool CompareTag(string tag)
		{
			// A tag that is not defined simply fails to match here, unlike Unity, which logs an
			// error.
			return this.tag == tag;
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform))
			{
				return myTransform;
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.go = this;
			components.Add(c);
			Lifecycle.Added(c);
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(string className)
		{
			return AddComponent(TypeFinder.Find(className));
		}

		public Component GetComponent(Type type)
		{
			return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(string type)
		{
			Type t = TypeFinder.Find(type);
			return t == null ? null : GetComponent(t);
		}

		public Component[] GetComponents(Type type)
		{
			return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
		}

		public T[] GetComponents<T>()
		{
			return GetComponents(typeof(T)).Cast<T>().ToArray();
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentsInChildren(type, false).FirstOrDefault();
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)GetComponentInChildren(typeof(T));
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			return myTransform.AllInHierarchy()
				.Where(t => includeInactive || t.go.activeInHierarchy || t.go.isAsset)
				.SelectMany(t => t.go.GetComponents(type)).ToArray();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToList())
			{
				if (c is MonoBehaviour && !c.destroyed)
				{
					received |= Messenger.Send(c, methodName, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		/// <summary>
		/// The options argument is ignored and each object gets DontRequireReceiver, so no error is
		/// logged when nothing receives the message, unlike Unity with RequireReceiver.
		/// </summary>
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			foreach (Transform t in myTransform.AllInHierarchy().ToList())
			{
				if (t.go.activeInHierarchy)
				{
					t.go.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		/// <summary>
		/// As in BroadcastMessage, the options argument is ignored here and no error is logged when
		/// no object up the chain receives the message.
		/// </summary>
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			for (Transform t = myTransform; t != null; t = t.parent)
			{
				t.go.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
			}
		}

		public Animation animation
		{
			get { return GetComponent<Animation>(); }
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public Collider collider
		{
			get { return GetComponent<Collider>(); }
		}

		public AudioSource audio
		{
			get { return GetComponent<AudioSource>(); }
		}

		public Camera camera
		{
			get { return GetComponent<Camera>(); }
		}

		public ParticleEmitter particleEmitter
		{
			get { return GetComponent<ParticleEmitter>(); }
		}

		public static GameObject Find(string name)
		{
			List<GameObject> all = SceneObjects();
			if (name.StartsWith("/"))
			{
				string[] parts = name.Substring(1).Split(new[] { '/' }, 2);
				foreach (GameObject g in all)
				{
					if (g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy)
					{
						GameObject found = parts.Length == 1 ? g : g.transform.Find(parts[1])?.gameObject;
						if (found != null && found.activeInHierarchy)
						{
							return found;
						}
					}
				}
				return null;
			}
			if (name.Contains("/"))
			{
				string[] parts = name.Split(new[] { '/' }, 2);
				foreach (GameObject g in all)
				{
					if (g.name == parts[0] && g.activeInHierarchy)
					{
						Transform t = g.transform.Find(parts[1]);
						if (t != null && t.gameObject.activeInHierarchy)
						{
							return t.gameObject;
						}
					}
				}
				return null;
			}
			return all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return FindGameObjectsWithTag(tag).FirstOrDefault();
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that is not defined gives an empty array in this stub, unlike Unity, which
			// throws.
			return SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}

		internal override void DestroyNow()
		{
			if (destroyed)
			{
				return;
			}
			foreach (Transform child in myTransform.Children().ToList())
			{
				child.go.DestroyNow();
			}
			bool wasActive = activeInHierarchy;
			foreach (Component c in components.ToList())
			{
				Lifecycle.Removed(c, wasActive);
				c.destroyed = true;
			}
			if (myTransform.parent != null)
			{
				myTransform.parent.RemoveChild(myTransform);
			}
			destroyed = true;
			sceneObjects.Remove(this);
		}
	}
}
