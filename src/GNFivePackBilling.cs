using TALDELOR;

/// <summary>
/// The carrier (FivePack) billing of the game, on the game object. Its results go to the screen
/// that asked: the match (CGNStageClient) when one runs, else the character screen (CGNCharUI).
/// </summary>
public class GNFivePackBilling : CLHSFivePackBillingBase
{
	public static string s_DBillCode_200Gold = "DBill_200Gold";
	public static string s_DBillCode_630Gold = "DBill_630Gold";
	public static string s_DBillCode_1100Gold = "DBill_1100Gold";
	public static string s_DBillCode_1440Gold = "DBill_1440Gold";
	public static string s_DBillCode_RankBoost2 = "DBill_RankBoost2";
	public static string s_DBillCode_RankBoost3 = "DBill_RankBoost3";
	public static string s_DBillCode_RankBoost5 = "DBill_RankBoost5";
	public static string s_DBillCode_FullPower = "DBill_FullPower";

	/// <summary>
	/// The carrier's item codes are the order of registration, from 1.
	/// </summary>
	protected override void RegisterBillingInfos()
	{
		AddBillingInfo(s_DBillCode_200Gold, 1, "200 Gold");
		AddBillingInfo(s_DBillCode_630Gold, 2, "630 Gold");
		AddBillingInfo(s_DBillCode_1100Gold, 3, "1100 Gold");
		AddBillingInfo(s_DBillCode_1440Gold, 4, "1440 Gold");
		AddBillingInfo(s_DBillCode_RankBoost2, 5, "Rank Booster x2");
		AddBillingInfo(s_DBillCode_RankBoost3, 6, "Rank Booster x3");
		AddBillingInfo(s_DBillCode_RankBoost5, 7, "Rank Booster x5");
		AddBillingInfo(s_DBillCode_FullPower, 8, "Full Power");
	}

	protected override void PurchaseSuccess(CBillingInfo billinfo)
	{
		if (CGNStageClient.s_Singleton.m_Value != null)
		{
			CGNStageClient.s_Singleton.m_Value.CMMBillingSuccess(billinfo);
		}
		else if (CGNCharUI.s_Singleton.m_Value != null)
		{
			CGNCharUI.s_Singleton.m_Value.CMMBillingSuccess(billinfo);
		}
	}

	protected override void PurchaseFailed(CBillingInfo billinfo, string detail)
	{
		if (CGNStageClient.s_Singleton.m_Value != null)
		{
			CGNStageClient.s_Singleton.m_Value.CMMBillingFailed(billinfo, detail);
		}
		else if (CGNCharUI.s_Singleton.m_Value != null)
		{
			CGNCharUI.s_Singleton.m_Value.CMMBillingFailed(billinfo, detail);
		}
	}
}
