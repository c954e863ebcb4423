// Stand-in for UnityEngine's Animation, AnimationState, AnimationClip and Animator (Unity engine): timing and parameters only, no posing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8,
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4,
	}

	/// <summary>A blank clip: one second long.</summary>
	public class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode;
	}

	[Serializable]
	public class AnimationState
	{
		[NonSerialized]
		internal bool m_Playing;

		public string name;
		public AnimationClip clip;
		public float time;
		public float speed = 1f;
		public WrapMode wrapMode;
		public int layer;

		public bool enabled
		{
			get { return m_Playing; }
			set { m_Playing = value; }
		}

		public float length { get { return clip != null ? clip.length : 0f; } }
	}

	/// <summary>
	/// Legacy animation player. Playing a clip it has not got adds a blank one-second clip of that name;
	/// a clip wrapping Once (or Default/Clamp) stops when its time passes its length.
	/// </summary>
	public class Animation : Behaviour, IEnumerable
	{
		static List<Animation> s_Playing = new List<Animation>();

		List<AnimationState> m_States = new List<AnimationState>();
		WrapMode m_WrapMode;

		public AnimationClip clip;

		public WrapMode wrapMode
		{
			get { return m_WrapMode; }
			set
			{
				m_WrapMode = value;
				foreach (AnimationState s in m_States)
				{
					s.wrapMode = value;
				}
			}
		}

		AnimationState GetOrAdd(string name)
		{
			foreach (AnimationState s in m_States)
			{
				if (s.name == name)
				{
					return s;
				}
			}
			AnimationClip c = clip != null && clip.name == name ? clip : new AnimationClip();
			c.name = name;
			AddClip(c, name);
			return m_States[m_States.Count - 1];
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState s = new AnimationState();
			s.name = newName;
			s.clip = clip;
			s.wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : m_WrapMode;
			m_States.Add(s);
		}

		public AnimationState this[string name] { get { return GetOrAdd(name); } }

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in m_States)
				{
					if (s.m_Playing)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>Plays the default clip; false when there is none.</summary>
		public bool Play()
		{
			if (clip == null)
			{
				return false;
			}
			return Play(clip.name);
		}

		public bool Play(PlayMode mode) { return Play(); }

		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

		public bool Play(string animation, PlayMode mode)
		{
			AnimationState target = GetOrAdd(animation);
			foreach (AnimationState s in m_States)
			{
				if (s != target && (mode == PlayMode.StopAll || s.layer == target.layer))
				{
					s.m_Playing = false;
					s.time = 0f;
				}
			}
			target.m_Playing = true;
			target.time = 0f;
			if (!s_Playing.Contains(this))
			{
				s_Playing.Add(this);
			}
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState s in m_States)
			{
				s.m_Playing = false;
				s.time = 0f;
			}
		}

		public void Stop(string name)
		{
			foreach (AnimationState s in m_States)
			{
				if (s.name == name)
				{
					s.m_Playing = false;
					s.time = 0f;
				}
			}
		}

		public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }

		/// <summary>Advances the playing clips of active animations by one frame.</summary>
		internal static void Tick()
		{
			foreach (Animation a in s_Playing.ToArray())
			{
				if (a.m_Destroyed)
				{
					s_Playing.Remove(a);
					continue;
				}
				if (!a.enabled || !a.gameObject.activeInHierarchy)
				{
					continue;
				}
				bool any = false;
				foreach (AnimationState s in a.m_States)
				{
					if (!s.m_Playing)
					{
						continue;
					}
					s.time += Time.deltaTime * s.speed;
					bool once = s.wrapMode == WrapMode.Default || s.wrapMode == WrapMode.Once;
					if (once && s.time >= s.length)
					{
						s.m_Playing = false;
						s.time = 0f;
					}
					any |= s.m_Playing;
				}
				if (!any)
				{
					s_Playing.Remove(a);
				}
			}
		}
	}

	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
		BasedOnRenderers = 1,
	}

	public enum AvatarIKGoal
	{
		LeftFoot = 0,
		RightFoot = 1,
		LeftHand = 2,
		RightHand = 3,
	}

	public enum HumanBodyBones
	{
		Hips = 0,
		LeftUpperLeg = 1,
		RightUpperLeg = 2,
		LeftLowerLeg = 3,
		RightLowerLeg = 4,
		LeftFoot = 5,
		RightFoot = 6,
		Spine = 7,
		Chest = 8,
		Neck = 9,
		Head = 10,
		LeftShoulder = 11,
		RightShoulder = 12,
		LeftUpperArm = 13,
		RightUpperArm = 14,
		LeftLowerArm = 15,
		RightLowerArm = 16,
		LeftHand = 17,
		RightHand = 18,
	}

	public struct AnimatorStateInfo
	{
		internal int m_NameHash;
		internal float m_NormalizedTime;

		public int nameHash { get { return m_NameHash; } }
	}

	/// <summary>
	/// Mecanim stand-in: keeps parameters, IK goals and the state set by Play; there is no state machine,
	/// so the current state changes only through Play.
	/// </summary>
	public class Animator : Behaviour
	{
		Dictionary<int, object> m_Parameters = new Dictionary<int, object>();
		Dictionary<AvatarIKGoal, float> m_IKWeights = new Dictionary<AvatarIKGoal, float>();
		Dictionary<AvatarIKGoal, Vector3> m_IKPositions = new Dictionary<AvatarIKGoal, Vector3>();
		int m_StateHash;

		public float speed = 1f;
		public bool applyRootMotion;
		public AnimatorCullingMode cullingMode;
		public Vector3 lookAtPosition;
		public float lookAtWeight;

		/// <summary>A fixed 32-bit hash of the name (FNV-1a).</summary>
		public static int StringToHash(string name)
		{
			unchecked
			{
				uint h = 2166136261;
				foreach (char c in name)
				{
					h = (h ^ c) * 16777619;
				}
				return (int)h;
			}
		}

		T Get<T>(int id)
		{
			object v;
			return m_Parameters.TryGetValue(id, out v) && v is T ? (T)v : default(T);
		}

		public void SetBool(string name, bool value) { m_Parameters[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { m_Parameters[id] = value; }
		public void SetInteger(string name, int value) { m_Parameters[StringToHash(name)] = value; }
		public void SetInteger(int id, int value) { m_Parameters[id] = value; }
		public void SetFloat(string name, float value) { m_Parameters[StringToHash(name)] = value; }
		public void SetFloat(int id, float value) { m_Parameters[id] = value; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo info = new AnimatorStateInfo();
			info.m_NameHash = m_StateHash;
			return info;
		}

		public void SetLookAtWeight(float weight) { lookAtWeight = weight; }

		public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight, float clampWeight) { lookAtWeight = weight; }

		public void SetLookAtPosition(Vector3 lookAtPosition) { this.lookAtPosition = lookAtPosition; }

		public void SetIKPositionWeight(AvatarIKGoal goal, float value) { m_IKWeights[goal] = value; }

		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { m_IKPositions[goal] = goalPosition; }

		/// <summary>No avatar here: no humanoid bones (null).</summary>
		public Transform GetBoneTransform(HumanBodyBones humanBoneId) { return null; }
	}
}
