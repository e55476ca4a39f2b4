// Stand-in for UnityEngine's Ray, RaycastHit, Physics and LayerMask: no simulation; ray casts and trigger overlaps are
// found against the colliders' boxes.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct Ray
	{
		Vector3 m_origin;
		Vector3 m_direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_origin = origin;
			m_direction = direction.normalized;
		}

		public Vector3 origin { get { return m_origin; } set { m_origin = value; } }
		public Vector3 direction { get { return m_direction; } set { m_direction = value.normalized; } }
		public Vector3 GetPoint(float distance) { return m_origin + m_direction * distance; }
		public override string ToString() { return string.Format("Origin: {0}, Dir: {1}", m_origin, m_direction); }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
		}

		// The nearest enabled collider that the ray crosses (its box from the transform, rotation left out).
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = default;
			foreach (Collider c in Colliders())
			{
				float d;
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && Crosses(ray, c, out d) && d <= distance)
				{
					distance = d;
					// normal is left zero here, where Unity reports the surface normal.
					hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = c };
				}
			}
			return hitInfo.collider != null;
		}

		static List<Collider> Colliders()
		{
			return Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToList();
		}

		// Slab test of the ray against the collider's box; d is where it enters (0 from inside).
		static bool Crosses(Ray ray, Collider c, out float d)
		{
			Vector3 min, max;
			c.Box(out min, out max);
			float near = 0f, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], dir = ray.direction[i];
				if (Mathf.Abs(dir) < 1e-6f)
				{
					if (o < min[i] || o > max[i])
					{
						d = 0f;
						return false;
					}
					continue;
				}
				float t1 = (min[i] - o) / dir, t2 = (max[i] - o) / dir;
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
			}
			d = near;
			// A ray starting inside the box hits it at 0, which Unity's Raycast doesn't report.
			// Origin (0,0,-5), direction (0,0,1) and box (-1,-1,-1) to (1,1,1) give near 4, far 6,
			// so d is 4.
			return near <= far;
		}

		// Once a frame: OnTriggerEnter to both objects when an enabled trigger starts to overlap another enabled collider.
		internal static void UpdateTriggers()
		{
			List<Collider> all = Colliders();
			if (!all.Any(c => c.isTrigger))
			{
				touching.Clear();
				return;
			}
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			foreach (Collider trigger in all.Where(c => c.isTrigger))
			{
				foreach (Collider other in all.Where(c => c != trigger && c.gameObject != trigger.gameObject && Overlap(trigger, c)))
				{
					now.Add((trigger, other));
				}
			}
			List<(Collider, Collider)> entered = now.Where(pair => !touching.Contains(pair)).ToList();
			touching.Clear();
			touching.UnionWith(now);
			// Only OnTriggerEnter is sent, with no Rigidbody needed. Two overlapping triggers form
			// two pairs, so each gets the message twice, where Unity sends Enter once per pair and
			// also Stay and Exit.
			foreach ((Collider trigger, Collider other) in entered)
			{
				trigger.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
				if (other != null && trigger != null)
				{
					other.gameObject.SendMessage("OnTriggerEnter", trigger, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		static bool Overlap(Collider a, Collider b)
		{
			Vector3 amin, amax, bmin, bmax;
			a.Box(out amin, out amax);
			b.Box(out bmin, out bmax);
			return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z;
		}
	}

	public struct LayerMask
	{
		// The built-in layers plus the project's own ("UIComponent"), as its scenes' tag manager would list them.
		static readonly Dictionary<string, int> layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UIComponent", 8 }
		};

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

		public static int NameToLayer(string layerName)
		{
			int layer;
			return layerName != null && layers.TryGetValue(layerName, out layer) ? layer : -1;
		}

		public static string LayerToName(int layer)
		{
			foreach (KeyValuePair<string, int> kv in layers)
				if (kv.Value == layer)
					return kv.Key;
			return string.Empty;
		}
	}
}
