using System;
using TALDELOR;

/// <summary>
/// The computation of one kick, in fixed point so that the stage and the (virtual) server reach the
/// same result from the same inputs. The goal line is z = 0 with the goal between x = -c_GoalHalfWidth
/// and +c_GoalHalfWidth, up to y = c_GoalHeight; the ball starts on the penalty spot at z = c_KickZ and
/// flies toward +z; the keeper stands on z = CGNKeeper.c_KeeperZ. A kick ends as a goal (the ball
/// crosses the goal line inside the goal), a catch (the ball passes the keeper within his reach) or a
/// miss (the ball crosses the goal line outside the goal, or stops before it).
/// </summary>
public class CGNComputing
{
	/// <summary>
	/// The state of the kick. The server sends these values as ints (round results, stage info), so
	/// the order must not change.
	/// </summary>
	public enum EStatus
	{
		STATUS_NONE		= 0,
		STATUS_PLAYING	= 1,
		STATUS_GOAL		= 2,
		STATUS_CATCH	= 3,
		STATUS_MISS		= 4,
	}

	public class CBall
	{
		public StrTALDELORFixedVector3 m_Position;
		public StrTALDELORFixedVector3 m_Velocity;
	}

	public static readonly StrTALDELORFixedPoint c_StepTime = new StrTALDELORFixedPoint(1.0f / 60.0f);
	public static readonly StrTALDELORFixedPoint c_MaxTime = new StrTALDELORFixedPoint(5.0f);
	public static readonly StrTALDELORFixedPoint c_Gravity = new StrTALDELORFixedPoint(9.8f);
	public static readonly StrTALDELORFixedPoint c_BallRadius = new StrTALDELORFixedPoint(0.11f);
	public static readonly StrTALDELORFixedPoint c_KickZ = new StrTALDELORFixedPoint(-11.0f);
	public static readonly StrTALDELORFixedPoint c_GoalHalfWidth = new StrTALDELORFixedPoint(3.66f);
	public static readonly StrTALDELORFixedPoint c_GoalHeight = new StrTALDELORFixedPoint(2.44f);
	/// <summary>Part of the vertical speed kept when the ball bounces on the ground.</summary>
	public static readonly StrTALDELORFixedPoint c_BounceFactor = new StrTALDELORFixedPoint(0.5f);

	public CBall m_Ball = new CBall();
	public CGNKeeper m_CurrentKicker;
	public CGNKeeper m_CurrentKeeper;
	public EStatus m_Status = EStatus.STATUS_NONE;
	public StrTALDELORFixedPoint m_TotalComputingTime = StrTALDELORFixedPoint.s_Zero;
	/// <summary>The kick speed before the kick booster buff.</summary>
	public StrTALDELORFixedPoint m_NonBuffKickSpeed = StrTALDELORFixedPoint.s_Zero;

	public void Init(CGNTeam kicker, CGNTeam keeper, bool clearinputs)
	{
		Init(kicker.m_Keeper, keeper.m_Keeper, clearinputs);
	}

	/// <summary>
	/// Puts the ball on the penalty spot and the keeper on his line (his body built from his stats
	/// and buffs as they are now), time 0, and starts playing. The kick (ball velocity, non-buff
	/// speed) and the keeper's defence inputs are cleared only when clearinputs is set; otherwise
	/// the caller sets them again after this call.
	/// </summary>
	public void Init(CGNKeeper kicker, CGNKeeper keeper, bool clearinputs)
	{
		m_CurrentKicker = kicker;
		m_CurrentKeeper = keeper;
		m_TotalComputingTime = StrTALDELORFixedPoint.s_Zero;
		m_Ball.m_Position = GetKickPoint();
		if (clearinputs)
		{
			m_Ball.m_Velocity = StrTALDELORFixedVector3.zero;
			keeper.ClearDefence();
		}
		keeper.InitPhysics();
		keeper.ResetKeeperBody();
		m_Status = EStatus.STATUS_PLAYING;
	}

	public static StrTALDELORFixedVector3 GetKickPoint()
	{
		StrTALDELORFixedVector3 point = StrTALDELORFixedVector3.zero;
		point.y = c_BallRadius;
		point.z = c_KickZ;
		return point;
	}

