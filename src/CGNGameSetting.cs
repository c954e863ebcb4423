/*
 * Holds game tuning values in two tiers. Static factors are shared by the whole process and are
 * packed into plain arrays and restored from them by the paired Make and Set methods. Per-instance
 * settings describe one game and are reset by Init. Each Set method writes its static fields from
 * fixed array slots, so it must receive an array built in the same order as its matching Make
 * method. GetCurrentDailyEvent maps the weekday from TALDELOR.CLHSTime to an event.
 */
using System;

public class CGNGameSetting
{
    /// <summary>
    /// Init reassigns the same values the field initializers already set, so a new instance and a
    /// reset one start out identical.
    /// </summary>
    public CGNGameSetting()
    {
        Init();
    }

    /// <summary>
    /// The numeric values do not follow weekday order; GetCurrentDailyEvent maps days to members by
    /// name, so renumbering them does not change which event a day gets.
    /// </summary>
    public enum EDailyEvent
    {
        EVENT_NONE = 0,
        EVENT_EXP2X = 1,            // Mon
        EVENT_GOLD2X = 2,           // Tue
        EVENT_MORE_RANKBOOST = 3,   // Fri
        EVENT_EMBLEM2X = 4,
        EVENT_NUMITEM = 5,          // Wed
        EVENT_LOTTERY = 6,          // Sat, Sun
        EVENT_CARDPOWERUP = 7,
        EVENT_HOT7 = 8,             // Thu
    }

    //---------------------------------
    // ServerData
    //---------------------------------
    public static TALDELOR.StrTALDELOREncryptedInt s_GameGold = 0;
    /// <summary>
    /// These values are static, so every CGNGameSetting instance sees the same amounts, while the
    /// instance field m_GameGold is a separate plain int.
    /// </summary>
    public static TALDELOR.StrTALDELOREncryptedInt s_BasicWinGameGold = 20;
    public static TALDELOR.StrTALDELOREncryptedInt s_GameGoldAddByRematch = 50;
    public static TALDELOR.StrTALDELOREncryptedInt s_SerialWinMultiplier = 1;

    /// <summary>
    /// These fill slots 0 to 3 of the MakeAddItemFactorInfos array, in this declaration order.
    /// </summary>
    public static int s_AddFreeItemDiv = 1000;
    public static int s_AddFreeItemAdd = 0;
    public static int s_AddMaxItemDiv = 10;
    public static int s_AddMaxItemAdd = 3;

    /// <summary>
    /// These fill slots 0 to 10 of the MakeStatFactorInfos array, with s_KickSpeedPowerFactor last
    /// at slot 10.
    /// </summary>
    public static double s_KickSpeedBase = 12;
    public static double s_KickSpeedPow = 0.013d;
    public static double s_KickRadiusBase = 1.7d;
    public static double s_KickRadiusPow = -0.012d;
    public static double s_KeeperScaleBase = 1.0d;
    public static double s_KeeperScalePow = 0.007d;
    public static double s_KeeperRunSpeedBase = 3;
    public static double s_KeeperRunSpeedPow = 0.013d;
    public static double s_KeeperJumpSpeedBase = 4;
    public static double s_KeeperJumpSpeedPow = 0.013d;
    public static double s_KickSpeedPowerFactor = 0.5d;

    /// <summary>
    /// These fill slots 0 to 7 of the MakeComputingFactorInfos array, with the HawkEye pair first
    /// and then the six Normal values.
    /// </summary>
    public static int s_ComputingSlowHawkEyeMaxZ = -7;
    public static int s_ComputingSlowHawkEyeSpeed = 3;

    public static int s_ComputingSlowNormalMaxZ = -8;
    public static int s_ComputingSlowNormalDOffDiv = 10;
    public static int s_ComputingSlowNormalMinDPos = -3;
    public static int s_ComputingSlowNormalMaxDPos = 3;
    public static int s_ComputingSlowNormalSpeedAdd = 5;
    public static int s_ComputingSlowNormalMinSpeed = 3;

