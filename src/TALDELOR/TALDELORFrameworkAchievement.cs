using System;
using System.Collections.Generic;

namespace TALDELOR
{
	/// <summary>
	/// An achievement: reached when CheckAchievement accepts a game event. Each reach adds one
	/// award, given at once (m_ImmediatlyAward) or kept in m_RemainedAwardCount until the player
	/// claims it. A daily achievement can be reached once a day.
	/// </summary>
	public abstract class CLHSAchievementBase
	{
		public enum EResetReachedType
		{
			TYPE_NONE,
			TYPE_DAY,
		}

		public class CData
		{
			/// <summary>
			/// Reaches since the last reset (daily achievements reset it each day).
			/// </summary>
			public int			m_TargetReachedCount = 0;
			public int			m_RemainedAwardCount = 0;
			public int			m_TotalReachedCount = 0;
			public DateTime		m_LastReachedTime = DateTime.MinValue;

			public void CopyFrom( CData src )
			{
				m_TargetReachedCount = src.m_TargetReachedCount;
				m_RemainedAwardCount = src.m_RemainedAwardCount;
				m_TotalReachedCount = src.m_TotalReachedCount;
				m_LastReachedTime = src.m_LastReachedTime;
			}

			public bool IsSame( CData other )
			{
				return m_TargetReachedCount == other.m_TargetReachedCount &&
					   m_RemainedAwardCount == other.m_RemainedAwardCount &&
					   m_TotalReachedCount == other.m_TotalReachedCount &&
					   m_LastReachedTime == other.m_LastReachedTime;
			}
		}

		public CLHSAchievementManager	m_Owner;
		public string					m_Name;
		public string					m_Title;
		public int						m_TargetScore = 0;
		public bool						m_ImmediatlyAward = true;
		public EResetReachedType		m_ResetReachedType = EResetReachedType.TYPE_NONE;

		public CData					m_CurrentData = new CData();
		/// <summary>
		/// The data before the last CheckAchievement of the manager (or the last ApplyChanges).
		/// </summary>
		public CData					m_OldData = new CData();
		/// <summary>
		/// Set by CheckChanged: the data differs from what ApplyChanges last took.
		/// </summary>
		public bool						m_Changed = false;

		private CData					m_AppliedData = new CData();

		public CLHSAchievementBase( CLHSAchievementManager aman, string name, string title )
		{
			m_Owner = aman;
			m_Name = name;
			m_Title = title;
		}

		/// <summary>
		/// True when the event (code and its parameters) reaches the target.
		/// </summary>
		public virtual bool CheckAchievement( int code, List< object > parameters )
		{
			return false;
		}

		public virtual int GetCurrentProgress()
		{
			return 0;
		}

		protected abstract void _GiveAllAwards();

		/// <summary>
		/// False once reached (for a daily achievement: reached today).
		/// </summary>
		public bool IsTargetReachable()
		{
			return m_CurrentData.m_TargetReachedCount == 0;
		}

		/// <summary>
		/// A daily achievement last reached on an earlier day can be reached again.
		/// </summary>
		public void CheckResetReached()
		{
			if( m_ResetReachedType != EResetReachedType.TYPE_DAY || m_CurrentData.m_TargetReachedCount == 0 )
			{
				return;
			}

			if( !CLHSUtilFuncs.IsSameDay( m_CurrentData.m_LastReachedTime, CLHSTime.GetCurrentDateTime() ) )
			{
				m_CurrentData.m_TargetReachedCount = 0;
			}
		}

		/// <summary>
		/// Counts a reach and its award; an immediate achievement gives its awards at once.
		/// </summary>
		public void TargetReached()
		{
			m_CurrentData.m_TargetReachedCount++;
			m_CurrentData.m_TotalReachedCount++;
			m_CurrentData.m_RemainedAwardCount++;
			m_CurrentData.m_LastReachedTime = CLHSTime.GetCurrentDateTime();

			if( m_ImmediatlyAward )
			{
				_GiveAllAwards();
				m_CurrentData.m_RemainedAwardCount = 0;
			}
		}

		public void CheckChanged()
		{
			m_Changed = !m_CurrentData.IsSame( m_AppliedData );
		}

		/// <summary>
		/// The current data is taken as saved (sent or loaded): nothing is changed any more.
		/// </summary>
		public void ApplyChanges()
		{
			m_AppliedData.CopyFrom( m_CurrentData );
			m_OldData.CopyFrom( m_CurrentData );
			m_Changed = false;
		}

		/// <summary>
		/// Writes the current data as 5 ints from offset: reached count, remaining awards, total
		/// reached count, last reach date (yyyyMMdd, 0 for never) and time (HHmmss).
		/// </summary>
		public void ExportToIntArray( int[] arr, int offset = 0 )
		{
			CData data = m_CurrentData;
			arr[ offset + 0 ] = data.m_TargetReachedCount;
			arr[ offset + 1 ] = data.m_RemainedAwardCount;
			arr[ offset + 2 ] = data.m_TotalReachedCount;
			if( data.m_LastReachedTime == DateTime.MinValue )
			{
				arr[ offset + 3 ] = 0;
				arr[ offset + 4 ] = 0;
			}
			else
			{
				DateTime t = data.m_LastReachedTime;
				arr[ offset + 3 ] = t.Year * 10000 + t.Month * 100 + t.Day;
				arr[ offset + 4 ] = t.Hour * 10000 + t.Minute * 100 + t.Second;
			}
		}

		public void ImportFromIntArray( int[] arr, int offset = 0 )
		{
			CData data = m_CurrentData;
			data.m_TargetReachedCount = arr[ offset + 0 ];
			data.m_RemainedAwardCount = arr[ offset + 1 ];
			data.m_TotalReachedCount = arr[ offset + 2 ];
			int ymd = arr[ offset + 3 ];
			int hms = arr[ offset + 4 ];
			if( ymd <= 0 )
			{
				data.m_LastReachedTime = DateTime.MinValue;
			}
			else
			{
				data.m_LastReachedTime = new DateTime( ymd / 10000, ( ymd / 100 ) % 100, ymd % 100, hms / 10000, ( hms / 100 ) % 100, hms % 100 );
			}
		}
	}

	public class CLHSAchievementManager
	{
		public List< CLHSAchievementBase >		m_Achievements = new List< CLHSAchievementBase >();

		public CLHSAchievementManager( string name )
		{
		}

		public void Clear()
		{
			m_Achievements.Clear();
		}

		public void AddAchievement( CLHSAchievementBase achievement )
		{
			m_Achievements.Add( achievement );
		}

		public CLHSAchievementBase GetAchievement( string name )
		{
			foreach( CLHSAchievementBase achievement in m_Achievements )
			{
				if( achievement.m_Name == name )
				{
					return achievement;
				}
			}
			return null;
		}

		/// <summary>
		/// Gives a game event to every achievement still reachable; each one that accepts it is
		/// reached. m_OldData of each keeps the data from before.
		/// </summary>
		public void CheckAchievement( int code, params object[] parameters )
		{
			List< object > paramlist = new List< object >( parameters );

			foreach( CLHSAchievementBase achievement in m_Achievements )
			{
				achievement.m_OldData.CopyFrom( achievement.m_CurrentData );

				if( !achievement.IsTargetReachable() )
				{
					continue;
				}

				if( achievement.CheckAchievement( code, paramlist ) )
				{
					achievement.TargetReached();
				}
			}
		}
	}
}
