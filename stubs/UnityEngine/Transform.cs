// Stand-in for Unity's Transform and RectTransform: the hierarchy, local and world placement, and a
// RectTransform's rect from its parent's rect, its anchors, offsets and pivot. Plain own code.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition;
		Quaternion m_localRotation = Quaternion.identity;
		Vector3 m_localScale = Vector3.one;

		public virtual Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
		public Vector3 localEulerAngles { get { return m_localRotation.eulerAngles; } set { m_localRotation = Quaternion.Euler(value); } }

		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
		public int childCount { get { return m_children.Count; } }
		public Transform GetChild(int index) { return m_children[index]; }
		public IEnumerator GetEnumerator() { return new List<Transform>(m_children).GetEnumerator(); }
		/// <summary>
		/// This stub searches only direct children by exact name, whereas Unity also accepts a path
		/// with slashes, such as "a/b", and walks down the hierarchy along it.
		/// </summary>
		public Transform Find(string n) { return m_children.Find(c => c.name == n); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_parent) return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (m_parent != null) m_parent.m_children.Remove(this);
			m_parent = p;
			if (p != null) p.m_children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Host.RefreshActivation(gameObject);
		}
		static float Div(float a, float b) { return b != 0 ? a / b : 0; }

		public Vector3 position
		{
			get { return m_parent != null ? m_parent.TransformPoint(localPosition) : localPosition; }
			set { localPosition = m_parent != null ? m_parent.InverseTransformPoint(value) : value; }
		}
		public Quaternion rotation
		{
			get { return m_parent != null ? m_parent.rotation * m_localRotation : m_localRotation; }
			set { m_localRotation = m_parent != null ? Quaternion.Inverse(m_parent.rotation) * value : value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return m_parent != null ? Vector3.Scale(m_parent.lossyScale, m_localScale) : m_localScale; } }

		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(localPosition, m_localRotation, m_localScale);
				return m_parent != null ? m_parent.localToWorldMatrix * local : local;
			}
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = m_localRotation * Vector3.Scale(p, m_localScale) + localPosition;
			return m_parent != null ? m_parent.TransformPoint(v) : v;
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = m_parent != null ? m_parent.InverseTransformPoint(p) : p;
			v = Quaternion.Inverse(m_localRotation) * (v - localPosition);
			return new Vector3(Div(v.x, m_localScale.x), Div(v.y, m_localScale.y), Div(v.z, m_localScale.z));
		}

		internal virtual void CopyFrom(Transform other)
		{
			m_localPosition = other.m_localPosition;
			m_localRotation = other.m_localRotation;
			m_localScale = other.m_localScale;
		}
	}

	public sealed class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }

		Vector2 m_anchorMin = new Vector2(0.5f, 0.5f), m_anchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_anchoredPosition, m_sizeDelta = new Vector2(100, 100), m_pivot = new Vector2(0.5f, 0.5f);
		float m_z;

		public Vector2 anchorMin { get { return m_anchorMin; } set { m_anchorMin = value; } }
		public Vector2 anchorMax { get { return m_anchorMax; } set { m_anchorMax = value; } }
		public Vector2 anchoredPosition { get { return m_anchoredPosition; } set { m_anchoredPosition = value; } }
		public Vector2 sizeDelta { get { return m_sizeDelta; } set { m_sizeDelta = value; } }
		public Vector2 pivot { get { return m_pivot; } set { m_pivot = value; } }

		public Vector2 offsetMin
		{
			get { return m_anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot); }
			set
			{
				Vector2 d = value - offsetMin;
				m_sizeDelta -= d;
				m_anchoredPosition += Vector2.Scale(d, Vector2.one - m_pivot);
			}
		}
		public Vector2 offsetMax
		{
			get { return m_anchoredPosition + Vector2.Scale(m_sizeDelta, Vector2.one - m_pivot); }
			set
			{
				Vector2 d = value - offsetMax;
				m_sizeDelta += d;
				m_anchoredPosition += Vector2.Scale(d, m_pivot);
			}
		}

		RectTransform ParentRect { get { return m_parent as RectTransform; } }

		/// <summary>In local space, around the pivot.</summary>
		public Rect rect
		{
			get
			{
				Vector2 size = m_sizeDelta;
				RectTransform p = ParentRect;
				if (p != null) size += Vector2.Scale(m_anchorMax - m_anchorMin, p.rect.size);
				return new Rect(-m_pivot.x * size.x, -m_pivot.y * size.y, size.x, size.y);
			}
		}

		Vector2 AnchorReference
		{
			get
			{
				RectTransform p = ParentRect;
				if (p == null) return Vector2.zero;
				Rect pr = p.rect;
				Vector2 anchor = new Vector2(Mathf.Lerp(m_anchorMin.x, m_anchorMax.x, m_pivot.x), Mathf.Lerp(m_anchorMin.y, m_anchorMax.y, m_pivot.y));
				return pr.position + Vector2.Scale(anchor, pr.size);
			}
		}

		public override Vector3 localPosition
		{
			get { Vector2 p = AnchorReference + m_anchoredPosition; return new Vector3(p.x, p.y, m_z); }
			set { m_anchoredPosition = (Vector2)value - AnchorReference; m_z = value.z; }
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			RectTransform p = ParentRect;
			int i = (int)axis;
			float parentSize = p != null ? p.rect.size[i] : 0;
			Vector2 sd = m_sizeDelta;
			sd[i] = size - parentSize * (m_anchorMax[i] - m_anchorMin[i]);
			m_sizeDelta = sd;
		}

		/// <summary>Bottom left, top left, top right, bottom right, in world space.</summary>
		public void GetWorldCorners(Vector3[] corners)
		{
			Rect r = rect;
			corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
			corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
			corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
			corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
		}

		internal override void CopyFrom(Transform other)
		{
			base.CopyFrom(other);
			var o = other as RectTransform;
			if (o == null) return;
			m_anchorMin = o.m_anchorMin; m_anchorMax = o.m_anchorMax; m_anchoredPosition = o.m_anchoredPosition;
			m_sizeDelta = o.m_sizeDelta; m_pivot = o.m_pivot; m_z = o.m_z;
		}
	}
}