    /// <summary>
    /// These fill slots 0 to 5 of the MakeBuffFactorInfos array, each buff as a Mul then Div pair.
    /// </summary>
    public static int s_BuffKickBoosterMul = 16;
    public static int s_BuffKickBoosterDiv = 10;

    public static int s_BuffSharpKickMul = 10;
    public static int s_BuffSharpKickDiv = 20;

    public static int s_BuffMagicHandMul = 2;
    public static int s_BuffMagicHandDiv = 1;

    /// <summary>
    /// A new array is built on each call, so editing it leaves the static fields unchanged until it
    /// is passed back to SetAddItemFactorInfos.
    /// </summary>
    public static int[] MakeAddItemFactorInfos() { return new int[] { s_AddFreeItemDiv, s_AddFreeItemAdd, s_AddMaxItemDiv, s_AddMaxItemAdd }; }
    /// <summary>
    /// Slots 0 to 3 are read in order. A shorter array throws IndexOutOfRangeException after the
    /// earlier slots are already written, and any extra slots are ignored.
    /// </summary>
    public static void SetAddItemFactorInfos(int[] data)
    {
        s_AddFreeItemDiv = data[0];
        s_AddFreeItemAdd = data[1];
        s_AddMaxItemDiv = data[2];
        s_AddMaxItemAdd = data[3];
    }

    /// <summary>
    /// The array order here is the contract SetStatFactorInfos relies on, so adding a factor means
    /// appending it in both methods at the same index.
    /// </summary>
    public static double[] MakeStatFactorInfos() { return new double[] { s_KickSpeedBase, s_KickSpeedPow, s_KickRadiusBase, s_KickRadiusPow, s_KeeperScaleBase, s_KeeperScalePow, s_KeeperRunSpeedBase, s_KeeperRunSpeedPow, s_KeeperJumpSpeedBase, s_KeeperJumpSpeedPow, s_KickSpeedPowerFactor }; }
    /// <summary>
    /// The array needs at least 11 elements. For example, a 4-element array sets the kick speed and
    /// kick radius pairs, then throws at data[4] and leaves the keeper values unchanged.
    /// </summary>
    public static void SetStatFactorInfos(double[] data)
    {
        s_KickSpeedBase = data[0];
        s_KickSpeedPow = data[1];
        s_KickRadiusBase = data[2];
        s_KickRadiusPow = data[3];
        s_KeeperScaleBase = data[4];
        s_KeeperScalePow = data[5];
        s_KeeperRunSpeedBase = data[6];
        s_KeeperRunSpeedPow = data[7];
        s_KeeperJumpSpeedBase = data[8];
        s_KeeperJumpSpeedPow = data[9];
        s_KickSpeedPowerFactor = data[10];
    }

    public static int[] MakeComputingFactorInfos() { return new int[] { s_ComputingSlowHawkEyeMaxZ, s_ComputingSlowHawkEyeSpeed, s_ComputingSlowNormalMaxZ, s_ComputingSlowNormalDOffDiv, s_ComputingSlowNormalMinDPos, s_ComputingSlowNormalMaxDPos, s_ComputingSlowNormalSpeedAdd, s_ComputingSlowNormalMinSpeed }; }
    /// <summary>
    /// The array needs at least 8 elements, indexed exactly as MakeComputingFactorInfos lays them
    /// out.
    /// </summary>
    public static void SetComputingFactorInfos(int[] data)
    {
        s_ComputingSlowHawkEyeMaxZ = data[0];
        s_ComputingSlowHawkEyeSpeed = data[1];
        s_ComputingSlowNormalMaxZ = data[2];
        s_ComputingSlowNormalDOffDiv = data[3];
        s_ComputingSlowNormalMinDPos = data[4];
        s_ComputingSlowNormalMaxDPos = data[5];
        s_ComputingSlowNormalSpeedAdd = data[6];
        s_ComputingSlowNormalMinSpeed = data[7];
    }

