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

		internal int m_InstanceID = s_NextInstanceID++;
		internal string m_Name = "";
		internal bool m_Destroyed;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value; }

		static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }

		public static implicit operator bool(Object o) { return !IsNull(o); }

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

		public override string ToString() { return m_Destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

		/// <summary>Destroys the object at the end of the current frame phase.</summary>
		public static void Destroy(Object obj) { EngineHost.ScheduleDestroy(obj, 0f); }

		/// <summary>Destroys the object after t seconds.</summary>
		public static void Destroy(Object obj, float t) { EngineHost.ScheduleDestroy(obj, t); }

		public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { EngineHost.DestroyNow(obj); }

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

		public static Object Instantiate(Object original) { return EngineHost.Clone(original, false, Vector3.zero, Quaternion.identity); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return EngineHost.Clone(original, true, position, rotation); }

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

		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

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

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
			{
				AddComponent(t);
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

		public Component AddComponent(Type componentType) { return EngineHost.AddComponent(this, componentType, true); }

		/// <summary>Unity 4's AddComponent by class name.</summary>
		public Component AddComponent(string className)
		{
			Type t = EngineHost.FindType(className);
			return t != null ? AddComponent(t) : null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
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

		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
			{
				if (c.GetType().Name == type)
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

		public Component[] GetComponents(Type type)
		{
			List<Component> result = new List<Component>();
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c))
				{
					result.Add(c);
				}
			}
			return result.ToArray();
		}

		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }

		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

		/// <summary>First component of the type on this object or a descendant (depth first), active objects only unless asked.</summary>
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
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
				c = child.m_GameObject.GetComponentInChildren(type, includeInactive);
				if ((object)c != null)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			foreach (Component c in GetComponentsInChildren(typeof(T), includeInactive))
			{
				result.Add((T)(object)c);
			}
			return result.ToArray();
		}

		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> result = new List<Component>();
			CollectInChildren(type, includeInactive, result);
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

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy)
				{
					continue;
				}
				Component c = t.m_GameObject.GetComponent(type);
				if ((object)c != null)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
			{
				if (!includeInactive && !t.m_GameObject.activeInHierarchy)
				{
					continue;
				}
				result.AddRange(t.m_GameObject.GetComponents<T>());
			}
			return result.ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		/// <summary>Calls methodName on every MonoBehaviour of this (active) object.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!EngineHost.SendMessageTo(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }

		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }

		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		/// <summary>SendMessage to this object and all its descendants.</summary>
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = Broadcast(methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		bool Broadcast(string methodName, object parameter)
		{
			bool received = EngineHost.SendMessageTo(this, methodName, parameter);
			foreach (Transform child in m_Transform.m_Children.ToArray())
			{
				received |= child.m_GameObject.Broadcast(methodName, parameter);
			}
			return received;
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
		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type) { return m_GameObject.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type) { return m_GameObject.GetComponentsInChildren(type); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return m_GameObject.GetComponentsInChildren(type, includeInactive); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
		public Component GetComponentInParent(Type type) { return m_GameObject.GetComponentInParent(type); }
		public T[] GetComponentsInParent<T>() { return m_GameObject.GetComponentsInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return m_GameObject.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { m_GameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { m_GameObject.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, parameter, options); }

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

		public bool isActiveAndEnabled { get { return m_Enabled && (object)m_GameObject != null && m_GameObject.activeInHierarchy; } }
	}

	/// <summary>
	/// Base of the game's scripts. The engine calls Awake/OnEnable/Start/Update... by name (EngineHost).
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Started;

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		/// <summary>Starts the coroutine method of that name (with 0 or 1 argument); StopCoroutine(name) can stop it.</summary>
		public Coroutine StartCoroutine(string methodName, object value)
		{
			object result = EngineHost.Invoke(this, methodName, value, true);
			IEnumerator routine = result as IEnumerator;
			if (routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return EngineHost.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName) { EngineHost.StopCoroutines(this, methodName, null, null); }

		public void StopCoroutine(IEnumerator routine) { EngineHost.StopCoroutines(this, null, routine, null); }

		public void StopCoroutine(Coroutine routine) { EngineHost.StopCoroutines(this, null, null, routine); }

		public void StopAllCoroutines() { EngineHost.StopCoroutines(this, null, null, null); }
	}

	/// <summary>Handle of a running coroutine; yield it to wait for its end.</summary>
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal object m_Wait;
		internal int m_ResumeFrame;
		internal float m_ResumeTime;
		internal Coroutine m_Waiter;
		internal bool m_Done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public Type m_Type1;
		public Type m_Type2;

		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}
}
