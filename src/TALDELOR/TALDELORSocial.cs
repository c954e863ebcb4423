using System;
using System.Collections.Generic;

namespace TALDELOR
{
	/// <summary>
	/// A social platform account (Kakao): who is signed in, the friend list, and when each friend
	/// was last invited or sent a gift (kept in the save data).
	/// </summary>
	public abstract class CLHSSocialBase
	{
		/// <summary>
		/// Where a request goes. The value is also the number of days between two gifts to the same
		/// friend that IsFriendGiftable takes (1: one gift a day over KakaoTalk).
		/// </summary>
		public enum ETarget
		{
			TARGET_KAKAOTALK = 1,
		}

		public class CFriendInfo
		{
			public string	m_RawSocialID = string.Empty;
			/// <summary>
			/// The game's id of the friend (platform and raw id).
			/// </summary>
			public string	m_ID = string.Empty;
			public string	m_OtherID = string.Empty;
			public string	m_Nickname = string.Empty;
			public string	m_PortraitURL = string.Empty;
			public bool		m_UsingThisApp = false;
		}

		/// <summary>
		/// Set when the platform changes the game's user id at once on sign-in.
		/// </summary>
		public static bool							s_ImmediateChangeID = false;
		public static Dictionary< string, DateTime >	s_FriendInviteRequests = new Dictionary< string, DateTime >();
		public static Dictionary< string, DateTime >	s_FriendGiftRequests = new Dictionary< string, DateTime >();

		/// <summary>
		/// The platform failed to start and is not used.
		/// </summary>
		public bool							m_NotUsable = false;
		public bool							m_Logined = false;
		public string						m_RawSocialID = string.Empty;
		public string						m_OtherID = string.Empty;
		public string						m_Nickname = string.Empty;
		public string						m_PicURL = string.Empty;
		public List< CFriendInfo >			m_Friends = null;

		/// <summary>
		/// The friend with the raw social id, or null.
		/// </summary>
		public CFriendInfo GetFriend( string rawsocialid )
		{
			if( m_Friends == null )
			{
				return null;
			}
			foreach( CFriendInfo friend in m_Friends )
			{
				if( friend.m_RawSocialID == rawsocialid )
				{
					return friend;
				}
			}
			return null;
		}

		public void SetInviteReqInfo( string friendid, DateTime time )
		{
			s_FriendInviteRequests[ friendid ] = time;
		}

		public void SetGiftReqInfo( string friendid, DateTime time )
		{
			s_FriendGiftRequests[ friendid ] = time;
		}
	}
}

namespace TALDELOR.TALDELORSnsPlatform
{
}
