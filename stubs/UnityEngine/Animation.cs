// Stand-in for UnityEngine's Animation, AnimationClip and Animator (Unity engine): timing and parameters only, no posing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
	}

	/// <summary>A blank clip: one second long.</summary>
	public class AnimationClip : Object
	{
		internal float m_Length = 1f;
	}

	/// <summary>
	/// Legacy animation player. Playing a clip it has not got adds a blank one-second clip of that name;
	/// unless the wrap mode is Loop, a clip stops when its time passes its length.
	/// There is no default clip (the art is blank), so Play() plays nothing.
	/// </summary>
	public class Animation : Behaviour
	{
		[Serializable]
		class State
		{
			public string m_Name;
			public AnimationClip m_Clip;
			public float m_Time;
			[NonSerialized]
			public bool m_Playing;
		}

		static List<Animation> s_Playing = new List<Animation>();

		List<State> m_States = new List<State>();

		public WrapMode wrapMode;

		public void AddClip(AnimationClip clip, string newName)
		{
			State s = new State();
			s.m_Name = newName;
			s.m_Clip = clip;
			m_States.Add(s);
		}

		public bool isPlaying
		{
			get
			{
				foreach (State s in m_States)
				{
					if (s.m_Playing)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool Play() { return false; }

		/// <summary>Plays the clip from its start and stops the others.</summary>
		public bool Play(string animation)
		{
			State target = m_States.Find(s => s.m_Name == animation);
			if (target == null)
			{
				AddClip(new AnimationClip(), animation);
				target = m_States[m_States.Count - 1];
			}
			Stop();
			target.m_Playing = true;
			if (!s_Playing.Contains(this))
			{
				s_Playing.Add(this);
			}
			return true;
		}

		public void Stop()
		{
			foreach (State s in m_States)
			{
				s.m_Playing = false;
				s.m_Time = 0f;
			}
		}

		/// <summary>Advances the playing clips of active animations by one frame.</summary>
		internal static void Tick()
		{
			foreach (Animation a in s_Playing.ToArray())
			{
				if (a.m_Destroyed || !a.isPlaying)
				{
					s_Playing.Remove(a);
					continue;
				}
				if (!a.enabled || !a.gameObject.activeInHierarchy)
				{
					continue;
				}
				bool stops = a.wrapMode != WrapMode.Loop;
				foreach (State s in a.m_States)
				{
					if (s.m_Playing)
					{
						s.m_Time += Time.deltaTime;
						if (stops && s.m_Time >= s.m_Clip.m_Length)
						{
							s.m_Playing = false;
							s.m_Time = 0f;
						}
					}
				}
			}
		}
	}

	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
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
		LeftUpperArm = 13,
		RightUpperArm = 14,
	}

	public struct AnimatorStateInfo
	{
		public int nameHash { get { return 0; } }
	}

	/// <summary>
	/// Mecanim stand-in: keeps the parameters and IK goals set on it; with no controller there is no
	/// state machine (the current state is none, hash 0) and no avatar.
	/// </summary>
	public class Animator : Behaviour
	{
		Dictionary<int, object> m_Parameters = new Dictionary<int, object>();
		Dictionary<AvatarIKGoal, float> m_IKWeights = new Dictionary<AvatarIKGoal, float>();
		Dictionary<AvatarIKGoal, Vector3> m_IKPositions = new Dictionary<AvatarIKGoal, Vector3>();
		Vector3 m_LookAtPosition;
		float m_LookAtWeight;

		public float speed = 1f;
		public bool applyRootMotion;
		public AnimatorCullingMode cullingMode;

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

		public void SetBool(int id, bool value) { m_Parameters[id] = value; }

		public void SetInteger(int id, int value) { m_Parameters[id] = value; }

		public void SetFloat(int id, float value) { m_Parameters[id] = value; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }

		public void SetLookAtWeight(float weight) { m_LookAtWeight = weight; }

		public void SetLookAtPosition(Vector3 lookAtPosition) { m_LookAtPosition = lookAtPosition; }

		public void SetIKPositionWeight(AvatarIKGoal goal, float value) { m_IKWeights[goal] = value; }

		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { m_IKPositions[goal] = goalPosition; }

		public Transform GetBoneTransform(HumanBodyBones humanBoneId) { return null; }
	}
}