	/// <summary>
	/// Runs the kick in fixed steps (c_StepTime) up to the step nearest untiltime, or until it
	/// ends; the steps are the same whoever computes, so the results are too. With updateobjects the
	/// keeper's 3D object follows the computed body afterwards (the stage's computing; the server's
	/// has none).
	/// </summary>
	public void Simulate(StrTALDELORFixedPoint untiltime, bool updateobjects)
	{
		StrTALDELORFixedPoint halfstep = c_StepTime / FromInt(2);
		while (m_Status == EStatus.STATUS_PLAYING && m_TotalComputingTime + halfstep < untiltime)
		{
			Step();
		}
		if (updateobjects && m_CurrentKeeper != null)
		{
			m_CurrentKeeper.UpdateKeeper3DObject();
		}
	}

	/// <summary>
	/// Runs the kick to its end (the server's computation) and returns how it ended.
	/// </summary>
	public EStatus SimulateToEnd()
	{
		Simulate(c_MaxTime + c_StepTime, false);
		return m_Status;
	}

	private void Step()
	{
		StrTALDELORFixedPoint dt = c_StepTime;
		CGNKeeper keeper = m_CurrentKeeper;

		// The keeper starts moving at his defence time, toward the target given with it.
		if (!keeper.m_AutoDefenceStarted && keeper.m_DefenceStartTime >= StrTALDELORFixedPoint.s_Zero &&
		    m_TotalComputingTime >= keeper.m_DefenceStartTime)
		{
			keeper.StartDefence();
		}
		keeper.m_KeeperBody.Update(dt, false);

		StrTALDELORFixedVector3 prev = m_Ball.m_Position;
		StrTALDELORFixedVector3 pos = prev;
		pos.x = pos.x + m_Ball.m_Velocity.x * dt;
		pos.y = pos.y + m_Ball.m_Velocity.y * dt;
		pos.z = pos.z + m_Ball.m_Velocity.z * dt;
		m_Ball.m_Velocity.y = m_Ball.m_Velocity.y - c_Gravity * dt;
		if (pos.y < c_BallRadius && m_Ball.m_Velocity.y < StrTALDELORFixedPoint.s_Zero)
		{
			pos.y = c_BallRadius;
			m_Ball.m_Velocity.y = StrTALDELORFixedPoint.s_Zero - m_Ball.m_Velocity.y * c_BounceFactor;
		}
		m_Ball.m_Position = pos;
		m_TotalComputingTime = m_TotalComputingTime + dt;

		// The keeper's plane is checked before the goal line, because he stands in front of it.
		if (prev.z < CGNKeeper.c_KeeperZ && pos.z >= CGNKeeper.c_KeeperZ)
		{
			if (keeper.m_KeeperBody.IsInReach(pos.x, pos.y, c_BallRadius))
			{
				m_Ball.m_Velocity = StrTALDELORFixedVector3.zero;
				keeper.BallCaught();
				m_Status = EStatus.STATUS_CATCH;
				return;
			}
		}
		if (pos.z >= StrTALDELORFixedPoint.s_Zero)
		{
			if (Abs(pos.x) <= c_GoalHalfWidth - c_BallRadius && pos.y <= c_GoalHeight - c_BallRadius)
			{
				m_Status = EStatus.STATUS_GOAL;
			}
			else
			{
				m_Status = EStatus.STATUS_MISS;
			}
			keeper.BallPassed();
			return;
		}
		// A ball too slow to reach the goal line in time counts as a miss.
		if (m_TotalComputingTime >= c_MaxTime)
		{
			m_Status = EStatus.STATUS_MISS;
			keeper.BallPassed();
		}
	}