    public static int[] MakeBuffFactorInfos() { return new int[] { s_BuffKickBoosterMul, s_BuffKickBoosterDiv, s_BuffSharpKickMul, s_BuffSharpKickDiv, s_BuffMagicHandMul, s_BuffMagicHandDiv }; }
    /// <summary>
    /// The array needs at least 6 elements; a null array throws NullReferenceException before any
    /// field changes.
    /// </summary>
    public static void SetBuffFactorInfos(int[] data)
    {
        s_BuffKickBoosterMul = data[0];
        s_BuffKickBoosterDiv = data[1];
        s_BuffSharpKickMul = data[2];
        s_BuffSharpKickDiv = data[3];
        s_BuffMagicHandMul = data[4];
        s_BuffMagicHandDiv = data[5];
    }

    /// <summary>
    /// The result depends only on the weekday from TALDELOR.CLHSTime. EVENT_EMBLEM2X and
    /// EVENT_CARDPOWERUP are never returned here.
    /// </summary>
    public static EDailyEvent GetCurrentDailyEvent()
    {
        switch (TALDELOR.CLHSTime.GetCurrentDateTime().DayOfWeek)
        {
            case DayOfWeek.Monday:      return EDailyEvent.EVENT_EXP2X;
            case DayOfWeek.Tuesday:     return EDailyEvent.EVENT_GOLD2X;
            case DayOfWeek.Wednesday:   return EDailyEvent.EVENT_NUMITEM;
            case DayOfWeek.Thursday:    return EDailyEvent.EVENT_HOT7;
            case DayOfWeek.Friday:      return EDailyEvent.EVENT_MORE_RANKBOOST;
            case DayOfWeek.Saturday:    return EDailyEvent.EVENT_LOTTERY;
            case DayOfWeek.Sunday:      return EDailyEvent.EVENT_LOTTERY;
            default:                    return EDailyEvent.EVENT_NONE;
        }
    }
    //---------------------------------

    //---------------------------------
    // Local Item
    //---------------------------------
    public double       m_GoldFactor                = 1;
    public double       m_EXPFactor                 = 1;
    public double       m_WinRankFactor             = 1;
    public double       m_LoseRankFactor            = 1;
    public int          m_NumFreeItems              = 1;
    public int          m_NumMaxItems               = 2;
    public int          m_EmblemBonus               = 0;
    public int          m_BossIndex                 = 0;
    public int          m_GameGold                  = 0;
    public EDailyEvent  m_CurrentDailyEvent         = EDailyEvent.EVENT_NONE;
    //---------------------------------

    //---------------------------------
    // Common Functions
    //---------------------------------
    public void Init()
    {
        // The chained assignment sets all four double factors to 1.
        m_GoldFactor = m_EXPFactor = m_WinRankFactor = m_LoseRankFactor = 1;
        m_NumFreeItems = 1;
        m_NumMaxItems = 2;
        m_EmblemBonus = 0;
        m_BossIndex = 0;
        m_GameGold = 0;
        m_CurrentDailyEvent = EDailyEvent.EVENT_NONE;
    }
    
    /// <summary>
    /// The nine value fields are copied but m_CurrentDailyEvent is not, so the target keeps its own
    /// event; other must not be null.
    /// </summary>
    public void CopyDataFrom(CGNGameSetting other)
    {
        m_GoldFactor = other.m_GoldFactor;
        m_EXPFactor = other.m_EXPFactor;
        m_WinRankFactor = other.m_WinRankFactor;
        m_LoseRankFactor = other.m_LoseRankFactor;
        m_NumFreeItems = other.m_NumFreeItems;
        m_NumMaxItems = other.m_NumMaxItems;
        m_EmblemBonus = other.m_EmblemBonus;
        m_BossIndex = other.m_BossIndex;
        m_GameGold = other.m_GameGold;
    }

    //---------------------------------
}
