// Tests of the match (issue 7 part 2): the kick computation.
using System;
using TALDELOR;
using Xunit;

public class MatchTests
{
	static StrTALDELORFixedPoint F(float value)
	{
		return new StrTALDELORFixedPoint(value);
	}

	static CGNTeam MakeTeam(long index)
	{
		CGNTeam team = new CGNTeam(index, null);
		CGNTeamStat.CStatData data = team.m_Stat.m_OriginalData;
		data.m_KickSpeed = F(12.0f);
		data.m_KickRadius = F(1.5f);
		data.m_KeeperScale = F(1.0f);
		data.m_KeeperRunSpeed = F(3.0f);
		data.m_KeeperJumpSpeed = F(4.0f);
		team.m_Stat.Revert();
		team.m_Keeper = new CGNKeeper(team);
		team.m_Keeper.InitScaleWithTeamData();
		return team;
	}

	/// <summary>
	/// Kicks at aim with full strength and no error; the keeper, if defencetime is not negative,
	/// goes at that time for where he sees the ball going.
	/// </summary>
	static CGNComputing.EStatus Kick(float x, float y, float defencetime, float armfactor = 1.0f)
	{
		CGNTeam kicker = MakeTeam(1);
		CGNTeam keeper = MakeTeam(2);
		keeper.m_Keeper.m_ArmLengthFactor = F(armfactor);
		CGNComputing computing = new CGNComputing();
		computing.Init(kicker, keeper, true);
		StrTALDELORFixedPoint nonbuff;
		computing.m_Ball.m_Velocity = CGNComputing.ComputeKickVelocity(F(12.0f), F(1.5f), new StrTALDELORFixedVector2(F(x), F(y)),
			StrTALDELORFixedPoint.s_One, StrTALDELORFixedVector2.zero, false, false, out nonbuff);
		if (defencetime >= 0.0f)
		{
			keeper.m_Keeper.m_DefenceStartTime = F(defencetime);
			keeper.m_Keeper.m_DefenceTarget = CGNComputing.PredictCrossingPoint(computing.m_Ball.m_Velocity);
		}
		return computing.SimulateToEnd();
	}

	[Fact]
	public void KickTheKeeperReachesIsCaught()
	{
		Assert.Equal(CGNComputing.EStatus.STATUS_CATCH, Kick(1.5f, 1.0f, 0.2f));
	}

	[Fact]
	public void KickOutOfReachIsGoal()
	{
		Assert.Equal(CGNComputing.EStatus.STATUS_GOAL, Kick(3.0f, 0.5f, -1.0f));
	}

	[Fact]
	public void WideKickIsMiss()
	{
		Assert.Equal(CGNComputing.EStatus.STATUS_MISS, Kick(5.0f, 1.0f, 0.2f));
	}

	[Fact]
	public void LongerArmsReachAKickJustOutOfReach()
	{
		Assert.Equal(CGNComputing.EStatus.STATUS_GOAL, Kick(1.2f, 1.0f, -1.0f));
		Assert.Equal(CGNComputing.EStatus.STATUS_CATCH, Kick(1.2f, 1.0f, -1.0f, 2.0f));
	}

	[Fact]
	public void KickBoosterSpeedsTheBallUpButNotItsNonBuffSpeed()
	{
		StrTALDELORFixedPoint plain, boosted;
		StrTALDELORFixedVector3 v1 = CGNComputing.ComputeKickVelocity(F(12.0f), F(1.5f), StrTALDELORFixedVector2.zero, F(0.5f), StrTALDELORFixedVector2.zero, false, false, out plain);
		StrTALDELORFixedVector3 v2 = CGNComputing.ComputeKickVelocity(F(12.0f), F(1.5f), StrTALDELORFixedVector2.zero, F(0.5f), StrTALDELORFixedVector2.zero, true, false, out boosted);
		Assert.Equal((double)plain, (double)boosted);
		Assert.Equal(9.0, (double)plain, 3);
		Assert.Equal((double)v1.z * 1.6, (double)v2.z, 2);
	}
}
