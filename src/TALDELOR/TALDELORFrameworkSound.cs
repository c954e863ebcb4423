using UnityEngine;
using System.Collections.Generic;

namespace TALDELOR
{
	// ========================================================================
	//  Sound
	// ========================================================================
	/// <summary>
	/// One playing sound: an AudioSource on its own object, owned by a framework's sound manager.
	/// </summary>
	public class CLHSSoundObject
	{
		private CLHSSoundManager	m_Owner;
		private GameObject			m_GameObject;
		private AudioSource			m_Source;
		private float				m_VolumeValue;
		private float				m_DelayLeft;
		private bool				m_Paused = false;
		private bool				m_Stopped = false;

		/// <summary>
		/// A kept sound stays with its manager when it ends, so its holder can play it again; the
		/// others are released once they end.
		/// </summary>
		public bool					m_Keep;

		public float m_Volume
		{
			get
			{
				return m_VolumeValue;
			}
			set
			{
				m_VolumeValue = value;
				if( m_Source != null )
				{
					m_Source.volume = value;
				}
			}
		}

		private CLHSSoundObject( CLHSSoundManager owner, string name, AudioClip clip, float volume, bool loop, bool keep, float pan )
		{
			m_Owner = owner;
			m_Keep = keep;

			m_GameObject = new GameObject( "Sound " + name );
			UnityEngine.Object.DontDestroyOnLoad( m_GameObject );
			m_Source = m_GameObject.AddComponent< AudioSource >();
			m_Source.clip = clip;
			m_Source.loop = loop;
			m_Source.pan = pan;
			m_Volume = volume;
		}

		/// <summary>
		/// Plays the sound at path (a clip under Resources) in the manager. A sound already held in
		/// obj is stopped and replaced. loop repeats it, keep keeps the object after it ends, delay
		/// waits that many seconds before it starts, pan places it left (-1) to right (1). obj is
		/// null when the clip is missing.
		/// </summary>
		public static void PlaySound( ref CLHSSoundObject obj, CLHSSoundManager manager, CLHSIndexedString path, float volume,
									  bool loop = false, bool keep = false, float delay = 0.0f, float pan = 0.0f )
		{
			if( obj != null )
			{
				obj.Stop();
				obj = null;
			}

			string name = path.GetString();
			AudioClip clip = CLHSUtilFuncs.LoadResource< AudioClip >( name );
			if( clip == null )
			{
				CLHSErrorManager.ShowMessage( CLHSErrorManager.EType.MSG_WARNING, "Sound {0} not found.", name );
				return;
			}

			obj = new CLHSSoundObject( manager, name, clip, volume, loop, keep, pan );
			manager.Add( obj );
			obj.m_DelayLeft = delay;
			if( delay <= 0.0f )
			{
				obj.m_Source.Play();
			}
		}

		/// <summary>
		/// Plays from the start, or goes on from where a pause left it.
		/// </summary>
		public void Play()
		{
			if( m_Stopped || m_Source == null )
			{
				return;
			}
			m_Paused = false;
			m_DelayLeft = 0.0f;
			m_Source.Play();
		}

		public void Pause()
		{
			if( m_Stopped || m_Source == null || m_Paused )
			{
				return;
			}
			m_Paused = true;
			m_Source.Pause();
		}

		public void Resume()
		{
			if( !m_Paused )
			{
				return;
			}
			Play();
		}

		/// <summary>
		/// Stops the sound for good and releases it from its manager.
		/// </summary>
		public void Stop()
		{
			if( m_Stopped )
			{
				return;
			}
			m_Stopped = true;

			if( m_Source != null )
			{
				m_Source.Stop();
			}
			if( m_GameObject != null )
			{
				UnityEngine.Object.Destroy( m_GameObject );
			}
			m_Source = null;
			m_GameObject = null;

			m_Owner.Remove( this );
		}

