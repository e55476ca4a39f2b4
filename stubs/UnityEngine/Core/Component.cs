// Stand-in for UnityEngine.Component and Behaviour: the link to the owning GameObject and its shortcuts.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject
		{
			get { return go; }
		}

		public Transform transform
		{
			get { return go?.transform; }
		}

		public override string name
		{
			get { return go != null ? go.name : base.name; }
			set
			{
				if (go != null)
				{
					go.name = value;
				}
				else
				{
					base.name = value;
				}
			}
		}

		public string tag
		{
			get { return go.tag; }
			set { go.tag = value; }
		}

		/// <summary>
		/// Any string is compared as it is; Unity reports a tag that is not defined in the tag
		/// manager as an error.
		/// </summary>
		public bool CompareTag(string tag)
		{
			return go.tag == tag;
		}

		public Component GetComponent(Type type)
		{
			return go.GetComponent(type);
		}

		public T GetComponent<T>()
		{
			return go.GetComponent<T>();
		}

		public Component GetComponent(string type)
		{
			return go.GetComponent(type);
		}

		public Component[] GetComponents(Type type)
		{
			return go.GetComponents(type);
		}

		public T[] GetComponents<T>()
		{
			return go.GetComponents<T>();
		}

		public Component GetComponentInChildren(Type type)
		{
			return go.GetComponentInChildren(type);
		}

		public T GetComponentInChildren<T>()
		{
			return go.GetComponentInChildren<T>();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return go.GetComponentsInChildren(type, includeInactive);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return go.GetComponentsInChildren<T>(includeInactive);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			go.SendMessage(methodName, value, options);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			go.SendMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			go.BroadcastMessage(methodName, parameter, options);
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			go.SendMessageUpwards(methodName, value, options);
		}

		public Animation animation
		{
			get { return go.animation; }
		}

		public Renderer renderer
		{
			get { return go.renderer; }
		}

		public Collider collider
		{
			get { return go.collider; }
		}

		public AudioSource audio
		{
			get { return go.audio; }
		}

		public Camera camera
		{
			get { return go.camera; }
		}

		public ParticleEmitter particleEmitter
		{
			get { return go.particleEmitter; }
		}

		internal override void DestroyNow()
		{
			if (destroyed)
			{
				return;
			}
			// Destroying a Transform here destroys its whole GameObject; Unity refuses to destroy
			// a Transform and logs an error instead.
			if (this is Transform)
			{
				go.DestroyNow();
				return;
			}
			Lifecycle.Removed(this, go.activeInHierarchy);
			destroyed = true;
			go.components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
				{
					return;
				}
				isEnabled = value;
				Lifecycle.EnabledChanged(this);
			}
		}
	}
}
