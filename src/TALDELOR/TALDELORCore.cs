using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace TALDELOR
{
	/// <summary>
	/// Holds the one instance of T that a class registers (s_Singleton.Set(this)); m_Value is null
	/// until then and again after Reset.
	/// </summary>
	public class CLHSSingleton<T>
	{
		public T m_Value;

		public void Set( T value )
		{
			m_Value = value;
		}

		public void Reset()
		{
			m_Value = default( T );
		}
	}

	/// <summary>
	/// The framework's failure. Creating one records it as the current failure (s_ExceptionThrowed,
	/// s_ExceptionMessage), so a caller that catches it and carries on must clear the flag itself.
	/// Set records any other exception the same way. While the flag is set CGNGame skips its work
	/// and shows the message.
	/// </summary>
	public class CLHSThrowCommon : Exception
	{
		public static bool		s_ExceptionThrowed = false;
		public static string	s_ExceptionMessage = string.Empty;

		public CLHSThrowCommon( string message ) : base( message )
		{
			s_ExceptionThrowed = true;
			s_ExceptionMessage = message;
		}

		public static void Set( Exception e )
		{
			s_ExceptionThrowed = true;
			s_ExceptionMessage = ( e is CLHSThrowCommon ) ? e.Message : e.ToString();
			CLHSErrorManager.ShowMessage( CLHSErrorManager.EType.MSG_EXCEPTION, s_ExceptionMessage );
		}
	}

	/// <summary>
	/// Base of the game's error manager. The instance registers itself as s_ErrorManager; the static
	/// ShowMessage hands every message to its _ShowMessage and keeps it for the report file, which
	/// ReportMessageToFile appends to.
	/// </summary>
	public abstract class CLHSErrorManager
	{
		public enum EType
		{
			MSG_DEBUG,
			MSG_NORMAL,
			MSG_WARNING,
			MSG_ERROR,
			MSG_EXCEPTION,
		}

		public const string c_ReportFileName = "ErrorReport.txt";

		public static CLHSErrorManager	s_ErrorManager = null;

		private List< string >			m_Messages = new List< string >();

		protected CLHSErrorManager()
		{
			s_ErrorManager = this;
		}

		/// <summary>
		/// The format is applied only when arguments are given, so a plain message may hold braces.
		/// Without a registered manager the message is dropped.
		/// </summary>
		public static void ShowMessage( EType type, string format, params object[] args )
		{
			if( s_ErrorManager == null )
			{
				return;
			}
			string msg = ( args != null && args.Length > 0 ) ? string.Format( format, args ) : format;
			s_ErrorManager.m_Messages.Add( string.Format( "[{0}] {1}: {2}", DateTime.Now.ToString( "yyyy-MM-dd HH:mm:ss" ), type, msg ) );
			s_ErrorManager._ShowMessage( type, msg );
		}

		public virtual void ReportMessage()
		{
			ReportMessageToFile();
		}

		/// <summary>
		/// Appends the messages kept since the last report to the report file in the user data
		/// folder and forgets them.
		/// </summary>
		public void ReportMessageToFile()
		{
			if( m_Messages.Count == 0 )
			{
				return;
			}
			string dir = string.IsNullOrEmpty( CLHSSerializerBase.s_UserDataDir ) ? Application.persistentDataPath + "/" : CLHSSerializerBase.s_UserDataDir;
			Directory.CreateDirectory( dir );
			File.AppendAllLines( dir + c_ReportFileName, m_Messages );
			m_Messages.Clear();
		}

		protected abstract void _ShowMessage( EType type, string msg );
	}

	/// <summary>
	/// The game clock. Dates are taken s_DateTimeOffset hours back, so a game day (daily and weekly
	/// resets, the weekday event) starts at that hour instead of midnight.
	/// </summary>
	public static class CLHSTime
	{
		public static float		s_DateTimeOffset = 0f;
		public static float		s_FixedFrameRate = 30f;
		public static float		s_DeltaTime = 1f / 30f;

		public static DateTime GetCurrentDateTime()
		{
			return DateTime.Now.AddHours( -s_DateTimeOffset );
		}

		public static void Update()
		{
			s_DeltaTime = Time.deltaTime;
		}

		/// <summary>
		/// The engine's fixed step follows s_FixedFrameRate (10 for bots, 30 for players).
		/// </summary>
		public static void FixedUpdate()
		{
			Time.fixedDeltaTime = 1f / s_FixedFrameRate;
		}
	}

	public static class CLHSCommonDatum
	{
		/// <summary>
		/// The platform of a user ID is its prefix (GetUIDWithPlatform). PF_DEVICE is the ID this
		/// device makes for itself.
		/// </summary>
		public enum EPlatform
		{
			PF_DEVICE,
			PF_DUMMYBOT,
			PF_KAKAO,
		}

		private static readonly string[]	s_aPlatformPrefixes = { "DV", "DB", "KK" };
		private const string				c_UIDPrefsKey = "UID";

		/// <summary>
		/// The date from which the game no longer starts. None is held, so IsExpired is false.
		/// </summary>
		private static readonly DateTime?	s_ExpireDate = null;

		public static Rect				s_FullScreenRect;
		public static Texture2D			s_BlackTexture = null;
		public static float				s_ScreenRatio = 1f;
		public static string			s_UID = string.Empty;
		public static string			s_HardwareID = string.Empty;
		public static SystemLanguage	s_CurrentLanguage = SystemLanguage.English;
		public static bool				s_SimplefiedChinese = false;

		public static void SetupCommonDatum()
		{
			s_FullScreenRect = new Rect( 0, 0, Screen.width, Screen.height );
			s_ScreenRatio = (float)Screen.width / (float)Screen.height;
			s_BlackTexture = new Texture2D( 1, 1 );
			s_BlackTexture.SetPixel( 0, 0, Color.black );
			s_BlackTexture.Apply();
			s_HardwareID = SystemInfo.deviceUniqueIdentifier;
			MakeUID();
		}

		/// <summary>
		/// Takes the user ID kept from an earlier run, or makes the device's own ID and keeps it.
		/// </summary>
		public static void MakeUID()
		{
			string uid = PlayerPrefs.GetString( c_UIDPrefsKey, string.Empty );
			if( string.IsNullOrEmpty( uid ) )
			{
				uid = GetUIDWithPlatform( EPlatform.PF_DEVICE, SystemInfo.deviceUniqueIdentifier );
			}
			SetUID( uid );
		}

		/// <summary>
		/// The ID is kept across runs.
		/// </summary>
		public static void SetUID( string uid )
		{
			s_UID = uid;
			PlayerPrefs.SetString( c_UIDPrefsKey, uid );
			PlayerPrefs.Save();
		}

		public static string GetUIDWithPlatform( EPlatform platform, string id )
		{
			return string.Format( "{0}_{1}", s_aPlatformPrefixes[(int)platform], id );
		}

		/// <summary>
		/// An ID without a known prefix counts as a device ID.
		/// </summary>
		public static EPlatform GetPlatformFromUserID( string uid )
		{
			if( !string.IsNullOrEmpty( uid ) )
			{
				int sep = uid.IndexOf( '_' );
				if( sep > 0 )
				{
					int index = Array.IndexOf( s_aPlatformPrefixes, uid.Substring( 0, sep ) );
					if( index >= 0 )
					{
						return (EPlatform)index;
					}
				}
			}
			return EPlatform.PF_DEVICE;
		}

		/// <summary>
		/// MD5 of the UTF-8 bytes, as 32 lower-case hex digits.
		/// </summary>
		public static string ComputeMD5String( string data )
		{
			using( MD5 md5 = MD5.Create() )
			{
				byte[] hash = md5.ComputeHash( Encoding.UTF8.GetBytes( data ) );
				StringBuilder sb = new StringBuilder( hash.Length * 2 );
				for( int i = 0; i < hash.Length; i++ )
				{
					sb.Append( hash[i].ToString( "x2" ) );
				}
				return sb.ToString();
			}
		}

		/// <summary>
		/// True from the held expiry date on (game clock).
		/// </summary>
		public static bool IsExpired()
		{
			if( !s_ExpireDate.HasValue )
			{
				return false;
			}
			return CLHSTime.GetCurrentDateTime() >= s_ExpireDate.Value;
		}
	}

	public static class CLHSUtilFuncs
	{
		private static readonly DateTime	s_UnixEpoch = new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc );

		public static T LoadResource<T>( string path ) where T : UnityEngine.Object
		{
			return Resources.Load( path, typeof( T ) ) as T;
		}

		/// <summary>
		/// Parents child under parent keeping child's local position, rotation and scale (as laid out
		/// in its prefab) instead of its world placement.
		/// </summary>
		public static void AttachToParentWithoutTransformChange( GameObject parent, GameObject child )
		{
			Transform tr = child.transform;
			Vector3 pos = tr.localPosition;
			Quaternion rot = tr.localRotation;
			Vector3 scale = tr.localScale;
			tr.parent = ( parent != null ) ? parent.transform : null;
			tr.localPosition = pos;
			tr.localRotation = rot;
			tr.localScale = scale;
		}

		/// <summary>
		/// The first transform named name in the hierarchy under root (root included), depth first;
		/// null when there is none.
		/// </summary>
		public static Transform FindTransformRecursively( this Transform root, string name )
		{
			if( root.name == name )
			{
				return root;
			}
			for( int i = 0; i < root.childCount; i++ )
			{
				Transform found = FindTransformRecursively( root.GetChild( i ), name );
				if( found != null )
				{
					return found;
				}
			}
			return null;
		}

		public static void DestroyGameObject( ref GameObject gobj )
		{
			if( gobj != null )
			{
				UnityEngine.Object.Destroy( gobj );
			}
			gobj = null;
		}

		public static bool IsSameDay( DateTime a, DateTime b )
		{
			return a.Date == b.Date;
		}

		/// <summary>
		/// Weeks run Sunday to Saturday (callers shift both dates by a day for Monday weeks).
		/// </summary>
		public static bool IsSameWeek( DateTime a, DateTime b )
		{
			return a.Date.AddDays( -(int)a.DayOfWeek ) == b.Date.AddDays( -(int)b.DayOfWeek );
		}

		/// <summary>
		/// Seconds since 1970-01-01 UTC of a game-clock date (CLHSTime); the inverse of
		/// GetDateTimeFromUnixTimestamp.
		/// </summary>
		public static long GetUnixTimestampFromDateTime( DateTime date )
		{
			DateTime real = date.AddHours( CLHSTime.s_DateTimeOffset );
			return (long)Math.Floor( ( real.ToUniversalTime() - s_UnixEpoch ).TotalSeconds );
		}

		/// <summary>
		/// The game-clock date (CLHSTime) of a unix timestamp given as text.
		/// </summary>
		public static DateTime GetDateTimeFromUnixTimestamp( string timestamp )
		{
			long seconds = long.Parse( timestamp, System.Globalization.CultureInfo.InvariantCulture );
			return s_UnixEpoch.AddSeconds( seconds ).ToLocalTime().AddHours( -CLHSTime.s_DateTimeOffset );
		}

		/// <summary>
		/// How long ago date was, as a count and a string-table key: under a minute 0 and "justnow",
		/// then minutes "minago", hours "hourago" or days "dayago".
		/// </summary>
		public static void MakeTimeSpanString( out int count, out string key, DateTime date )
		{
			TimeSpan span = CLHSTime.GetCurrentDateTime() - date;
			if( span.TotalMinutes < 1 )
			{
				count = 0;
				key = "justnow";
			}
			else if( span.TotalHours < 1 )
			{
				count = (int)span.TotalMinutes;
				key = "minago";
			}
			else if( span.TotalDays < 1 )
			{
				count = (int)span.TotalHours;
				key = "hourago";
			}
			else
			{
				count = (int)span.TotalDays;
				key = "dayago";
			}
		}

		/// <summary>
		/// Copies a file shipped in the game data folder (CLHSSerializerBase.s_GameDataDir) to a real
		/// file at dest.
		/// </summary>
		public static void CopyGameData2File( string gamedatapath, string dest )
		{
			string src = CLHSSerializerBase.s_GameDataDir + gamedatapath;
			Directory.CreateDirectory( Path.GetDirectoryName( Path.GetFullPath( dest ) ) );
			File.Copy( src, dest, true );
		}
	}

	public static class CLHSInputManager
	{
		private static bool		s_EscapeUpedNewly = false;

		/// <summary>
		/// Reads this frame's global keys (the back key is Escape).
		/// </summary>
		public static void UpdateGlobalInput()
		{
			s_EscapeUpedNewly = Input.GetKeyUp( KeyCode.Escape );
		}

		public static bool IsEscapeUpedNewly()
		{
			return s_EscapeUpedNewly;
		}
	}
}
