using System.Collections.Generic;
using UnityEngine;

namespace TALDELOR
{
	/// <summary>
	/// A behaviour of an object run by its CLHSSubComponentManager: updated every frame, told
	/// commands (s_CommandShow ...).
	/// </summary>
	public abstract class CLHSSubComponentBase
	{
		protected CLHSSubComponentManager m_Manager;
		/// <summary>
		/// Nothing is running (the sub component waits for a command).
		/// </summary>
		public bool m_Paused;

		protected CLHSSubComponentBase(CLHSSubComponentManager manager)
		{
			m_Manager = manager;
		}

		public abstract void RunCommand(CLHSIndexedString command);
		public abstract void Update(float deltatime);
	}

	/// <summary>
	/// Holds the sub components of its object by name ("ParticleLifetime" ...) and runs them.
	/// </summary>
	public class CLHSSubComponentManager : MonoBehaviour
	{
		public static CLHSIndexedString s_CommandShow = new CLHSIndexedString("Show");

		private Dictionary<string, CLHSSubComponentBase> m_SubComponents = new Dictionary<string, CLHSSubComponentBase>();
		private List<CLHSSubComponentBase> m_SubComponentList = new List<CLHSSubComponentBase>();

		/// <summary>
		/// The sub component called name, or null.
		/// </summary>
		public CLHSSubComponentBase GetSubComponent(CLHSIndexedString name)
		{
			CLHSSubComponentBase sub;
			if (m_SubComponents.TryGetValue(name.GetString(), out sub))
			{
				return sub;
			}
			return null;
		}

		/// <summary>
		/// The sub component called name, made when the object has none yet.
		/// </summary>
		public CLHSSubComponentBase GetOrAddSubComponent(CLHSIndexedString name)
		{
			CLHSSubComponentBase sub = GetSubComponent(name);
			if (sub != null)
			{
				return sub;
			}
			switch (name.GetString())
			{
			case "ParticleLifetime":
				sub = new CLHSNGUISubComponent_ParticleLifetime(this);
				break;
			default:
				throw new CLHSThrowCommon(string.Format("No sub component {0}.", name.GetString()));
			}
			m_SubComponents.Add(name.GetString(), sub);
			m_SubComponentList.Add(sub);
			return sub;
		}

		/// <summary>
		/// Tells every sub component the command.
		/// </summary>
		public void RunCommand(CLHSIndexedString command)
		{
			for (int i = 0; i < m_SubComponentList.Count; i++)
			{
				m_SubComponentList[i].RunCommand(command);
			}
		}

		private void Update()
		{
			for (int i = 0; i < m_SubComponentList.Count; i++)
			{
				m_SubComponentList[i].Update(Time.deltaTime);
			}
		}
	}

	/// <summary>
	/// Particles of the object that burst on Show: after m_PreDelayTime they emit for m_Lifetime
	/// seconds, then stop and the sub component pauses.
	/// </summary>
	public class CLHSNGUISubComponent_ParticleLifetime : CLHSSubComponentBase
	{
		public float m_PreDelayTime = 0.0f;
		public float m_Lifetime = 1.0f;
		private float m_Time;

		public CLHSNGUISubComponent_ParticleLifetime(CLHSSubComponentManager manager) : base(manager)
		{
		}

		/// <summary>
		/// Stops the particles and waits for the next Show.
		/// </summary>
		public void Pause()
		{
			SetEmit(false);
			m_Paused = true;
		}

		public override void RunCommand(CLHSIndexedString command)
		{
			if (command.GetString() == CLHSSubComponentManager.s_CommandShow.GetString())
			{
				m_Time = 0.0f;
				m_Paused = false;
				SetEmit(m_PreDelayTime <= 0.0f);
			}
		}

		public override void Update(float deltatime)
		{
			if (m_Paused)
			{
				return;
			}
			m_Time += deltatime;
			if (m_Time >= m_PreDelayTime + m_Lifetime)
			{
				Pause();
			}
			else if (m_Time >= m_PreDelayTime)
			{
				SetEmit(true);
			}
		}

		private void SetEmit(bool emit)
		{
			ParticleEmitter[] emitters = m_Manager.GetComponentsInChildren<ParticleEmitter>(true);
			for (int i = 0; i < emitters.Length; i++)
			{
				emitters[i].emit = emit;
			}
		}
	}
}
