using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace TALDELOR
{
	/// <summary>
	/// A screen of the game (title, character view, battle). Running frameworks form a stack: each
	/// frame every enabled one is updated, late-updated, rendered and drawn in stack order, and the
	/// back key goes to the last one.
	/// </summary>
	public abstract class CLHSFrameworkBase : IDisposable
	{
		public enum ETimerStatus
		{
			TIMER_ALL,
		}

		public static MonoBehaviour			s_MasterBehaviour = null;
		public static Texture2D				s_CommonLoadingTexture = null;

		/// <summary>
		/// The framework whose scene is being loaded, and the engine's operation for it; both are
		/// null when no load is running.
		/// </summary>
		public static CLHSFrameworkBase		s_CurrentLoadSceneFramework = null;
		public static AsyncOperation		s_LoadLevelOperation = null;

		/// <summary>
		/// Counts the frames passed through UpdateAllFrameworks.
		/// </summary>
		public static int					s_FrameCount = 0;

		private static List< CLHSFrameworkBase >	s_Frameworks = new List< CLHSFrameworkBase >();

		public bool							m_Enabled = false;
		public bool							m_NoCameraSpriteRotation = false;
		public ETimerStatus					m_TimeStatus = ETimerStatus.TIMER_ALL;
		public Camera						m_MainCamera = null;

		public CLHS3DObjectManager			m_3DObjectManager = new CLHS3DObjectManager();
		public CLHS2DObjectManager			m_2DObjectManager = new CLHS2DObjectManager();
		public CLHSSpriteManager			m_SpriteManager = new CLHSSpriteManager();
		public CLHSEffectManager			m_EffectManager = new CLHSEffectManager();
		public CLHSSoundManager				m_SoundManager = new CLHSSoundManager();

		public CLHSFrameworkBase()
		{
		}

		// ========================================================================
		//  Stack of running frameworks
		// ========================================================================
		public static CLHSFrameworkBase GetLastFramework()
		{
			if( s_Frameworks.Count == 0 )
			{
				return null;
			}
			return s_Frameworks[ s_Frameworks.Count - 1 ];
		}

		/// <summary>
		/// Puts the framework on top of the stack (moving it there when it is already running) and
		/// enables it.
		/// </summary>
		public static void AddAndEnableFramework( CLHSFrameworkBase framework )
		{
			s_Frameworks.Remove( framework );
			s_Frameworks.Add( framework );
			framework.m_Enabled = true;
		}

		/// <summary>
		/// Removes the framework and every framework added after it, and disables them. They are
		/// not disposed.
		/// </summary>
		public static void RemoveFrameworksThatAndAfter( CLHSFrameworkBase framework )
		{
			int index = s_Frameworks.IndexOf( framework );
			if( index < 0 )
			{
				return;
			}

			for( int i = s_Frameworks.Count - 1 ; i >= index ; --i )
			{
				CLHSFrameworkBase one = s_Frameworks[ i ];
				s_Frameworks.RemoveAt( i );
				one.m_Enabled = false;
				if( s_CurrentLoadSceneFramework == one )
				{
					s_CurrentLoadSceneFramework = null;
					s_LoadLevelOperation = null;
				}
			}
		}

		/// <summary>
		/// The back key (or a back button): the last framework processes it. Ignored while a scene
		/// loads.
		/// </summary>
		public static void EscapeClicked()
		{
			if( s_CurrentLoadSceneFramework != null )
			{
				return;
			}

			CLHSFrameworkBase last = GetLastFramework();
			if( last != null && last.m_Enabled )
			{
				last.ProcessEscape();
			}
		}

		/// <summary>
		/// Called from the master behaviour's OnLevelWasLoaded: the framework that asked for the
		/// scene gets SceneIsLoaded.
		/// </summary>
		public static void LevelWasLoaded()
		{
			CLHSFrameworkBase framework = s_CurrentLoadSceneFramework;
			s_CurrentLoadSceneFramework = null;
			s_LoadLevelOperation = null;

			if( framework != null && framework.m_Enabled )
			{
				framework.SceneIsLoaded();
			}
		}

		/// <summary>
		/// Reads the back key, then updates each enabled framework: while a modal window is open
		/// only UpdateInModalFramework runs. A framework waiting for its scene is skipped. Its
		/// effects and sounds are stepped when its update returns true.
		/// </summary>
		public static void UpdateAllFrameworks()
		{
			++s_FrameCount;

			CLHSInputManager.UpdateGlobalInput();
			if( CLHSInputManager.IsEscapeUpedNewly() )
			{
				EscapeClicked();
			}

			bool inmodal = ( CLHSNGUIModalWindowBase.s_CurrentModalWindow != null );

			foreach( CLHSFrameworkBase framework in s_Frameworks.ToArray() )
			{
				if( !framework.m_Enabled || framework == s_CurrentLoadSceneFramework )
				{
					continue;
				}

				bool updated = inmodal ? framework.UpdateInModalFramework() : framework.UpdateFramework();
				if( updated && framework.m_Enabled )
				{
					framework.m_EffectManager.Update();
					framework.m_SoundManager.Update();
				}
			}
		}

		public static void LateUpdateAllFrameworks()
		{
			foreach( CLHSFrameworkBase framework in s_Frameworks.ToArray() )
			{
				if( !framework.m_Enabled || framework == s_CurrentLoadSceneFramework )
				{
					continue;
				}
				framework.LateUpdateFramework();
			}
		}

		public static void RenderAllFrameworks()
		{
			foreach( CLHSFrameworkBase framework in s_Frameworks.ToArray() )
			{
				if( framework.m_Enabled )
				{
					framework.Render();
				}
			}
		}

		public static void DrawGUIAllFrameworks()
		{
			foreach( CLHSFrameworkBase framework in s_Frameworks.ToArray() )
			{
				if( framework.m_Enabled )
				{
					framework.DrawGUI();
				}
			}
		}

		/// <summary>
		/// Draws the common loading picture in the middle of the screen, a fifth of its height.
		/// </summary>
		public static void DrawCommonLoadingTexture()
		{
			if( s_CommonLoadingTexture == null )
			{
				return;
			}

			float size = Screen.height * 0.2f;
			Rect rect = new Rect( ( Screen.width - size ) / 2.0f, ( Screen.height - size ) / 2.0f, size, size );
			GUI.DrawTexture( rect, s_CommonLoadingTexture, ScaleMode.ScaleToFit );
		}

		/// <summary>
		/// Runs a coroutine so that an exception thrown inside it is recorded through
		/// CLHSThrowCommon.Set (it would otherwise escape every try of the game) and ends it.
		/// </summary>
		public static IEnumerator FrameworkCoroutine( IEnumerator coroutine )
		{
			while( true )
			{
				object current;
				try
				{
					if( !coroutine.MoveNext() )
					{
						yield break;
					}
					current = coroutine.Current;
				}
				catch( Exception e )
				{
					CLHSThrowCommon.Set( e );
					yield break;
				}
				yield return current;
			}
		}

		// ========================================================================
		//  Instance
		// ========================================================================
		/// <summary>
		/// Puts this framework on top of the stack and starts it.
		/// </summary>
		public virtual void StartFramework()
		{
			AddAndEnableFramework( this );

			if( m_MainCamera == null )
			{
				m_MainCamera = FindMainCamera();
			}

			Start();
		}

		/// <summary>
		/// Takes a running framework off the stack and disposes it; a stopped one is left alone.
		/// </summary>
		public void StopFramework()
		{
			if( !m_Enabled )
			{
				return;
			}

			s_Frameworks.Remove( this );
			m_Enabled = false;
			if( s_CurrentLoadSceneFramework == this )
			{
				s_CurrentLoadSceneFramework = null;
				s_LoadLevelOperation = null;
			}

			Dispose();
		}

		/// <summary>
		/// Loads the scene of the path (its last part is the level name) with the engine's level
		/// loading. Until it is loaded this framework is not updated; then SceneIsLoaded is called
		/// through LevelWasLoaded.
		/// </summary>
		public void LoadScene( string path )
		{
			string levelname = path;
			int slash = levelname.LastIndexOf( '/' );
			if( slash >= 0 )
			{
				levelname = levelname.Substring( slash + 1 );
			}

			s_CurrentLoadSceneFramework = this;
			AsyncOperation operation = Application.LoadLevelAsync( levelname );

			// Outside a frame the engine loads at once and LevelWasLoaded has already run.
			if( s_CurrentLoadSceneFramework == this )
			{
				s_LoadLevelOperation = operation;
			}
		}

		protected virtual void Start()
		{
		}

		public virtual void Dispose()
		{
		}

		/// <summary>
		/// The frame's work. Returning false skips this frame's effects and sounds.
		/// </summary>
		public virtual bool UpdateFramework()
		{
			return true;
		}

		public virtual bool UpdateInModalFramework()
		{
			return true;
		}

		public virtual bool LateUpdateFramework()
		{
			return true;
		}

		public virtual void ProcessEscape()
		{
		}

		/// <summary>
		/// The scene is there: the main camera is taken from it.
		/// </summary>
		public virtual void SceneIsLoaded()
		{
			m_MainCamera = FindMainCamera();
		}

		/// <summary>
		/// The camera of the object tagged MainCamera, found also while a screen has switched the
		/// camera off (Camera.main would not see it then).
		/// </summary>
		private static Camera FindMainCamera()
		{
			foreach( UnityEngine.Object found in UnityEngine.Object.FindObjectsOfType( typeof( Camera ) ) )
			{
				Camera camera = (Camera)found;
				if( camera.gameObject.tag == "MainCamera" )
				{
					return camera;
				}
			}
			return null;
		}

		/// <summary>
		/// Drops this framework's objects, sprites, effects and sounds. With notClearRunningSprites
		/// the sprites still running are kept.
		/// </summary>
		public virtual void ClearAllSceneResources( bool notClearRunningSprites )
		{
			m_3DObjectManager.Clear();
			m_2DObjectManager.Clear( notClearRunningSprites );
			m_SpriteManager.Clear( notClearRunningSprites );
			m_EffectManager.Clear();
			m_SoundManager.Clear();
		}

		public virtual void Render()
		{
		}

		public virtual void DrawGUI()
		{
		}
	}

	/// <summary>
	/// Calls queued from UI events, run later by Update (from a MonoBehaviour's FixedUpdate or a
	/// framework's update) instead of inside the event.
	/// </summary>
	public class CLHSEventFuncQueue
	{
		public delegate void VoidFunction();
		public delegate void ObjectFunction( object param );
		public delegate void IntFunction( int param );

		private static List< WeakReference >	s_AllQueues = new List< WeakReference >();

		private Queue< Action >		m_Queue = new Queue< Action >();

		public CLHSEventFuncQueue()
		{
			lock( s_AllQueues )
			{
				s_AllQueues.Add( new WeakReference( this ) );
			}
		}

		/// <summary>
		/// Drops what is queued in every queue.
		/// </summary>
		public static void ClearAllQueues()
		{
			lock( s_AllQueues )
			{
				for( int i = s_AllQueues.Count - 1 ; i >= 0 ; --i )
				{
					CLHSEventFuncQueue queue = (CLHSEventFuncQueue)s_AllQueues[ i ].Target;
					if( queue == null )
					{
						s_AllQueues.RemoveAt( i );
						continue;
					}
					queue.ClearQueue();
				}
			}
		}

		public void Add( VoidFunction func )
		{
			m_Queue.Enqueue( delegate() { func(); } );
		}

		public void Add( ObjectFunction func, object param )
		{
			m_Queue.Enqueue( delegate() { func( param ); } );
		}

		public void Add( IntFunction func, int param )
		{
			m_Queue.Enqueue( delegate() { func( param ); } );
		}

		/// <summary>
		/// Runs the calls queued before this update, in order; calls they queue run next update.
		/// </summary>
		public void Update()
		{
			int count = m_Queue.Count;
			for( int i = 0 ; i < count && m_Queue.Count > 0 ; ++i )
			{
				Action func = m_Queue.Dequeue();
				func();
			}
		}

		public void ClearQueue()
		{
			m_Queue.Clear();
		}
	}
}
