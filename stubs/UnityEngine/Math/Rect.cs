// Stand-in for UnityEngine.Rect: an axis-aligned rectangle (x, y, width, height).
using System;

namespace UnityEngine
{
	public struct Rect : IEquatable<Rect>
	{
		float m_x;
		float m_y;
		float m_w;
		float m_h;

		public Rect(float left, float top, float width, float height)
		{
			m_x = left;
			m_y = top;
			m_w = width;
			m_h = height;
		}

		public float x { get { return m_x; } set { m_x = value; } }
		public float y { get { return m_y; } set { m_y = value; } }
		public float width { get { return m_w; } set { m_w = value; } }
		public float height { get { return m_h; } set { m_h = value; } }
		public float xMin { get { return m_x; } set { m_w += m_x - value; m_x = value; } }
		public float yMin { get { return m_y; } set { m_h += m_y - value; m_y = value; } }
		public float xMax { get { return m_x + m_w; } set { m_w = value - m_x; } }
		public float yMax { get { return m_y + m_h; } set { m_h = value - m_y; } }
		public Vector2 position { get { return new Vector2(m_x, m_y); } set { m_x = value.x; m_y = value.y; } }
		public Vector2 size { get { return new Vector2(m_w, m_h); } set { m_w = value.x; m_h = value.y; } }
		/// <summary>
		/// Unlike Unity's Rect, whose center setter moves the rectangle and keeps its size, this
		/// stub gives center only a getter.
		/// </summary>
		public Vector2 center { get { return new Vector2(m_x + m_w / 2f, m_y + m_h / 2f); } }

		public bool Contains(Vector2 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		public bool Contains(Vector3 point) { return Contains((Vector2)point); }

		public static bool operator ==(Rect a, Rect b) { return a.m_x == b.m_x && a.m_y == b.m_y && a.m_w == b.m_w && a.m_h == b.m_h; }
		public static bool operator !=(Rect a, Rect b) { return !(a == b); }

		public bool Equals(Rect other) { return this == other; }
		public override bool Equals(object other) { return other is Rect r && this == r; }
		public override int GetHashCode() { return HashCode.Combine(m_x, m_y, m_w, m_h); }
		public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_x, m_y, m_w, m_h); }
	}
}
