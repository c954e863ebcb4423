/*
 * Builds a tooltip list from one template and picks a random current loading tooltip from it.
 * SetupTooltips must run first, because SetupCurrentLoadingTooltip indexes m_Tooltips.
 * AdjustTooltip later rewrites the numbers in two item tooltips to level-based limits.
 */
using TALDELOR;
using UnityEngine;

public class CGNTooltipManager : CLHSTooltipManagerBase {

	public CGNTooltipManager()
	{
	}

	void RegisterTooltip(string code, CLHSTooltip tooltipbase)
	{
		// Each code gets a new CLHSTooltip, so the entries are separate objects even though every
		// call passes the same template.
		CLHSTooltip tooltip = new CLHSTooltip();
		tooltip.CopyDataFrom(tooltipbase);
		tooltip.m_Tooltip = new CLHSIndexedString(code);
		AddTooltip(tooltip);
	}

	public void SetupTooltips()
	{
		CLHSTooltip tooltipbase = new CLHSTooltip();

		// Font size follows screen height (800 pixels gives 40) and shrinks in proportion when the
		// screen ratio is below 1.66667.
		tooltipbase.m_FontSize = 20 * Screen.height / 400;
		if (CLHSCommonDatum.s_ScreenRatio < 1.66667f)
		{
			tooltipbase.m_FontSize *= (CLHSCommonDatum.s_ScreenRatio / 1.66667f);
		}
		float wideWidth  = Screen.height * 1.2f;

		tooltipbase.m_Image     = null;
		tooltipbase.m_FontColor = new Color(0.3f, 1, 1, 1);
		// The box is centred horizontally, 1.2 screen heights wide, and covers the bottom 29% of
		// the screen.
		tooltipbase.m_TooltipRect = new Rect(Screen.width / 2 - wideWidth / 2f, Screen.height * 0.71f     , wideWidth, Screen.height * 0.29f);
		
		RegisterTooltip("tooltip_freeitems"   , tooltipbase);
 		RegisterTooltip("tooltip_maxitems"    , tooltipbase);
 		RegisterTooltip("tooltip_kicktime"    , tooltipbase);
 		RegisterTooltip("tooltip_costume"     , tooltipbase);
 		RegisterTooltip("tooltip_itemuse"     , tooltipbase);
 		RegisterTooltip("tooltip_kick_defence", tooltipbase);
 		RegisterTooltip("tooltip_accuracy"    , tooltipbase);
 		RegisterTooltip("tooltip_rankingreset", tooltipbase);
 		RegisterTooltip("tooltip_singlefriend", tooltipbase);
 		RegisterTooltip("tooltip_lobbingshot" , tooltipbase);
 		RegisterTooltip("tooltip_skilllottery", tooltipbase);
 		RegisterTooltip("tooltip_skilllottery_ratio", tooltipbase);
 		RegisterTooltip("tooltip_hot7"        , tooltipbase);
 		RegisterTooltip("tooltip_rankingboost", tooltipbase);
	}

	protected override void SetupCurrentLoadingTooltip()
	{
		// Random.value can be 1, so scaling by Count - 0.1 keeps the truncated index at most Count
		// - 1. For example, 14 entries give 13.9, which truncates to 13.
		int rnd = (int)(Random.value * (m_Tooltips.Count - 0.1f));
		m_CurrentLoadingTooltip = m_Tooltips[rnd];
		if (CLHSNetworkPlayerManagerBase.s_MyUserIndex == 0 && m_CurrentLoadingTooltip.m_Tooltip == "tooltip_maxitems")
		{
			m_CurrentLoadingTooltip = m_Tooltips[rnd + 1];
		}
	}

	protected override void AdjustTooltip(ref string outstring, CLHSIndexedString code)
	{
		if (outstring == null)
		{
			outstring = string.Empty;
		}
		
		if (code == "tooltip_maxitems")
		{
			CGNSaveData saveData = CGNGame.s_Singleton.m_Value.m_SaveData;
			// Replace changes every '2' in the text, so a level bonus of 1 turns each one into
			// '3'.
			outstring = outstring.Replace("2", (2 + CGNTeamStat.GetAddMaxOneItems(saveData.GetLevel())).ToString());
		}
		else if (code == "tooltip_freeitems")
		{
			CGNSaveData saveData = CGNGame.s_Singleton.m_Value.m_SaveData;
			outstring = outstring.Replace("1", (1 + CGNTeamStat.GetAddFreeOneItems(saveData.GetLevel())).ToString());
		}
	}
}