		/// <summary>
		/// Counts down the start delay. Returns false when the sound has ended (not paused, not
		/// waiting, no longer playing).
		/// </summary>
		public bool Update( float deltatime )
		{
			if( m_Stopped || m_Source == null )
			{
				return false;
			}
			if( m_Paused )
			{
				return true;
			}
			if( m_DelayLeft > 0.0f )
			{
				m_DelayLeft -= deltatime;
				if( m_DelayLeft <= 0.0f )
				{
					m_Source.Play();
				}
				return true;
			}
			return m_Source.isPlaying;
		}
	}

	public class CLHSSoundManager
	{
		private List< CLHSSoundObject >		m_Sounds = new List< CLHSSoundObject >();

		public void Add( CLHSSoundObject obj )
		{
			m_Sounds.Add( obj );
		}

		public void Remove( CLHSSoundObject obj )
		{
			m_Sounds.Remove( obj );
		}

		/// <summary>
		/// Steps the sounds; ended ones that are not kept are released.
		/// </summary>
		public void Update()
		{
			foreach( CLHSSoundObject obj in m_Sounds.ToArray() )
			{
				if( !obj.Update( CLHSTime.s_DeltaTime ) && !obj.m_Keep )
				{
					obj.Stop();
				}
			}
		}

		/// <summary>
		/// Stops and releases every sound of this manager.
		/// </summary>
		public void Clear()
		{
			foreach( CLHSSoundObject obj in m_Sounds.ToArray() )
			{
				obj.Stop();
			}
			m_Sounds.Clear();
		}
	}

	// ========================================================================
	//  Effects
	// ========================================================================
	/// <summary>
	/// What kind of effect an effect is.
	/// </summary>
	public class CLHSEffectTypeBase
	{
	}

	/// <summary>
	/// An effect stepped by its manager each frame while enabled, started and not paused. It ends
	/// (is disabled and leaves the manager) when _Update returns false or Stop is called.
	/// </summary>
	public class CLHSEffectBase
	{
		protected CLHSEffectManager		m_Manager;

		public bool		m_Enabled = true;
		public bool		m_Started = false;
		public bool		m_Paused = false;

		public CLHSEffectBase( CLHSEffectTypeBase type, CLHSEffectManager effman )
		{
			m_Manager = effman;
			if( m_Manager != null )
			{
				m_Manager.Add( this );
			}
		}

		/// <summary>
		/// Back to the state before Show.
		/// </summary>
		public virtual void Reset()
		{
			m_Started = false;
			m_Paused = false;
		}

		public void Show()
		{
			m_Enabled = true;
			m_Started = true;
			m_Paused = false;
		}

		/// <summary>
		/// Stops running it; Show starts it again.
		/// </summary>
		public void Hide()
		{
			m_Started = false;
		}

		public void Stop()
		{
			Reset();
			m_Enabled = false;
			if( m_Manager != null )
			{
				m_Manager.Remove( this );
			}
		}

		/// <summary>
		/// Returns false only when disabled or when _Update says the effect is over.
		/// </summary>
		public bool Update()
		{
			if( !m_Enabled )
			{
				return false;
			}
			if( !m_Started || m_Paused )
			{
				return true;
			}
			return _Update();
		}

		protected virtual bool _Update()
		{
			return true;
		}
	}

	public class CLHSEffectManager
	{
		private List< CLHSEffectBase >		m_Effects = new List< CLHSEffectBase >();

		public void Add( CLHSEffectBase effect )
		{
			if( !m_Effects.Contains( effect ) )
			{
				m_Effects.Add( effect );
			}
		}

		public void Remove( CLHSEffectBase effect )
		{
			m_Effects.Remove( effect );
		}

		public void Update()
		{
			foreach( CLHSEffectBase effect in m_Effects.ToArray() )
			{
				if( !effect.Update() )
				{
					effect.Stop();
				}
			}
		}

		/// <summary>
		/// Stops every effect of this manager.
		/// </summary>
		public void Clear()
		{
			foreach( CLHSEffectBase effect in m_Effects.ToArray() )
			{
				effect.Stop();
			}
			m_Effects.Clear();
		}
	}
}
