// Stand-in for UnityEngine's AudioSource, AudioClip and legacy particle components (Unity engine): state only, no sound or particles.
namespace UnityEngine
{
	/// <summary>A blank clip: one second long.</summary>
	public class AudioClip : Object
	{
		public float length { get { return 1f; } }
	}

	/// <summary>Plays nothing; a non-looping clip counts as playing for its length.</summary>
	public class AudioSource : Behaviour
	{
		float m_StopTime = -1f;
		bool m_Paused;

		public AudioClip clip;
		public float volume = 1f;
		public float pan;
		public bool loop;

		public bool isPlaying
		{
			get
			{
				if (m_StopTime < 0f || m_Paused || clip == null)
				{
					return false;
				}
				return loop || Time.time < m_StopTime;
			}
		}

		public void Play()
		{
			m_Paused = false;
			m_StopTime = Time.time + (clip != null ? clip.length : 0f);
		}

		public void Pause() { m_Paused = true; }

		public void Stop()
		{
			m_Paused = false;
			m_StopTime = -1f;
		}
	}

	/// <summary>Legacy particle emitter.</summary>
	public class ParticleEmitter : Component
	{
		public bool emit = true;
	}

	/// <summary>Legacy particle renderer.</summary>
	public class ParticleRenderer : Renderer
	{
		public float maxParticleSize = 0.25f;
	}
}
