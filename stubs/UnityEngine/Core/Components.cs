// Stand-in for the engine's built-in components and assets: they only hold the state the code sets and reads.
// Rendering, audio output, physics, particles and animation playback are not rebuilt. Art assets are blank placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		/// <summary>
		/// The required type is ignored here, so adding a component does not add the one it
		/// requires, unlike Unity, which adds it.
		/// </summary>
		public RequireComponent(Type type)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	public class ScriptableObject : Object
	{
		/// <summary>
		/// Only the constructor runs in this stub, while Unity also sends Awake and OnEnable to a
		/// new ScriptableObject.
		/// </summary>
		public static ScriptableObject CreateInstance(Type type)
		{
			return (ScriptableObject)Activator.CreateInstance(type, true);
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset() : this(new byte[0])
		{
		}

		internal TextAsset(byte[] data)
		{
			this.data = data;
		}

		public string text
		{
			get { return new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF'); }
		}

		public byte[] bytes
		{
			get { return data; }
		}
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here, unlike Unity, which returns null when no shader of
		/// that name exists.
		/// </summary>
		public static Shader Find(string name)
		{
			return new Shader { name = name };
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Shader shader;

		public Material()
		{
		}

		public Material(Material source)
		{
			color = source.color;
			mainTexture = source.mainTexture;
			shader = source.shader;
		}

		public Material(Shader shader)
		{
			this.shader = shader;
		}
	}

	public class Texture : Object
	{
		public int width;
		public int height;
		public FilterMode filterMode;
		public TextureWrapMode wrapMode;
	}

	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture2D : Texture
	{
		public Texture2D()
		{
		}

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
		{
		}

		/// <summary>
		/// Nothing is decoded: any non-empty data gives true and the width and height stay as they
		/// were, while Unity decodes PNG or JPG data, resizes the texture and returns false on data
		/// it cannot read.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			return data != null && data.Length > 0;
		}

		public void Apply()
		{
		}
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class Font : Object
	{
	}

	public class AnimationClip : Object
	{
		readonly List<AnimationEvent> eventList = new List<AnimationEvent>();
		public float length;
		public WrapMode wrapMode;

		public AnimationEvent[] events
		{
			get { return eventList.ToArray(); }
			set { eventList.Clear(); eventList.AddRange(value); }
		}

		public void AddEvent(AnimationEvent evt)
		{
			eventList.Add(new AnimationEvent { time = evt.time, functionName = evt.functionName, stringParameter = evt.stringParameter, floatParameter = evt.floatParameter, intParameter = evt.intParameter, objectReferenceParameter = evt.objectReferenceParameter });
		}
	}

	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
		public string stringParameter;
		public float floatParameter;
		public int intParameter;
		public Object objectReferenceParameter;

		internal object Parameter
		{
			// Float and int parameters are never passed on, while Unity hands the receiver
			// whichever parameter its method takes.
			get { return (object)objectReferenceParameter ?? stringParameter; }
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector4[] tangents = new Vector4[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];

		public void Clear()
		{
			vertices = new Vector3[0];
			normals = new Vector3[0];
			tangents = new Vector4[0];
			uv = new Vector2[0];
			colors = new Color[0];
			triangles = new int[0];
		}

		public void RecalculateBounds()
		{
		}

		public void RecalculateNormals()
		{
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		/// <summary>
		/// material and sharedMaterial are independent fields here, while in Unity reading material
		/// gives this renderer its own copy of sharedMaterial.
		/// </summary>
		public Material material = new Material();
		public Material sharedMaterial;
		public Material[] materials = new Material[0];
		public Material[] sharedMaterials = new Material[0];
		public bool castShadows;
		public bool receiveShadows;
		public int sortingOrder;

		internal bool seen;

		public bool isVisible
		{
			get { return seen; }
		}

		// Culling, not drawing: a renderer is visible while its position lies in an enabled camera's orthographic view.
		// A change is sent as OnBecameVisible / OnBecameInvisible, once a frame.
		internal static void UpdateVisibility()
		{
			Camera[] cameras = Camera.allCameras;
			foreach (Renderer r in FindObjectsOfType<Renderer>())
			{
				Vector3 p = r.transform.position;
				bool now = r.enabled && cameras.Any(c => c.Sees(p));
				if (now != r.seen)
				{
					r.seen = now;
					r.gameObject.SendMessage(now ? "OnBecameVisible" : "OnBecameInvisible", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
		public Mesh mesh = new Mesh();
		public Mesh sharedMesh;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public bool orthographic = true;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float fieldOfView = 60f;
		public float aspect = (float)Screen.width / Screen.height;

		public static Camera main
		{
			// This falls back to the first enabled camera when no object is tagged MainCamera,
			// while Unity gives the first enabled camera tagged MainCamera, or null.
			get
			{
				GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
				return go != null ? go.GetComponent<Camera>() : allCameras.FirstOrDefault();
			}
		}

		public static Camera[] allCameras
		{
			get { return FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray(); }
		}

		internal bool Sees(Vector3 p)
		{
			Vector3 c = transform.position;
			float halfHeight = orthographicSize;
			float halfWidth = orthographicSize * pixelWidth / pixelHeight;
			return Mathf.Abs(p.x - c.x) <= halfWidth && Mathf.Abs(p.y - c.y) <= halfHeight;
		}

		public float pixelWidth
		{
			get { return Screen.width * rect.width; }
		}

		public float pixelHeight
		{
			get { return Screen.height * rect.height; }
		}

		// Orthographic mapping between world and screen: the camera looks down -z at its position, orthographicSize is half the height.
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			float unit = pixelHeight / (2f * orthographicSize);
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) * unit + pixelWidth / 2f, (p.y - c.y) * unit + pixelHeight / 2f, p.z - c.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float unit = pixelHeight / (2f * orthographicSize);
			Vector3 c = transform.position;
			return new Vector3((p.x - pixelWidth / 2f) / unit + c.x, (p.y - pixelHeight / 2f) / unit + c.y, p.z + c.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			return ScreenToWorldPoint(new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z));
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 s = WorldToScreenPoint(p);
			return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);
		}

		public Ray ScreenPointToRay(Vector3 p)
		{
			return new Ray(ScreenToWorldPoint(p), Vector3.forward);
		}
	}

	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public enum AnimationBlendMode { Blend = 0, Additive = 1 }

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public bool enabled;
		public float speed = 1f;
		public float time;
		public float normalizedTime;
		public float weight;
		public WrapMode wrapMode;
		public int layer;
		public AnimationBlendMode blendMode;
		internal float endTime = float.MaxValue;

		// A clip played once ends when game time has passed its length (a placeholder clip has none: the next frame).
		internal bool Playing
		{
			get { return enabled && Time.time <= endTime; }
		}

		public float length
		{
			get { return clip != null ? clip.length : 0f; }
		}
	}

	// Holds the clips and which one plays; playback is not simulated, so a played clip stays "playing" until stopped,
	// but one played with WrapMode.Once, which ends after its clip's length.
	// A clip's events are sent to the game object when game time reaches their time after Play. The default clip
	// (no art names it) belongs to the first state played without a clip of its own.
	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		public AnimationClip clip;
		public WrapMode wrapMode;
		public bool playAutomatically = true;
		public bool animatePhysics;
		[SerializeField] AnimationClip[] animations = new AnimationClip[0];	// the inspector's clip list; a state takes the clip of its name

		AnimationState State(string name)
		{
			AnimationState s = states.FirstOrDefault(x => x.name == name);
			if (s == null)
			{
				bool defaultClipFree = clip != null && !states.Any(x => x.clip == clip);
				AnimationClip c = animations.FirstOrDefault(x => x != null && x.name == name) ?? (defaultClipFree ? clip : new AnimationClip { name = name });
				s = new AnimationState { name = name, clip = c, wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode };
				states.Add(s);
			}
			return s;
		}

		/// <summary>
		/// An unknown name makes a new state with an empty clip here, while Unity's indexer returns
		/// null.
		/// </summary>
		public AnimationState this[string name]
		{
			get { return State(name); }
		}

		public bool isPlaying
		{
			get { return states.Any(s => s.Playing); }
		}

		public bool IsPlaying(string name)
		{
			return states.Any(s => s.name == name && s.Playing);
		}

		public bool Play()
		{
			return clip != null && Play(clip.name);
		}

		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		public bool Play(PlayMode mode)
		{
			return Play();
		}

		/// <summary>
		/// The mode is ignored and every state stops, while Unity's StopSameLayer stops only that
		/// layer; a name with no clip still plays and gives true, where Unity returns false.
		/// </summary>
		public bool Play(string animation, PlayMode mode)
		{
			Stop();
			AnimationState s = State(animation);
			s.enabled = true;
			s.time = 0f;
			s.endTime = s.wrapMode == WrapMode.Once ? Time.time + s.length : float.MaxValue;
			foreach (AnimationEvent evt in s.clip.events)
			{
				EngineHost.ScheduleMessage(gameObject, evt.functionName, evt.Parameter, evt.time);
			}
			return true;
		}

		/// <summary>
		/// The clip plays at once instead of after the others, and the named state itself is
		/// returned, not a queued copy as in Unity.
		/// </summary>
		public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer)
		{
			Play(animation);
			return State(animation);
		}

		/// <summary>
		/// There is no fade: the clip plays as Play does.
		/// </summary>
		public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer)
		{
			Play(animation);
		}

		public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f)
		{
			State(animation).weight = targetWeight;
			State(animation).enabled = true;
		}

		public void Stop()
		{
			foreach (AnimationState s in states)
			{
				s.enabled = false;
			}
		}

		public void Stop(string name)
		{
			State(name).enabled = false;
		}

		public void Rewind()
		{
			foreach (AnimationState s in states)
			{
				s.time = 0f;
			}
		}

		public void Sample()
		{
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			State(newName).clip = clip;
		}

		public void RemoveClip(string clipName)
		{
			states.RemoveAll(s => s.name == clipName);
		}

		public AnimationClip GetClip(string name)
		{
			return states.FirstOrDefault(s => s.name == name)?.clip;
		}

		public int GetClipCount()
		{
			return states.Count;
		}

		public IEnumerator GetEnumerator()
		{
			return states.ToList().GetEnumerator();
		}
	}

	public class ParticleEmitter : Component
	{
		public bool emit;
		public bool enabled = true;
		public float minSize;
		public float maxSize;
		public float minEnergy;
		public float maxEnergy;
		public float minEmission;
		public float maxEmission;
		public Vector3 worldVelocity;
		public Vector3 localVelocity;
		public int particleCount;

		public void Emit()
		{
		}

		public void Emit(int count)
		{
		}

		public void ClearParticles()
		{
		}
	}

	public class ParticleAnimator : Component
	{
		public bool autodestruct;
		public bool doesAnimateColor;
		public Color[] colorAnimation = new Color[5];
	}

	public class ParticleSystem : Component
	{
		bool playing;
		public bool loop;
		public float duration;
		public float startSpeed;
		public float startSize;
		public Color startColor;

		public bool isPlaying
		{
			get { return playing; }
		}

		public void Play()
		{
			playing = true;
		}

		public void Stop()
		{
			playing = false;
		}

		public void Clear()
		{
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		// The world box of the collider from its transform (position and scale; rotation left out); a unit box but for a BoxCollider's own.
		internal void Box(out Vector3 min, out Vector3 max)
		{
			BoxCollider box = this as BoxCollider;
			Vector3 scale = transform.lossyScale;
			Vector3 c = transform.position + Vector3.Scale(box != null ? box.center : Vector3.zero, scale);
			Vector3 half = Vector3.Scale(box != null ? box.size : Vector3.one, scale) / 2f;
			half = new Vector3(Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z));
			min = c - half;
			max = c + half;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class AudioSource : Behaviour
	{
		bool playing;
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float time;

		public bool isPlaying
		{
			get { return playing; }
		}

		public void Play()
		{
			playing = clip != null;
		}

		public void Play(ulong delay)
		{
			Play();
		}

		public void Stop()
		{
			playing = false;
		}

		public void Pause()
		{
			playing = false;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

	// The device: Java calls answer empty.
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args)
		{
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return Empty<T>();
		}

		public void Call(string methodName, params object[] args)
		{
		}

		public T Get<T>(string fieldName)
		{
			return default(T);
		}

		public T GetStatic<T>(string fieldName)
		{
			return Empty<T>();
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return Empty<T>();
		}

		public void CallStatic(string methodName, params object[] args)
		{
		}

		// The device answers empty: a Java object asked for is an empty one, any other answer is the default.
		static T Empty<T>()
		{
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(string.Empty) : default(T);
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread()
		{
			return 0;
		}

		public static int PushLocalFrame(int capacity)
		{
			return 0;
		}

		public static IntPtr PopLocalFrame(IntPtr result)
		{
			return IntPtr.Zero;
		}
	}
}
