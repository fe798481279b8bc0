// Stand-in for UnityEngine (engine core): Transform, position/rotation/scale in the hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		/// <summary>
		/// All root transforms share this one global list in this stub, which also sets their
		/// sibling order; Unity keeps root objects per loaded scene.
		/// </summary>
		internal static readonly List<Transform> s_Roots = new List<Transform>();
		internal Transform m_Parent;
		internal List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;

		protected internal Transform() { }

		// Takes the place of another transform (AddComponent<RectTransform> on a plain object).
		internal virtual void TakeOver(Transform old)
		{
			m_Parent = old.m_Parent; m_Children = old.m_Children;
			m_LocalPosition = old.m_LocalPosition; m_LocalRotation = old.m_LocalRotation; m_LocalScale = old.m_LocalScale;
			foreach (var c in m_Children) c.m_Parent = this;
			var list = m_Parent != null ? m_Parent.m_Children : s_Roots;
			int i = list.IndexOf(old);
			if (i >= 0) list[i] = this;
			old.m_Destroyed = true;
		}

		public bool hasChanged { get; set; } = true;

		public virtual Vector3 localPosition { get => m_LocalPosition; set { m_LocalPosition = value; hasChanged = true; } }
		public Quaternion localRotation { get => m_LocalRotation; set { m_LocalRotation = value.normalized; hasChanged = true; } }
		public Vector3 localScale { get => m_LocalScale; set { m_LocalScale = value; hasChanged = true; } }
		public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

		public Vector3 position
		{
			get => m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition);
			set => localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
			set => localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }


		public Matrix4x4 localToWorldMatrix => m_Parent == null ? Matrix4x4.TRS(localPosition, m_LocalRotation, m_LocalScale) : m_Parent.localToWorldMatrix * Matrix4x4.TRS(localPosition, m_LocalRotation, m_LocalScale);
		public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

		public Vector3 TransformPoint(Vector3 p)
		{
			var r = localPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
			return m_Parent == null ? r : m_Parent.TransformPoint(r);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (m_Parent != null) p = m_Parent.InverseTransformPoint(p);
			var v = Quaternion.Inverse(m_LocalRotation) * (p - localPosition);
			return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
		}
		static float Div(float a, float b) => b == 0f ? 0f : a / b;
		public Vector3 TransformVector(Vector3 v)
		{
			var r = m_LocalRotation * Vector3.Scale(m_LocalScale, v);
			return m_Parent == null ? r : m_Parent.TransformVector(r);
		}

		public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			var q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = m_LocalRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);
		public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self) localRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			var q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			var d = worldPosition - position;
			if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, worldUp);
		}

		// Hierarchy
		public Transform parent { get => m_Parent; set => SetParent(value, true); }
		public Transform root { get { var t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
		public int childCount => m_Children.Count;
		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
			return m_Children[index];
		}
		public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays) => SetParentInternal(p, worldPositionStays, true);
		internal void SetParentInternal(Transform p, bool worldPositionStays, bool notify)
		{
			if (p == m_Parent) return;
			for (var t = p; t != null; t = t.m_Parent) if (t == this) { Debug.LogError("Can't make a transform its own descendant."); return; }
			Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
			var before = notify ? m_GameObject.ActiveStates() : null;
			DetachFromParent();
			s_Roots.Remove(this);
			m_Parent = p;
			if (p != null) p.m_Children.Add(this); else s_Roots.Add(this);
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				var ps = p != null ? p.lossyScale : Vector3.one;
				m_LocalScale = new Vector3(ps.x != 0 ? ws.x / ps.x : ws.x, ps.y != 0 ? ws.y / ps.y : ws.y, ps.z != 0 ? ws.z / ps.z : ws.z);
			}
			hasChanged = true;
			if (notify) m_GameObject.ApplyActiveChanges(before);
		}
		internal void DetachFromParent()
		{
			if (m_Parent != null) { m_Parent.m_Children.Remove(this); m_Parent = null; s_Roots.Add(this); }
		}
		public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.m_Parent) if (t == p) return true; return false; }
		public Transform Find(string n)
		{
			if (n == null) return null;
			var t = this;
			foreach (var part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform found = null;
				foreach (var c in t.m_Children) if (c.m_GameObject.m_Name == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}
		List<Transform> Siblings => m_Parent != null ? m_Parent.m_Children : s_Roots;
		public void SetSiblingIndex(int index)
		{
			var s = Siblings;
			s.Remove(this);
			s.Insert(Mathf.Clamp(index, 0, s.Count), this);
		}
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}
}
