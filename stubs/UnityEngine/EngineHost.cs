// Stand-in for the Unity engine's player loop (Unity engine): the scene, the frame loop, coroutines, Instantiate/Destroy and level loads, driven by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// What the host (the start, tests) drives: scene building, frames, input, quitting, reset.
	/// </summary>
	public static class EngineHost
	{
		/// <summary>Builds the objects of a level; called by Application.LoadLevel/LoadLevelAsync with the level name.</summary>
		public static Action<string> SceneBuilder;

		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested;

		/// <summary>Texts drawn by GUI/GUILayout calls in the last frame.</summary>
		public static List<string> GUITexts = new List<string>();

		static string s_DataDir;
		static string s_ResourcesDir;

		/// <summary>Folder for Application's data paths and PlayerPrefs (env GAME_DATA_DIR, default ./userdata).</summary>
		public static string DataDir
		{
			get
			{
				if (s_DataDir == null)
				{
					string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
					s_DataDir = Path.GetFullPath(string.IsNullOrEmpty(dir) ? "userdata" : dir);
				}
				return s_DataDir;
			}
			set { s_DataDir = value; }
		}

		/// <summary>Folder of Resources.Load (env GAME_RESOURCES_DIR, default AppContext.BaseDirectory/Resources).</summary>
		public static string ResourcesDir
		{
			get
			{
				if (s_ResourcesDir == null)
				{
					string dir = Environment.GetEnvironmentVariable("GAME_RESOURCES_DIR");
					s_ResourcesDir = Path.GetFullPath(string.IsNullOrEmpty(dir) ? Path.Combine(AppContext.BaseDirectory, "Resources") : dir);
				}
				return s_ResourcesDir;
			}
			set { s_ResourcesDir = value; }
		}

		internal static List<GameObject> s_Objects = new List<GameObject>();
		internal static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static bool s_BuildingAsset;
		internal static int s_Frame;
		internal static double s_Time;
		static double s_FixedTime;
		internal static string s_LoadedLevelName = "";

		static List<Coroutine> s_Coroutines = new List<Coroutine>();
		static List<Object> s_PendingDestroys = new List<Object>();
		static Dictionary<string, int> s_LevelIndices = new Dictionary<string, int>();
		static bool s_InFrame;
		static bool s_QuitCalled;
		static string s_PendingLevel;
		static AsyncOperation s_PendingLevelOperation;
		static List<Behaviour> s_DeferredAwakes;
		static Dictionary<KeyValuePair<Type, string>, MethodInfo[]> s_MethodCache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();

		/// <summary>
		/// One frame: pending Start, FixedUpdate (per fixed step due), Update, coroutines, LateUpdate, OnRenderObject,
		/// OnGUI; then a requested quit (OnApplicationQuit) and a requested level load.
		/// </summary>
		public static void RunFrame()
		{
			s_InFrame = true;
			try
			{
				s_Frame++;
				if (s_Frame > 1)
				{
					s_Time += Time.deltaTime;
				}
				Input.BeginFrame();
				RunStarts();
				while (s_FixedTime <= s_Time + 0.0001)
				{
					CallAll("FixedUpdate");
					s_FixedTime += Math.Max(Time.fixedDeltaTime, 0.001f);
				}
				CallAll("Update");
				FlushDestroys();
				RunCoroutines();
				FlushDestroys();
				Animation.Tick();
				// Unity calls OnAnimatorIK only for layers that have IK Pass set in a controller.
				// Here it is called with layer 0 whenever the object has an enabled Animator, with
				// or without a controller.
				CallAnimatorIK();
				CallAll("LateUpdate");
				FlushDestroys();
				CallAll("OnRenderObject");
				GUITexts.Clear();
				// OnGUI runs once per frame here; Unity calls it at least twice a frame, for the
				// layout and repaint events, and again for each input event.
				CallAll("OnGUI");
				FlushDestroys();
				if (QuitRequested && !s_QuitCalled)
				{
					s_QuitCalled = true;
					CallAll("OnApplicationQuit");
				}
			}
			finally
			{
				s_InFrame = false;
			}
			if (s_PendingLevel != null)
			{
				string level = s_PendingLevel;
				AsyncOperation op = s_PendingLevelOperation;
				s_PendingLevel = null;
				s_PendingLevelOperation = null;
				DoLoadLevel(level, op);
			}
		}

		/// <summary>Drops every object, coroutine and engine static (for tests).</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_Objects)
			{
				go.m_Destroyed = true;
				foreach (Component c in go.m_Components)
				{
					c.m_Destroyed = true;
				}
			}
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			s_PendingDestroys.Clear();
			s_LevelIndices.Clear();
			s_BuildingAsset = false;
			s_Frame = 0;
			s_Time = 0;
			s_LoadedLevelName = "";
			s_InFrame = false;
			s_QuitCalled = false;
			s_PendingLevel = null;
			s_PendingLevelOperation = null;
			s_DeferredAwakes = null;
			s_DataDir = null;
			s_ResourcesDir = null;
			SceneBuilder = null;
			QuitRequested = false;
			GUITexts.Clear();
			Input.Reset();
			Time.fixedDeltaTime = Time.c_FrameTime;
			s_FixedTime = 0;
			Application.runInBackground = false;
			PlayerPrefs.Reset();
			Resources.Reset();
			Random.Reset();
			GUI.Reset();
			QualitySettings.Reset();
		}

		/// <summary>The key goes down in the next frame and up in the frame after.</summary>
		public static void PressKey(KeyCode key) { Input.PressKey(key); }

		// ---- reflection calls -------------------------------------------------------------------

		static MethodInfo[] FindMethods(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo[] found;
			if (s_MethodCache.TryGetValue(key, out found))
			{
				return found;
			}
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
					{
						list.Add(m);
					}
				}
			}
			found = list.ToArray();
			s_MethodCache[key] = found;
			return found;
		}

		static MethodInfo PickMethod(MethodInfo[] methods, object value)
		{
			MethodInfo noArgMethod = null;
			MethodInfo oneArgMethod = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0)
				{
					if (noArgMethod == null)
					{
						noArgMethod = m;
					}
				}
				else if (oneArgMethod == null && (value == null ? !ps[0].ParameterType.IsValueType || ps[0].IsOptional : ps[0].ParameterType.IsInstanceOfType(value)))
				{
					oneArgMethod = m;
				}
			}
			if (value != null)
			{
				return oneArgMethod ?? noArgMethod;
			}
			return noArgMethod ?? oneArgMethod;
		}

		internal static bool HasMethod(MonoBehaviour mb, string name) { return FindMethods(mb.GetType(), name).Length > 0; }

		/// <summary>Calls the method of that name with value (if it takes one); logs what it throws, as the engine does.</summary>
		internal static object Invoke(MonoBehaviour mb, string name, object value)
		{
			MethodInfo m = PickMethod(FindMethods(mb.GetType(), name), value);
			if (m == null)
			{
				return null;
			}
			object[] args;
			if (m.GetParameters().Length == 0)
			{
				args = new object[0];
			}
			else
			{
				ParameterInfo p = m.GetParameters()[0];
				args = new object[] { value ?? (p.IsOptional ? p.DefaultValue : null) };
			}
			try
			{
				return m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		internal static object Call(MonoBehaviour mb, string name) { return Invoke(mb, name, null); }

		internal static bool SendMessageTo(GameObject go, string name, object value)
		{
			if (go.m_Destroyed || !go.activeInHierarchy)
			{
				return false;
			}
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.m_Destroyed)
				{
					continue;
				}
				if (PickMethod(FindMethods(mb.GetType(), name), value) != null)
				{
					received = true;
					Invoke(mb, name, value);
				}
			}
			return received;
		}

		/// <summary>Calls the message on every started, active and enabled scene behaviour.</summary>
		static void CallAll(string name)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.m_Destroyed && mb.m_Started && mb.isActiveAndEnabled && FindMethods(mb.GetType(), name).Length > 0)
				{
					Call(mb, name);
				}
			}
		}

		/// <summary>OnAnimatorIK(0) on behaviours sharing an object with an enabled Animator.</summary>
		static void CallAnimatorIK()
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.m_Destroyed && mb.m_Started && mb.isActiveAndEnabled && HasMethod(mb, "OnAnimatorIK"))
				{
					Animator animator = mb.m_GameObject.GetComponent<Animator>();
					if (animator != null && animator.enabled)
					{
						Invoke(mb, "OnAnimatorIK", 0);
					}
				}
			}
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.m_Destroyed && !mb.m_Started && mb.m_Awoken && mb.isActiveAndEnabled)
				{
					mb.m_Started = true;
					IEnumerator routine = Call(mb, "Start") as IEnumerator;
					if (routine != null)
					{
						StartCoroutine(mb, routine);
					}
				}
			}
		}

		// ---- components and activation ------------------------------------------------------------

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == typeof(Transform))
			{
				return go.m_Transform;
			}
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent: " + type + " is not a component type");
				return null;
			}
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if ((object)go.GetComponent(req.m_Type) == null)
				{
					AddComponent(go, req.m_Type);
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null && !go.m_IsAsset)
			{
				s_Behaviours.Add(mb);
			}
			Behaviour b = c as Behaviour;
			if ((object)b != null && !go.m_IsAsset && go.activeInHierarchy)
			{
				Awaken(b);
			}
			return c;
		}

		/// <summary>Awake (once) then OnEnable when enabled; deferred while a level's scene is being built.</summary>
		static void Awaken(Behaviour b)
		{
			if (s_DeferredAwakes != null)
			{
				s_DeferredAwakes.Add(b);
				return;
			}
			MonoBehaviour mb = b as MonoBehaviour;
			if (!b.m_Awoken)
			{
				b.m_Awoken = true;
				if ((object)mb != null)
				{
					Call(mb, "Awake");
				}
			}
			if ((object)mb != null && b.m_Enabled && !b.m_Destroyed && mb.m_GameObject.activeInHierarchy)
			{
				Call(mb, "OnEnable");
			}
		}

		static void CollectSubtree(GameObject go, List<GameObject> list, bool activeSelfOnly)
		{
			list.Add(go);
			foreach (Transform child in go.m_Transform.m_Children)
			{
				if (!activeSelfOnly || child.m_GameObject.m_ActiveSelf)
				{
					CollectSubtree(child.m_GameObject, list, activeSelfOnly);
				}
			}
		}

		/// <summary>Called when root's activeInHierarchy flipped: OnEnable/Awake or OnDisable down its active subtree.</summary>
		internal static void HierarchyActivationChanged(GameObject root, bool nowActive)
		{
			if (root.m_IsAsset || root.m_Destroyed)
			{
				return;
			}
			List<GameObject> list = new List<GameObject>();
			CollectSubtree(root, list, true);
			foreach (GameObject go in list)
			{
				if (go.m_Destroyed || go.activeInHierarchy != nowActive)
				{
					continue;
				}
				foreach (Component c in go.m_Components.ToArray())
				{
					Behaviour b = c as Behaviour;
					if ((object)b == null || b.m_Destroyed)
					{
						continue;
					}
					if (nowActive)
					{
						Awaken(b);
					}
					else
					{
						MonoBehaviour mb = b as MonoBehaviour;
						if ((object)mb != null)
						{
							KillCoroutines(mb);
							if (b.m_Awoken && b.m_Enabled)
							{
								Call(mb, "OnDisable");
							}
						}
					}
				}
			}
		}

		// ---- Find -----------------------------------------------------------------------------------

		/// <summary>An active scene object by name, or by "a/b/c" path ("/a/..." starts at a root).</summary>
		internal static GameObject FindGameObject(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject go in s_Objects)
				{
					if (!go.m_Destroyed && go.m_Name == name && go.activeInHierarchy)
					{
						return go;
					}
				}
				return null;
			}
			bool fromRoot = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in s_Objects)
			{
				if (go.m_Destroyed || go.m_Name != parts[0] || (fromRoot && (object)go.m_Transform.m_Parent != null))
				{
					continue;
				}
				Transform t = go.m_Transform;
				for (int i = 1; i < parts.Length && (object)t != null; i++)
				{
					t = t.Find(parts[i]);
				}
				if ((object)t != null && t.m_GameObject.activeInHierarchy)
				{
					return t.m_GameObject;
				}
			}
			return null;
		}

		// ---- coroutines -------------------------------------------------------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				return null;
			}
			if (owner.m_Destroyed || (object)owner.m_GameObject == null || (!owner.m_GameObject.m_IsAsset && !owner.m_GameObject.activeInHierarchy))
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			return Begin(owner, routine);
		}

		static Coroutine Begin(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine();
			co.m_Owner = owner;
			co.m_Routine = routine;
			s_Coroutines.Add(co);
			Step(co);
			return co;
		}

		/// <summary>Runs the coroutine to its next yield and records what it waits for.</summary>
		static void Step(Coroutine co)
		{
			bool more;
			try
			{
				more = co.m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (co.m_Done)
			{
				return;
			}
			if (!more)
			{
				Finish(co);
				return;
			}
			object yielded = co.m_Routine.Current;
			co.m_Wait = yielded;
			co.m_ResumeFrame = s_Frame + 1;
			if (yielded is Coroutine)
			{
				Coroutine child = (Coroutine)yielded;
				if (child.m_Done)
				{
					co.m_Wait = null;
				}
				else
				{
					child.m_Waiter = co;
				}
			}
			else if (yielded is IEnumerator)
			{
				Coroutine child = Begin(co.m_Owner, (IEnumerator)yielded);
				if (child.m_Done)
				{
					co.m_Wait = null;
				}
				else
				{
					co.m_Wait = child;
					child.m_Waiter = co;
				}
			}
		}

		static void Finish(Coroutine co)
		{
			co.m_Done = true;
			s_Coroutines.Remove(co);
			Coroutine waiter = co.m_Waiter;
			if (waiter != null && !waiter.m_Done && waiter.m_Wait == co && !waiter.m_Owner.m_Destroyed)
			{
				Step(waiter);
			}
		}

		static void Kill(Coroutine co)
		{
			co.m_Done = true;
			s_Coroutines.Remove(co);
		}

		static void KillCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Owner == (object)owner)
				{
					Kill(co);
				}
			}
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Done)
				{
					continue;
				}
				if (co.m_Owner.m_Destroyed)
				{
					Kill(co);
					continue;
				}
				object wait = co.m_Wait;
				if (co.m_ResumeFrame > s_Frame)
				{
					continue;
				}
				if (wait is Coroutine && !((Coroutine)wait).m_Done)
				{
					continue;
				}
				if (wait is WWW && !((WWW)wait).isDone)
				{
					continue;
				}
				if (wait is AsyncOperation && !((AsyncOperation)wait).isDone)
				{
					continue;
				}
				// Only an unfinished Coroutine, WWW or AsyncOperation holds a coroutine past the
				// frame after its yield. Any other yielded value resumes it one frame later,
				// whereas Unity waits out timed instructions such as WaitForSeconds.
				Step(co);
			}
		}

		// ---- destroy ------------------------------------------------------------------------------

		internal static void ScheduleDestroy(Object obj)
		{
			if (obj != null)
			{
				s_PendingDestroys.Add(obj);
			}
		}

		static void FlushDestroys()
		{
			Object[] pending = s_PendingDestroys.ToArray();
			s_PendingDestroys.Clear();
			foreach (Object obj in pending)
			{
				DestroyNow(obj);
			}
			s_Objects.RemoveAll(go => go.m_Destroyed);
			s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
		}

		/// <summary>Destroys at once: OnDisable and OnDestroy on awoken behaviours, then the object reads as null.</summary>
		internal static void DestroyNow(Object obj)
		{
			if (obj == null)
			{
				return;
			}
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if ((object)go != null)
			{
				DestroyGameObject(go);
			}
			else if ((object)comp != null)
			{
				if (comp is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + comp.name + "'.");
					return;
				}
				DestroyComponent(comp, true);
			}
			else
			{
				obj.m_Destroyed = true;
			}
		}

		static void DestroyComponent(Component c, bool detach)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null)
			{
				if (mb.m_Awoken && mb.m_Enabled && mb.m_GameObject.activeInHierarchy)
				{
					Call(mb, "OnDisable");
				}
				if (mb.m_Awoken)
				{
					Call(mb, "OnDestroy");
				}
				KillCoroutines(mb);
			}
			c.m_Destroyed = true;
			if (detach)
			{
				c.m_GameObject.m_Components.Remove(c);
			}
		}

		static void DestroyGameObject(GameObject root)
		{
			List<GameObject> list = new List<GameObject>();
			CollectSubtree(root, list, false);
			foreach (GameObject go in list)
			{
				if (go.m_Destroyed || !go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null && !mb.m_Destroyed && mb.m_Awoken && mb.m_Enabled)
					{
						Call(mb, "OnDisable");
					}
				}
			}
			foreach (GameObject go in list)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null && !mb.m_Destroyed && mb.m_Awoken)
					{
						Call(mb, "OnDestroy");
					}
				}
			}
			Transform parent = root.m_Transform.m_Parent;
			if ((object)parent != null)
			{
				parent.m_Children.Remove(root.m_Transform);
			}
			foreach (GameObject go in list)
			{
				foreach (Component c in go.m_Components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null)
					{
						KillCoroutines(mb);
					}
					c.m_Destroyed = true;
				}
				go.m_Destroyed = true;
			}
		}

		// ---- Instantiate --------------------------------------------------------------------------

		/// <summary>
		/// Instantiate: a GameObject (or a component's GameObject) is copied with its whole hierarchy and
		/// components; component fields are copied by reflection, references into the copied hierarchy
		/// pointing to their copies. The copy gets Awake/OnEnable when active in the scene.
		/// </summary>
		internal static Object Clone(Object original)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject srcRoot = original as GameObject;
			if ((object)srcRoot == null && original is Component)
			{
				srcRoot = ((Component)original).m_GameObject;
			}
			if ((object)srcRoot == null)
			{
				Object copy = original is Material ? new Material((Material)original) : (Object)CloneMemberwise(original);
				copy.m_Name = original.m_Name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.s_Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneTree(srcRoot, map, pairs);
			root.m_Name = srcRoot.m_Name + "(Clone)";
			root.m_Transform.localPosition = srcRoot.m_Transform.position;
			root.m_Transform.localRotation = srcRoot.m_Transform.rotation;
			root.m_Transform.localScale = srcRoot.m_Transform.localScale;
			foreach (KeyValuePair<Component, Component> p in pairs)
			{
				CopyFields(p.Key, p.Value, map);
			}
			if (!root.m_IsAsset && root.activeInHierarchy)
			{
				HierarchyActivationChanged(root, true);
			}
			Object result;
			map.TryGetValue(original, out result);
			return result;
		}

		static object CloneMemberwise(object o)
		{
			MethodInfo m = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
			Object copy = (Object)m.Invoke(o, null);
			copy.m_InstanceID = Object.NextInstanceID();
			copy.m_Destroyed = false;
			return copy;
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject dst = new GameObject(src.m_Name);
			dst.m_ActiveSelf = src.m_ActiveSelf;
			dst.tag = src.tag;
			map[src] = dst;
			map[src.m_Transform] = dst.m_Transform;
			dst.m_Transform.localPosition = src.m_Transform.localPosition;
			dst.m_Transform.localRotation = src.m_Transform.localRotation;
			dst.m_Transform.localScale = src.m_Transform.localScale;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed)
				{
					continue;
				}
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_GameObject = dst;
				dst.m_Components.Add(copy);
				if (copy is MonoBehaviour && !dst.m_IsAsset)
				{
					s_Behaviours.Add((MonoBehaviour)copy);
				}
				if (c is Behaviour)
				{
					((Behaviour)copy).m_Enabled = ((Behaviour)c).m_Enabled;
				}
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in src.m_Transform.m_Children)
			{
				if (child.m_GameObject.m_Destroyed)
				{
					continue;
				}
				GameObject childCopy = CloneTree(child.m_GameObject, map, pairs);
				childCopy.m_Transform.m_Parent = dst.m_Transform;
				dst.m_Transform.m_Children.Add(childCopy.m_Transform);
			}
			return dst;
		}

		static bool IsEngineBase(Type t)
		{
			return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object);
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
			{
				// Private fields are copied too unless marked [NonSerialized]. Unity's Instantiate
				// copies only serialized fields, that is public ones and those marked
				// [SerializeField], and leaves other private fields at their constructor values.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false))
					{
						continue;
					}
					bool ok;
					object v = CopyValue(f.GetValue(src), f.FieldType, map, 0, out ok);
					if (ok)
					{
						f.SetValue(dst, v);
					}
				}
			}
		}

		/// <summary>
		/// The copy of one field value: engine objects remapped, values as they are, arrays/lists and
		/// [Serializable] classes copied deeply; anything else (delegates, dictionaries...) not copied.
		/// </summary>
		static object CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth, out bool ok)
		{
			ok = true;
			// A null array, list, string or [Serializable] class field stays null in the copy.
			// Unity's serializer would instead give the copy an empty array, list or string, or a
			// new instance of the class.
			if (v == null)
			{
				ok = type.IsArray || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || IsList(type) || IsSerializableClass(type);
				return null;
			}
			Object o = v as Object;
			if ((object)o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type vt = v.GetType();
			if (vt.IsValueType || v is string)
			{
				return v;
			}
			if (depth > 8)
			{
				ok = false;
				return null;
			}
			if (vt.IsArray)
			{
				Array a = (Array)v;
				if (a.Rank != 1)
				{
					return a.Clone();
				}
				Array copy = Array.CreateInstance(vt.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					bool eok;
					object e = CopyValue(a.GetValue(i), vt.GetElementType(), map, depth + 1, out eok);
					copy.SetValue(eok ? e : a.GetValue(i), i);
				}
				return copy;
			}
			if (IsList(vt))
			{
				IList list = (IList)v;
				IList copy = (IList)Activator.CreateInstance(vt);
				Type et = vt.GetGenericArguments()[0];
				foreach (object item in list)
				{
					bool eok;
					object e = CopyValue(item, et, map, depth + 1, out eok);
					copy.Add(eok ? e : item);
				}
				return copy;
			}
			if (IsSerializableClass(vt))
			{
				object copy;
				ConstructorInfo ctor = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				copy = ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(vt);
				for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsDefined(typeof(NonSerializedAttribute), false))
						{
							continue;
						}
						bool fok;
						object fv = CopyValue(f.GetValue(v), f.FieldType, map, depth + 1, out fok);
						if (fok)
						{
							f.SetValue(copy, fv);
						}
					}
				}
				return copy;
			}
			ok = false;
			return null;
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !t.IsArray && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		class ReferenceComparer : IEqualityComparer<Object>
		{
			public static readonly ReferenceComparer s_Instance = new ReferenceComparer();

			public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }

			public int GetHashCode(Object o) { return RuntimeHelpers.GetHashCode(o); }
		}

		// ---- levels -----------------------------------------------------------------------------

		/// <summary>Loads at the end of the current frame (at once outside a frame).</summary>
		internal static void RequestLevel(string name, AsyncOperation op)
		{
			if (s_InFrame)
			{
				s_PendingLevel = name;
				s_PendingLevelOperation = op;
			}
			else
			{
				DoLoadLevel(name, op);
			}
		}

		/// <summary>
		/// Drops the objects not kept by DontDestroyOnLoad, has SceneBuilder build the level (Awake of its
		/// objects after the whole scene is built), then sends OnLevelWasLoaded.
		/// </summary>
		static void DoLoadLevel(string name, AsyncOperation op)
		{
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null && !go.m_Kept)
				{
					DestroyGameObject(go);
				}
			}
			s_Objects.RemoveAll(go => go.m_Destroyed);
			s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
			// Indices count levels in the order they are first loaded here (the first 0, the next
			// 1), while Unity passes the level's build index to OnLevelWasLoaded.
			int level;
			if (!s_LevelIndices.TryGetValue(name, out level))
			{
				level = s_LevelIndices.Count;
				s_LevelIndices[name] = level;
			}
			s_LoadedLevelName = name;
			List<Behaviour> awakes = new List<Behaviour>();
			s_DeferredAwakes = awakes;
			try
			{
				if (SceneBuilder != null)
				{
					SceneBuilder(name);
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				s_DeferredAwakes = null;
			}
			HashSet<Behaviour> done = new HashSet<Behaviour>();
			foreach (Behaviour b in awakes)
			{
				if (done.Add(b) && !b.m_Destroyed && b.m_GameObject.activeInHierarchy)
				{
					Awaken(b);
				}
			}
			if (op != null)
			{
				// The load finishes within the frame that asked for it, so progress goes straight
				// from 0 to 1; Unity runs an asynchronous load in the background over later
				// frames.
				op.m_Done = true;
			}
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.m_Destroyed && mb.m_Awoken && mb.isActiveAndEnabled && HasMethod(mb, "OnLevelWasLoaded"))
				{
					Invoke(mb, "OnLevelWasLoaded", level);
				}
			}
		}

		internal static void RequestQuit()
		{
			QuitRequested = true;
			if (!s_InFrame && !s_QuitCalled)
			{
				s_QuitCalled = true;
				CallAll("OnApplicationQuit");
			}
		}
	}
}