	/// <summary>
	/// The ball velocity of a kick. aim is the point on the goal plane (x, y) the kicker aims at,
	/// strength in [0, 1] the kick gauge, scatter a point in the unit disk (the kick's random error).
	/// The speed is the kicker's kick speed scaled by strength (s_KickSpeedPowerFactor at 0, full at 1)
	/// and by the kick booster; the error is the kicker's kick radius (halved by the sharp kick as
	/// CGNGameSetting's factors say) scaled by strength, so a soft kick is more accurate. The ball is
	/// kicked so that, with gravity, it passes the goal plane at the aimed point.
	/// </summary>
	public static StrTALDELORFixedVector3 ComputeKickVelocity(StrTALDELORFixedPoint kickspeed, StrTALDELORFixedPoint kickradius,
	                                                          StrTALDELORFixedVector2 aim, StrTALDELORFixedPoint strength,
	                                                          StrTALDELORFixedVector2 scatter, bool booster, bool sharp,
	                                                          out StrTALDELORFixedPoint nonbuffspeed)
	{
		StrTALDELORFixedPoint one = StrTALDELORFixedPoint.s_One;
		strength = Clamp(strength, StrTALDELORFixedPoint.s_Zero, one);
		StrTALDELORFixedPoint powerfactor = (StrTALDELORFixedPoint)CGNGameSetting.s_KickSpeedPowerFactor;
		nonbuffspeed = kickspeed * (powerfactor + (one - powerfactor) * strength);
		StrTALDELORFixedPoint speed = nonbuffspeed;
		if (booster)
		{
			speed = speed * FromInt(CGNGameSetting.s_BuffKickBoosterMul) / FromInt(CGNGameSetting.s_BuffKickBoosterDiv);
		}
		StrTALDELORFixedPoint radius = kickradius * strength;
		if (sharp)
		{
			radius = radius * FromInt(CGNGameSetting.s_BuffSharpKickMul) / FromInt(CGNGameSetting.s_BuffSharpKickDiv);
		}

		StrTALDELORFixedVector3 start = GetKickPoint();
		StrTALDELORFixedPoint dx = aim.x + scatter.x * radius - start.x;
		StrTALDELORFixedPoint dy = aim.y + scatter.y * radius - start.y;
		StrTALDELORFixedPoint dz = StrTALDELORFixedPoint.s_Zero - start.z;
		if (speed <= StrTALDELORFixedPoint.s_Zero)
		{
			speed = one;
		}
		// The flight time along the straight line at the kick speed; the vertical speed adds what
		// gravity takes away over that time.
		StrTALDELORFixedPoint distance = Sqrt(dx * dx + dy * dy + dz * dz);
		StrTALDELORFixedPoint time = distance / speed;
		StrTALDELORFixedVector3 velocity = StrTALDELORFixedVector3.zero;
		velocity.x = dx / time;
		velocity.z = dz / time;
		velocity.y = dy / time + c_Gravity * time / FromInt(2);
		return velocity;
	}

	/// <summary>
	/// Where a ball with this velocity from the penalty spot crosses the keeper's plane (x, y), as
	/// the keeper predicts it; gravity is taken into account, bounces are not.
	/// </summary>
	public static StrTALDELORFixedVector2 PredictCrossingPoint(StrTALDELORFixedVector3 velocity)
	{
		StrTALDELORFixedVector3 start = GetKickPoint();
		StrTALDELORFixedVector2 point = StrTALDELORFixedVector2.zero;
		if (velocity.z <= StrTALDELORFixedPoint.s_Zero)
		{
			point.x = start.x;
			point.y = start.y;
			return point;
		}
		StrTALDELORFixedPoint time = (CGNKeeper.c_KeeperZ - start.z) / velocity.z;
		point.x = start.x + velocity.x * time;
		point.y = start.y + velocity.y * time - c_Gravity * time * time / FromInt(2);
		if (point.y < c_BallRadius)
		{
			point.y = c_BallRadius;
		}
		return point;
	}

	public static StrTALDELORFixedPoint FromInt(int value)
	{
		return (StrTALDELORFixedPoint)value;
	}

	public static StrTALDELORFixedPoint Abs(StrTALDELORFixedPoint value)
	{
		return (value < StrTALDELORFixedPoint.s_Zero) ? StrTALDELORFixedPoint.s_Zero - value : value;
	}

	public static StrTALDELORFixedPoint Clamp(StrTALDELORFixedPoint value, StrTALDELORFixedPoint min, StrTALDELORFixedPoint max)
	{
		if (value < min)
		{
			return min;
		}
		if (value > max)
		{
			return max;
		}
		return value;
	}

	public static StrTALDELORFixedPoint Sqrt(StrTALDELORFixedPoint value)
	{
		if (value <= StrTALDELORFixedPoint.s_Zero)
		{
			return StrTALDELORFixedPoint.s_Zero;
		}
		return (StrTALDELORFixedPoint)Math.Sqrt((double)value);
	}
}
