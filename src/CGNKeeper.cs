using UnityEngine;
using TALDELOR;

/// <summary>
/// A team's player on the pitch: he kicks on his team's turn and keeps the goal on the other team's.
/// The 3D character comes from CGNCharacter; the keeping is the fixed-point body (m_KeeperBody) that
/// CGNComputing moves. A keeper without a 3D character (the virtual server's) only computes.
/// </summary>
public class CGNKeeper : CGNCharacter
{
	public enum EStatus
	{
		STATUS_STAND	= 0,
		STATUS_DEFENCE,
		STATUS_CATCH,
		STATUS_STUN,
	}

	/// <summary>
	/// The keeper's body in the keeper's plane (z = c_KeeperZ): m_Position.x is where he stands,
	/// m_Position.y how high he has jumped. He reaches the ball when it passes within his reach of
	/// the line from his knees to the top of his head.
	/// </summary>
	public class CKeeperBody
	{
		public CGNKeeper m_Keeper;
		public StrTALDELORFixedVector2 m_Position = StrTALDELORFixedVector2.zero;
		public StrTALDELORFixedPoint m_Height;
		public StrTALDELORFixedPoint m_Reach;
		public StrTALDELORFixedPoint m_RunSpeed;
		public StrTALDELORFixedPoint m_JumpSpeed;
		public bool m_Moving;

		public CKeeperBody(CGNKeeper keeper)
		{
			m_Keeper = keeper;
		}

		/// <summary>
		/// Moves the body dt toward the defence target once the defence has started: sideways at the
		/// run speed, up at the jump speed. With updateobject the 3D character follows at once.
		/// </summary>
		public void Update(StrTALDELORFixedPoint dt, bool updateobject)
		{
			m_Moving = false;
			if (m_Keeper.m_AutoDefenceStarted && m_Keeper.m_Status == EStatus.STATUS_DEFENCE)
			{
				StrTALDELORFixedPoint wantx = CGNComputing.Clamp(m_Keeper.m_DefenceTarget.x, StrTALDELORFixedPoint.s_Zero - CGNComputing.c_GoalHalfWidth, CGNComputing.c_GoalHalfWidth);
				// The hands go to the target, so the feet leave the ground only for a target above
				// his stretched arms.
				StrTALDELORFixedPoint wanty = m_Keeper.m_DefenceTarget.y - m_Height;
				if (wanty < StrTALDELORFixedPoint.s_Zero)
				{
					wanty = StrTALDELORFixedPoint.s_Zero;
				}
				StrTALDELORFixedPoint x = MoveToward(m_Position.x, wantx, m_RunSpeed * dt);
				StrTALDELORFixedPoint y = MoveToward(m_Position.y, wanty, m_JumpSpeed * dt);
				m_Moving = (x != m_Position.x || y != m_Position.y);
				m_Position.x = x;
				m_Position.y = y;
			}
			if (updateobject)
			{
				m_Keeper.UpdateKeeper3DObject();
			}
		}

		public bool IsInReach(StrTALDELORFixedPoint ballx, StrTALDELORFixedPoint bally, StrTALDELORFixedPoint ballradius)
		{
			StrTALDELORFixedPoint bottom = m_Position.y + m_Height * c_KneeFactor;
			StrTALDELORFixedPoint top = m_Position.y + m_Height;
			StrTALDELORFixedPoint dy = StrTALDELORFixedPoint.s_Zero;
			if (bally < bottom)
			{
				dy = bottom - bally;
			}
			else if (bally > top)
			{
				dy = bally - top;
			}
			StrTALDELORFixedPoint dx = ballx - m_Position.x;
			StrTALDELORFixedPoint reach = m_Reach + ballradius;
			return dx * dx + dy * dy <= reach * reach;
		}

		private static StrTALDELORFixedPoint MoveToward(StrTALDELORFixedPoint from, StrTALDELORFixedPoint to, StrTALDELORFixedPoint step)
		{
			if (from < to)
			{
				return (from + step < to) ? from + step : to;
			}
			return (from - step > to) ? from - step : to;
		}
	}

	public static readonly StrTALDELORFixedPoint c_KeeperZ = new StrTALDELORFixedPoint(-0.5f);
	/// <summary>Height of a keeper of scale 1 (CGNCharacter.GetHeight).</summary>
	public static readonly StrTALDELORFixedPoint c_BaseHeight = new StrTALDELORFixedPoint(1.15f);
	public static readonly StrTALDELORFixedPoint c_BaseArmLength = new StrTALDELORFixedPoint(0.55f);
	public static readonly StrTALDELORFixedPoint c_BaseHandRadius = new StrTALDELORFixedPoint(0.12f);
	public static readonly StrTALDELORFixedPoint c_KneeFactor = new StrTALDELORFixedPoint(0.25f);

	public CGNTeam m_Owner;
	public EStatus m_Status = EStatus.STATUS_STAND;
	public StrTALDELORFixedPoint m_Scale = StrTALDELORFixedPoint.s_One;
	/// <summary>Arm and hand factors, 1 unless the magic hand buff changes them (ChangeKeeperArmAndHand).</summary>
	public StrTALDELORFixedPoint m_ArmLengthFactor = StrTALDELORFixedPoint.s_One;
	public StrTALDELORFixedPoint m_HandRadFactor = StrTALDELORFixedPoint.s_One;
	public CKeeperBody m_KeeperBody;

