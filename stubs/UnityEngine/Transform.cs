// Stand-in for UnityEngine.Transform (Unity engine): position, rotation, scale and the parent/children hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Local position/rotation/scale relative to the parent; world values are derived from the parent chain.
	/// Enumerating a Transform gives its children.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal List<Transform> m_Children = new List<Transform>();
		Vector3 m_LocalPosition = Vector3.zero;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 position
		{
			get { return (object)m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return (object)m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		internal Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

		internal Vector3 InverseTransformPoint(Vector3 p) { return DivideScale(Quaternion.Inverse(rotation) * (p - position), lossyScale); }

		static Vector3 DivideScale(Vector3 v, Vector3 s)
		{
			return new Vector3(s.x != 0f ? v.x / s.x : 0f, s.y != 0f ? v.y / s.y : 0f, s.z != 0f ? v.z / s.z : 0f);
		}

		/// <summary>Setting the parent keeps the world position, rotation and scale (as Unity's parent property does).</summary>
		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value); }
		}

		void SetParent(Transform newParent)
		{
			if ((object)newParent == (object)m_Parent)
			{
				return;
			}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool before = m_GameObject.activeInHierarchy;
			if ((object)m_Parent != null)
			{
				m_Parent.m_Children.Remove(this);
			}
			m_Parent = newParent;
			if ((object)newParent != null)
			{
				newParent.m_Children.Add(this);
			}
			position = pos;
			rotation = rot;
			m_LocalScale = (object)m_Parent == null ? scale : DivideScale(scale, m_Parent.lossyScale);
			bool after = m_GameObject.activeInHierarchy;
			if (before != after)
			{
				EngineHost.HierarchyActivationChanged(m_GameObject, after);
			}
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while ((object)t.m_Parent != null)
				{
					t = t.m_Parent;
				}
				return t;
			}
		}

		public int childCount { get { return m_Children.Count; } }

		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException here, while Unity
		/// throws its own out-of-bounds exception.
		/// </summary>
		public Transform GetChild(int index) { return m_Children[index]; }

		/// <summary>Child by name or "a/b/c" path below this transform, inactive ones included.</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				Transform next = null;
				foreach (Transform child in t.m_Children)
				{
					if (child.m_GameObject.m_Name == part)
					{
						next = child;
						break;
					}
				}
				if ((object)next == null)
				{
					return null;
				}
				t = next;
			}
			return t;
		}

		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }
	}
}
