using UnityEngine;
using System;
using System.Collections.Generic;

namespace TALDELOR
{
	/// <summary>
	/// A mail in the player's mailbox: from the admin (sender index 0, a global mail whose id is
	/// its MID) or from a player. The list is kept in s_Mails and saved with CLoadSaver.
	/// </summary>
	public class CLHSMail
	{
		/// <summary>
		/// Saves and loads s_Mails to a file of the user's data.
		/// </summary>
		public class CLoadSaver : ILHSSerializable
		{
			private static byte[]	s_FileHeader = new byte[]{ 0x4d, 0x41, 0x49, 0x4c }; // MAIL

			/// <summary>
			/// Replaces s_Mails with the file's mails; a missing file leaves the list empty.
			/// </summary>
			public static bool Load( string name )
			{
				s_Mails.Clear();
				if( !CLHSLoadProcessor.Load( s_FileHeader, name, new CLoadSaver(), true ) )
				{
					s_Mails.Clear();
					if( !CLHSLoadProcessor.s_FileNotExists )
					{
						throw new CLHSThrowCommon( string.Format( "Mail {0} load failed.", name ) );
					}
					return false;
				}
				return true;
			}

			public static bool Save( string name )
			{
				return CLHSSaveProcessor.Save( s_FileHeader, 1, name, new CLoadSaver(), true );
			}

			public string GetFullFileName( string name )
			{
				return string.Format( "SAVE/{0}", name );
			}

			public bool _Serialize_DontCall_( CLHSSerializerBase ser )
			{
				int count = s_Mails.Count;
				ser.Add( ref count );

				for( int i = 0 ; i < count ; ++i )
				{
					CLHSMail mail = ser.m_IsLoading ? new CLHSMail() : s_Mails[ i ];

					ser.Add( ref mail.m_MailID ).Add( ref mail.m_SenderUserIndex );
					ser.Add( ref mail.m_SenderNickname ).Add( ref mail.m_SenderNickFont );
					ser.SerialDateTimeFast( ref mail.m_Date );
					ser.Add( ref mail.m_Message ).Add( ref mail.m_CustomMessage );

					// -1 parameters stands for none (null).
					int numparams = ( mail.m_Parameters == null ) ? -1 : mail.m_Parameters.Length;
					ser.Add( ref numparams );
					if( ser.m_IsLoading )
					{
						mail.m_Parameters = ( numparams < 0 ) ? null : new string[ numparams ];
					}
					for( int j = 0 ; j < numparams ; ++j )
					{
						ser.Add( ref mail.m_Parameters[ j ] );
					}

					ser.Add( ref mail.m_Image1.m_URL ).Add( ref mail.m_Image2.m_URL );

					if( ser.m_IsLoading )
					{
						mail.CheckURLAndSpriteAtlas();
						s_Mails.Add( mail );
					}
				}
				return true;
			}
		}

		/// <summary>
		/// An image URL starting with this names a sprite instead: "atlas:" atlas path, sprite
		/// name and optionally the width/height ratio, separated by commas.
		/// </summary>
		public const string				c_AtlasURLPrefix = "atlas:";

		public static List< CLHSMail >	s_Mails = new List< CLHSMail >();
		/// <summary>
		/// The global mails (MIDs) whose reward has been taken; they are not listed again.
		/// </summary>
		public static List< int >		s_RewardedGlobalMails = new List< int >();

		public long				m_MailID = 0;
		public long				m_SenderUserIndex = 0;
		public string			m_SenderNickname = string.Empty;
		public string			m_SenderNickFont = string.Empty;
		public DateTime			m_Date = DateTime.MinValue;
		/// <summary>
		/// Out-string key of the text; m_CustomMessage, when set, is shown instead.
		/// </summary>
		public string			m_Message = string.Empty;
		public string			m_CustomMessage = string.Empty;
		public string[]			m_Parameters = null;

		public CLHSURLImage		m_Image1 = new CLHSURLImage();
		public CLHSURLImage		m_Image2 = new CLHSURLImage();

		public string			m_Sprite1AtlasName = string.Empty;
		public string			m_Sprite1Name = string.Empty;
		public float			m_Sprite1Ratio = 1.0f;
		public UIAtlas			m_Sprite1Atlas = null;
		public string			m_Sprite2AtlasName = string.Empty;
		public string			m_Sprite2Name = string.Empty;
		public float			m_Sprite2Ratio = 1.0f;
		public UIAtlas			m_Sprite2Atlas = null;

		public static bool IsRewarded( int mid )
		{
			return s_RewardedGlobalMails.Contains( mid );
		}

		public static void AddRewarded( int mid )
		{
			if( !s_RewardedGlobalMails.Contains( mid ) )
			{
				s_RewardedGlobalMails.Add( mid );
			}
		}

		/// <summary>
		/// Adds a mail unless the same mail (same id from the admin, or same id from a player) is
		/// already in the list.
		/// </summary>
		public static void AddMail( CLHSMail mail )
		{
			foreach( CLHSMail one in s_Mails )
			{
				if( one.m_MailID == mail.m_MailID && ( one.m_SenderUserIndex == 0 ) == ( mail.m_SenderUserIndex == 0 ) )
				{
					return;
				}
			}
			s_Mails.Add( mail );
		}

		/// <summary>
		/// The global (admin) mail of the MID, or null.
		/// </summary>
		public static CLHSMail GetMail( int mid )
		{
			foreach( CLHSMail mail in s_Mails )
			{
				if( mail.m_SenderUserIndex == 0 && mail.m_MailID == mid )
				{
					return mail;
				}
			}
			return null;
		}

		/// <summary>
		/// Looks at both image URLs: an atlas URL sets the sprite fields (and loads the atlas), any
		/// other URL is queued for loading by the URL image manager.
		/// </summary>
		public void CheckURLAndSpriteAtlas()
		{
			CheckOneURL( m_Image1, ref m_Sprite1AtlasName, ref m_Sprite1Name, ref m_Sprite1Ratio, ref m_Sprite1Atlas );
			CheckOneURL( m_Image2, ref m_Sprite2AtlasName, ref m_Sprite2Name, ref m_Sprite2Ratio, ref m_Sprite2Atlas );
		}

		private static void CheckOneURL( CLHSURLImage image, ref string atlasname, ref string spritename, ref float ratio, ref UIAtlas atlas )
		{
			atlasname = string.Empty;
			spritename = string.Empty;
			ratio = 1.0f;
			atlas = null;

			if( string.IsNullOrEmpty( image.m_URL ) )
			{
				image.m_URL = string.Empty;
				return;
			}

			if( !image.m_URL.StartsWith( c_AtlasURLPrefix ) )
			{
				if( image.m_Texture == null && CLHSURLImageManager.s_Singleton.m_Value != null )
				{
					CLHSURLImageManager.s_Singleton.m_Value.AddToQueue( image );
				}
				return;
			}

			string[] parts = image.m_URL.Substring( c_AtlasURLPrefix.Length ).Split( ',' );
			if( parts.Length < 2 )
			{
				return;
			}

			GameObject atlasobj = CLHSUtilFuncs.LoadResource< GameObject >( parts[ 0 ] );
			atlas = ( atlasobj != null ) ? atlasobj.GetComponent< UIAtlas >() : null;
			if( atlas == null )
			{
				return;
			}

			atlasname = parts[ 0 ];
			spritename = parts[ 1 ];
			if( parts.Length > 2 )
			{
				float value;
				if( float.TryParse( parts[ 2 ], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value ) && value > 0.0f )
				{
					ratio = value;
				}
			}
		}
	}
}