	/// <summary>
	/// The defence of the current kick: the point in the keeper's plane he goes for, the ball
	/// velocity he saw when he chose it, and the kick time he starts at (negative: no defence yet).
	/// m_AutoDefenceStarted is set when the computing reaches that time and he starts moving.
	/// </summary>
	public StrTALDELORFixedVector2 m_DefenceTarget = StrTALDELORFixedVector2.zero;
	public StrTALDELORFixedVector3 m_PredictedBallVelocity = StrTALDELORFixedVector3.zero;
	public StrTALDELORFixedPoint m_DefenceStartTime = StrTALDELORFixedPoint.s_Zero - StrTALDELORFixedPoint.s_One;
	public bool m_AutoDefenceStarted;

	public CGNKeeper(CGNTeam owner) : base()
	{
		m_Owner = owner;
		m_KeeperBody = new CKeeperBody(this);
	}

	/// <summary>
	/// The keeper's scale is his team's keeper scale stat; the 3D character, if any, takes it.
	/// </summary>
	public void InitScaleWithTeamData()
	{
		m_Scale = m_Owner.m_Stat.m_CurrentData.m_KeeperScale;
		if (m_Scale <= StrTALDELORFixedPoint.s_Zero)
		{
			m_Scale = StrTALDELORFixedPoint.s_One;
		}
		if (m_BodyGameObject != null)
		{
			SetScale(m_Scale);
		}
	}

	/// <summary>
	/// Builds the body's size, reach and speeds from the scale, the arm and hand factors and the
	/// team's keeper stats; the catch booster buff speeds him up by the booster's factor. Where the
	/// body stands is kept.
	/// </summary>
	public void InitPhysics()
	{
		CGNTeamStat stat = m_Owner.m_Stat;
		m_KeeperBody.m_Height = c_BaseHeight * m_Scale;
		m_KeeperBody.m_Reach = (c_BaseArmLength * m_ArmLengthFactor + c_BaseHandRadius * m_HandRadFactor) * m_Scale;
		m_KeeperBody.m_RunSpeed = stat.m_CurrentData.m_KeeperRunSpeed;
		m_KeeperBody.m_JumpSpeed = stat.m_CurrentData.m_KeeperJumpSpeed;
		if (stat.m_BuffManager.IsBuffOn(CGNBuffBase.EType.BUFF_CATCHBOOSTER))
		{
			StrTALDELORFixedPoint factor = CGNComputing.FromInt(CGNGameSetting.s_BuffKickBoosterMul) / CGNComputing.FromInt(CGNGameSetting.s_BuffKickBoosterDiv);
			m_KeeperBody.m_RunSpeed = m_KeeperBody.m_RunSpeed * factor;
			m_KeeperBody.m_JumpSpeed = m_KeeperBody.m_JumpSpeed * factor;
		}
	}

	/// <summary>
	/// Starts the effects shown on the body again. None is active at the start of a match (buffs
	/// and their effects were cleared), so the list is emptied.
	/// </summary>
	public void InitBodyEffects()
	{
		ClearBodyEffects();
	}

	public void ClearDefence()
	{
		m_DefenceTarget = StrTALDELORFixedVector2.zero;
		m_PredictedBallVelocity = StrTALDELORFixedVector3.zero;
		m_DefenceStartTime = StrTALDELORFixedPoint.s_Zero - StrTALDELORFixedPoint.s_One;
		m_AutoDefenceStarted = false;
	}

	/// <summary>
	/// Back to the middle of the goal, standing, for a new computation of the kick.
	/// </summary>
	public void ResetKeeperBody()
	{
		m_KeeperBody.m_Position = StrTALDELORFixedVector2.zero;
		m_KeeperBody.m_Moving = false;
		m_AutoDefenceStarted = false;
		m_Status = EStatus.STATUS_STAND;
	}

	public void StartDefence()
	{
		m_AutoDefenceStarted = true;
		m_Status = EStatus.STATUS_DEFENCE;
	}

	public void BallCaught()
	{
		m_Status = EStatus.STATUS_CATCH;
	}

	public void BallPassed()
	{
		m_Status = EStatus.STATUS_STUN;
	}

	/// <summary>
	/// Puts the 3D character where the body is and gives the animator the body's motion. A keeper
	/// without a character has nothing to update.
	/// </summary>
	public void UpdateKeeper3DObject()
	{
		if (m_BodyGameObject == null)
		{
			return;
		}
		m_BodyGameObject.transform.position = new Vector3((float)(double)m_KeeperBody.m_Position.x, (float)(double)m_KeeperBody.m_Position.y, (float)(double)c_KeeperZ);
		if (m_Animator != null)
		{
			m_Animator.SetBool(m_AnimParamID_Moving, m_KeeperBody.m_Moving);
			m_Animator.SetBool(m_AnimParamID_Jumping, m_KeeperBody.m_Position.y > StrTALDELORFixedPoint.s_Zero);
			m_Animator.SetBool(m_AnimParamID_Grapped, m_Status == EStatus.STATUS_CATCH);
		}
	}

	public void SetActive(bool data)
	{
		if (m_MasterGameObject != null)
		{
			m_MasterGameObject.SetActive(data);
		}
		if (m_Shadow != null)
		{
			if (data)
			{
				m_Shadow.Show();
			}
			else
			{
				m_Shadow.Hide();
			}
		}
	}
}
