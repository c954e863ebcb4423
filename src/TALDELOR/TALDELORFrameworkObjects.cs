using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace TALDELOR
{
	// ========================================================================
	//  3D objects
	// ========================================================================
	/// <summary>
	/// A prefab loaded once from Resources and kept by its path until ClearAll.
	/// </summary>
	public class CLHS3DObjectTemplate
	{
		private static Dictionary< string, CLHS3DObjectTemplate >	s_Templates = new Dictionary< string, CLHS3DObjectTemplate >();

		public GameObject		m_Prefab;

		private CLHS3DObjectTemplate( GameObject prefab )
		{
			m_Prefab = prefab;
		}

		public static CLHS3DObjectTemplate GetOrLoadObject( CLHSIndexedString path )
		{
			string name = path.GetString();
			CLHS3DObjectTemplate template;
			if( s_Templates.TryGetValue( name, out template ) )
			{
				return template;
			}

			GameObject prefab = CLHSUtilFuncs.LoadResource< GameObject >( name );
			if( prefab == null )
			{
				throw new CLHSThrowCommon( string.Format( "3D object {0} load failed.", name ) );
			}

			template = new CLHS3DObjectTemplate( prefab );
			s_Templates[ name ] = template;
			return template;
		}

		public static void ClearAll()
		{
			s_Templates.Clear();
		}
	}

	/// <summary>
	/// An instance of a 3D template, owned by a framework's 3D object manager.
	/// </summary>
	public class CLHS3DObject
	{
		public class CResource
		{
			public GameObject		m_GameObject;
		}

		public CResource				m_Resource = new CResource();

		private CLHS3DObjectManager		m_Owner;

		public CLHS3DObject( CLHS3DObjectManager owner )
		{
			m_Owner = owner;
		}

		/// <summary>
		/// Instantiates the template into the scene, replacing the object made from an earlier one.
		/// </summary>
		public void SetTemplate( CLHS3DObjectTemplate template )
		{
			DestroyResource();

			m_Resource.m_GameObject = (GameObject)UnityEngine.Object.Instantiate( template.m_Prefab );
		}

		/// <summary>
		/// Destroys the instance and gives the object back to its manager.
		/// </summary>
		public void Reset()
		{
			DestroyResource();

			if( m_Owner != null )
			{
				m_Owner.Remove( this );
			}
		}

		private void DestroyResource()
		{
			if( m_Resource.m_GameObject != null )
			{
				UnityEngine.Object.Destroy( m_Resource.m_GameObject );
			}
			m_Resource.m_GameObject = null;
		}
	}

	public class CLHS3DObjectManager
	{
		private List< CLHS3DObject >	m_Objects = new List< CLHS3DObject >();

		public CLHS3DObject Create3DObject()
		{
			CLHS3DObject obj = new CLHS3DObject( this );
			m_Objects.Add( obj );
			return obj;
		}

		public void Remove( CLHS3DObject obj )
		{
			m_Objects.Remove( obj );
		}

		/// <summary>
		/// Resets every object this manager made.
		/// </summary>
		public void Clear()
		{
			foreach( CLHS3DObject obj in m_Objects.ToArray() )
			{
				obj.Reset();
			}
			m_Objects.Clear();
		}
	}

	/// <summary>
	/// Put on a part (gloves, shoes) that hangs from the character's master object rather than
	/// from a bone: each frame, after animation, the part takes the body's place and rotation.
	/// </summary>
	public class CLHS3DObjectPartsInfo : MonoBehaviour
	{
		public Transform	m_Body;
		public Transform	m_Part;

		public void Setup( Transform body, Transform part )
		{
			m_Body = body;
			m_Part = part;
			Follow();
		}

		public void LateUpdate()
		{
			Follow();
		}

		private void Follow()
		{
			if( m_Body == null || m_Part == null )
			{
				return;
			}
			m_Part.position = m_Body.position;
			m_Part.rotation = m_Body.rotation;
		}
	}

	// ========================================================================
	//  2D objects and sprites
	// ========================================================================
	/// <summary>
	/// Cache of 2D object templates (loaded prefabs by path).
	/// </summary>
	public class CLHS2DObjectTemplate
	{
		private static Dictionary< string, GameObject >		s_Templates = new Dictionary< string, GameObject >();

		public static void ClearAll()
		{
			s_Templates.Clear();
		}
	}

	/// <summary>
	/// Cache of sprite textures by path.
	/// </summary>
	public class CLHSSpriteTexture
	{
		private static Dictionary< string, Texture2D >		s_Textures = new Dictionary< string, Texture2D >();

		public static void ClearAll()
		{
			s_Textures.Clear();
		}
	}

	/// <summary>
	/// Cache of sprite templates by name.
	/// </summary>
	public class CLHSSpriteTemplate
	{
		private static Dictionary< string, CLHSSpriteTemplate >	s_Templates = new Dictionary< string, CLHSSpriteTemplate >();

		public static void ClearAll()
		{
			s_Templates.Clear();
		}
	}

	/// <summary>
	/// Cache of 2D animation event lists by name.
	/// </summary>
	public class CLHS2DAnimEventTemplateList
	{
		private static Dictionary< string, CLHS2DAnimEventTemplateList >	s_Lists = new Dictionary< string, CLHS2DAnimEventTemplateList >();

		public static void ClearAll()
		{
			s_Lists.Clear();
		}
	}

	/// <summary>
	/// The 2D objects a framework shows; Clear destroys them.
	/// </summary>
	public class CLHS2DObjectManager
	{
		private List< GameObject >	m_Objects = new List< GameObject >();

		/// <summary>
		/// Destroys the objects; with notClearRunning the active ones are kept.
		/// </summary>
		public void Clear( bool notClearRunning )
		{
			for( int i = m_Objects.Count - 1 ; i >= 0 ; --i )
			{
				GameObject obj = m_Objects[ i ];
				if( notClearRunning && obj != null && obj.activeInHierarchy )
				{
					continue;
				}
				if( obj != null )
				{
					UnityEngine.Object.Destroy( obj );
				}
				m_Objects.RemoveAt( i );
			}
		}
	}

	/// <summary>
	/// A sprite with the components (effects) that run in it.
	/// </summary>
	public class CLHSSprite
	{
		private List< CLHSSpriteComponentBase >		m_Components = new List< CLHSSpriteComponentBase >();

		public void RemoveComponent( CLHSSpriteComponentBase component )
		{
			m_Components.Remove( component );
		}

		/// <summary>
		/// True while one of its components is enabled and started.
		/// </summary>
		public bool IsRunning()
		{
			foreach( CLHSSpriteComponentBase component in m_Components )
			{
				if( component.m_Enabled && component.m_Started )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Resets and detaches every component.
		/// </summary>
		public void Reset()
		{
			foreach( CLHSSpriteComponentBase component in m_Components.ToArray() )
			{
				component.Reset();
			}
			m_Components.Clear();
		}
	}

	public class CLHSSpriteManager
	{
		private List< CLHSSprite >	m_Sprites = new List< CLHSSprite >();

		/// <summary>
		/// Resets the sprites; with notClearRunningSprites the running ones are kept.
		/// </summary>
		public void Clear( bool notClearRunningSprites )
		{
			for( int i = m_Sprites.Count - 1 ; i >= 0 ; --i )
			{
				if( notClearRunningSprites && m_Sprites[ i ].IsRunning() )
				{
					continue;
				}
				m_Sprites[ i ].Reset();
				m_Sprites.RemoveAt( i );
			}
		}
	}

	// ========================================================================
	//  Managers made once by the game
	// ========================================================================
	/// <summary>
	/// Holds the animation event lists of the game; Dispose drops them and the singleton.
	/// </summary>
	public class CLHSAnimEventManager : IDisposable
	{
		public static CLHSSingleton< CLHSAnimEventManager >	s_Singleton = new CLHSSingleton< CLHSAnimEventManager >();

		public CLHSAnimEventManager()
		{
			s_Singleton.Set( this );
		}

		public void Dispose()
		{
			CLHS2DAnimEventTemplateList.ClearAll();
			if( s_Singleton.m_Value == this )
			{
				s_Singleton.Reset();
			}
		}
	}

	public class CLHSUIManager
	{
		public static CLHSSingleton< CLHSUIManager >	s_Singleton = new CLHSSingleton< CLHSUIManager >();

		public CLHSUIManager()
		{
			s_Singleton.Set( this );
		}
	}

	/// <summary>
	/// An image given by URL; m_Texture is set once the URL image manager has loaded it.
	/// </summary>
	public class CLHSURLImage
	{
		public string			m_URL = string.Empty;
		public Texture2D		m_Texture = null;
		public bool				m_Failed = false;
	}

	/// <summary>
	/// Loads queued URL images one after the other with the engine's WWW. ProcessQueue is started
	/// every frame; only one runs at a time.
	/// </summary>
	public class CLHSURLImageManager : IDisposable
	{
		public static CLHSSingleton< CLHSURLImageManager >	s_Singleton = new CLHSSingleton< CLHSURLImageManager >();

		private Queue< CLHSURLImage >	m_Queue = new Queue< CLHSURLImage >();
		private bool					m_Processing = false;

		public CLHSURLImageManager()
		{
			s_Singleton.Set( this );
		}

		public void AddToQueue( CLHSURLImage image )
		{
			if( image == null || string.IsNullOrEmpty( image.m_URL ) || m_Queue.Contains( image ) )
			{
				return;
			}
			image.m_Failed = false;
			m_Queue.Enqueue( image );
		}

		public IEnumerator ProcessQueue( MonoBehaviour behaviour )
		{
			if( m_Processing )
			{
				yield break;
			}

			m_Processing = true;
			while( m_Queue.Count > 0 )
			{
				CLHSURLImage image = m_Queue.Dequeue();
				WWW www = new WWW( CLHSNetwork.ApplyServerSetting( image.m_URL ) );
				yield return www;

				if( string.IsNullOrEmpty( www.error ) )
				{
					image.m_Texture = www.texture;
				}
				else
				{
					image.m_Failed = true;
					CLHSErrorManager.ShowMessage( CLHSErrorManager.EType.MSG_ERROR, "URL image {0} load failed: {1}", image.m_URL, www.error );
				}
			}
			m_Processing = false;
		}

		public void Dispose()
		{
			m_Queue.Clear();
			if( s_Singleton.m_Value == this )
			{
				s_Singleton.Reset();
			}
		}
	}

	// ========================================================================
	//  IK
	// ========================================================================
	/// <summary>
	/// Hand and foot IK of a humanoid avatar: in the engine's IK pass ComputeIKData sets the
	/// weights and targets, which are then given to the Animator.
	/// </summary>
	public class CLHSAvatarIK : MonoBehaviour
	{
		public GameObject	m_Body;

		public float		m_RightHandWeight = 0.0f;
		public float		m_LeftHandWeight = 0.0f;
		public float		m_RightFootWeight = 0.0f;
		public float		m_LeftFootWeight = 0.0f;

		public Transform	m_RightHandObj = null;
		public Transform	m_LeftHandObj = null;

		/// <summary>
		/// The upper arm bones; null on avatars that are not humanoid.
		/// </summary>
		public Transform	m_RightArmTransform = null;
		public Transform	m_LeftArmTransform = null;

		protected Animator	m_Animator;

		public void Start()
		{
			m_Animator = GetComponent< Animator >();
			if( m_Animator != null )
			{
				m_RightArmTransform = m_Animator.GetBoneTransform( HumanBodyBones.RightUpperArm );
				m_LeftArmTransform = m_Animator.GetBoneTransform( HumanBodyBones.LeftUpperArm );
			}
		}

		public void OnAnimatorIK( int layerIndex )
		{
			if( m_Animator == null )
			{
				return;
			}

			ComputeIKData();

			SetGoal( AvatarIKGoal.RightHand, m_RightHandObj, m_RightHandWeight );
			SetGoal( AvatarIKGoal.LeftHand, m_LeftHandObj, m_LeftHandWeight );
			m_Animator.SetIKPositionWeight( AvatarIKGoal.RightFoot, m_RightFootWeight );
			m_Animator.SetIKPositionWeight( AvatarIKGoal.LeftFoot, m_LeftFootWeight );
		}

		private void SetGoal( AvatarIKGoal goal, Transform target, float weight )
		{
			if( target == null )
			{
				m_Animator.SetIKPositionWeight( goal, 0.0f );
				return;
			}
			m_Animator.SetIKPositionWeight( goal, weight );
			m_Animator.SetIKPosition( goal, target.position );
		}

		protected virtual void ComputeIKData()
		{
		}
	}
}
