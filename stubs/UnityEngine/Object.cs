// Stand-in for UnityEngine.Object, GameObject, Component, Behaviour and MonoBehaviour (Unity engine): scene objects, components, messages.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Base of every engine object. A destroyed object compares equal to null (Unity's "fake null").
	/// </summary>
	public class Object
	{
		static int s_NextInstanceID = 1;

		internal int m_InstanceID = NextInstanceID();
		internal string m_Name = "";
		internal bool m_Destroyed;

		internal static int NextInstanceID() { return s_NextInstanceID++; }

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value; }

		static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a);
			bool bn = IsNull(b);
			if (an || bn)
			{
				return an && bn;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other)
		{
			if (other == null)
			{
				return IsNull(this);
			}
			return other is Object && this == (Object)other;
		}

		public override int GetHashCode() { return m_InstanceID; }

		/// <summary>Destroys the object once the running phase of the frame (Update, coroutines, LateUpdate...) is over.</summary>
		public static void Destroy(Object obj) { EngineHost.ScheduleDestroy(obj); }

		/// <summary>Keeps the root of the object's hierarchy alive across level loads.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component)
			{
				go = ((Component)target).gameObject;
			}
			if ((object)go != null)
			{
				go.transform.root.gameObject.m_Kept = true;
			}
		}

		public static Object Instantiate(Object original) { return EngineHost.Clone(original); }

		/// <summary>Active scene objects (GameObjects or components) of the type.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> result = new List<Object>();
			foreach (GameObject go in EngineHost.s_Objects.ToArray())
			{
				if (go.m_Destroyed || !go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsAssignableFrom(typeof(GameObject)))
				{
					result.Add(go);
					continue;
				}
				foreach (Component c in go.m_Components)
				{
					if (type.IsInstanceOfType(c))
					{
						result.Add(c);
					}
				}
			}
			return result.ToArray();
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1,
	}

	/// <summary>
	/// A named node of the scene with its components. Always has a Transform.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_IsAsset;
		internal bool m_Kept;
		string m_Tag = "Untagged";

		public GameObject(string name)
		{
			m_Name = name;
			m_IsAsset = EngineHost.s_BuildingAsset;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (!m_IsAsset)
			{
				EngineHost.s_Objects.Add(this);
			}
		}

		public GameObject gameObject { get { return this; } }

		public Transform transform { get { return m_Transform; } }

		public string tag
		{
			get { return m_Tag; }
			set { m_Tag = value; }
		}

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (!m_ActiveSelf)
				{
					return false;
				}
				Transform parent = m_Transform.m_Parent;
				return (object)parent == null || parent.m_GameObject.activeInHierarchy;
			}
		}

		/// <summary>
		/// Sets activeSelf; behaviours entering the active hierarchy get Awake (once) and OnEnable,
		/// those leaving it get OnDisable and lose their coroutines.
		/// </summary>
		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value)
			{
				return;
			}
			bool before = activeInHierarchy;
			m_ActiveSelf = value;
			bool after = activeInHierarchy;
			if (before != after)
			{
				EngineHost.HierarchyActivationChanged(this, after);
			}
		}

		public static GameObject Find(string name) { return EngineHost.FindGameObject(name); }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType) { return EngineHost.AddComponent(this, componentType); }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		internal Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			foreach (Component c in m_Components)
			{
				if (c is T)
				{
					result.Add((T)(object)c);
				}
			}
			return result.ToArray();
		}

		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }

		/// <summary>First component of the type on this object or an active descendant (depth first); null when inactive.</summary>
		Component GetComponentInChildren(Type type)
		{
			if (!activeInHierarchy)
			{
				return null;
			}
			Component c = GetComponent(type);
			if ((object)c != null)
			{
				return c;
			}
			foreach (Transform child in m_Transform.m_Children)
			{
				c = child.m_GameObject.GetComponentInChildren(type);
				if ((object)c != null)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, found);
			List<T> result = new List<T>();
			foreach (Component c in found)
			{
				result.Add((T)(object)c);
			}
			return result.ToArray();
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> result)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return;
			}
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c))
				{
					result.Add(c);
				}
			}
			foreach (Transform child in m_Transform.m_Children)
			{
				child.m_GameObject.CollectInChildren(type, includeInactive, result);
			}
		}

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		/// <summary>Calls methodName on every MonoBehaviour of this (active) object.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!EngineHost.SendMessageTo(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		// Unity 4 shortcuts to the first component of each kind.
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
	}

	/// <summary>Something attached to a GameObject.</summary>
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }

		public Transform transform { get { return (object)m_GameObject != null ? m_GameObject.m_Transform : null; } }

		internal override string GetName() { return (object)m_GameObject != null ? m_GameObject.m_Name : m_Name; }

		internal override void SetName(string value)
		{
			if ((object)m_GameObject != null)
			{
				m_GameObject.m_Name = value;
			}
			else
			{
				m_Name = value;
			}
		}

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

		// Unity 4 shortcuts to the first component of each kind on the same object.
		public Camera camera { get { return m_GameObject.camera; } }
		public Animation animation { get { return m_GameObject.animation; } }
	}

	/// <summary>A component that can be enabled and disabled.</summary>
	public class Behaviour : Component
	{
		internal bool m_Enabled = true;
		internal bool m_Awoken;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
				{
					return;
				}
				m_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if ((object)mb != null && m_Awoken && !m_Destroyed && (object)m_GameObject != null && m_GameObject.activeInHierarchy)
				{
					EngineHost.Call(mb, value ? "OnEnable" : "OnDisable");
				}
			}
		}

		internal bool isActiveAndEnabled { get { return m_Enabled && (object)m_GameObject != null && m_GameObject.activeInHierarchy; } }
	}

	/// <summary>
	/// Base of the game's scripts. The engine calls Awake/OnEnable/Start/Update... by name (EngineHost).
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Started;

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }
	}

	public class YieldInstruction
	{
	}

	/// <summary>Handle of a running coroutine; yield it to wait for its end.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal object m_Wait;
		internal int m_ResumeFrame;
		internal Coroutine m_Waiter;
		internal bool m_Done;
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type m_Type;

		public RequireComponent(Type requiredComponent) { m_Type = requiredComponent; }
	}
}
