/*
 * Static helpers driven by s_Edition, which is read on each call, so it must be set before
 * SetupDateTime or GetECPNManager runs. SetupStatValueLabel does not use it: it colours a stat
 * bonus by tier and fills a bar against a fixed maximum.
 */
using TALDELOR;
using UnityEngine;

public class CGNCommon
{
    public enum EEdition
    {
        ED_WORLD    = 0,
        ED_CHINA    = 1,
        ED_INDIA    = 2,
        ED_KAKAO    = 3
    }
    
    public static EEdition s_Edition = EEdition.ED_CHINA;

	public static void ChangeLangAtlas(GameObject gobj)
    {
        CLHSNGUIFuncs.ChangeAllAtlas(gobj, "LangAtlas_Kor", CLHSNGUIFuncs.s_LangAtlas);
    }

    public static void SetupDateTime()
    {
        if (CGNCommon.s_Edition == EEdition.ED_CHINA)
        {
            CLHSTime.s_DateTimeOffset = 4f;
        }
        else
        {
            CLHSTime.s_DateTimeOffset = 5f;
        }
    }
    
    public static ECPNManager GetECPNManager()
    {
        // The ED_CHINA edition never gets a manager. In other editions, null means the object or
        // its component is missing.
        if (s_Edition == EEdition.ED_CHINA)
        {
            return null;
            
        }
        var ecpngameobj = GameObject.Find("ECPNManager");
        if (ecpngameobj == null)
        {
            return null;
        }
        
        ECPNManager ret = ecpngameobj.GetComponent<ECPNManager>();
        if (ret == null)
        {
            return null;
        }
        // Runs on every successful lookup, so the found object survives scene loads.
        GameObject.DontDestroyOnLoad(ecpngameobj);
        return ret;
    }
    
    public static void SetupStatValueLabel(CLHSUIComponent<UILabel> label, CLHSUIComponent<UISprite> bar, int level, float val, int valadd)
    {
		if (label != null)
		{
			// Integer division halves the level, rounding up. For example, level 5 gives stat
			// index 3.
			float breakVal = CGNSaveData.GetVisualValueOfStat((level+1) / 2);
			
			string color = string.Empty;
			// Each tier compares valadd to a multiple of breakVal. With breakVal 10, valadd values
			// of 25, 18, 12, 8, 5 and 4 land in successive tiers, because the last cut is a strict
			// greater-than.
			if (valadd >= (int)(breakVal * 2.5))
			{
				color = "FFFF80";
			}
			else if (valadd >= (int)(breakVal * 1.8))
			{
				color = "A0A0FF";
			}
			else if (valadd >= (int)(breakVal * 1.2f))
			{
				color = "80FF80";
			}
			else if (valadd >= (int)(breakVal * 0.8f))
			{
				color = "E0E0E0";
			}
			else if (valadd > (int)(breakVal * 0.4f))
			{
				color = "A06060";
			}
			else
			{
				color = "800000";
			}
			label.m_Component.text = string.Format("{0:#.#} + [{1}]{2}", val, color, valadd);
		}
		if (bar != null)
		{
			CGNSkillBase skill = CGNGame.s_Singleton.m_Value.m_SaveData.m_SkillSystem.GetSkill(CGNSkillBase.ESkillType.SKILL_ITEMUP);
			
			float baseVal     = CGNSaveData.GetVisualValueOfStat(20);
			float biggerLevel = 20f;
			// The bar's full length is the stat at index 20, plus 20, plus the extra that a
			// max-level item-up skill bonus adds.
			float skillval    = CGNSaveData.GetVisualValueOfStat(20) * (float)(skill.GetSkillBonus(CGNSkillBase.c_MaxSkillLevel) - 1);
			float maxVal      = baseVal + biggerLevel + skillval;
			
			bar.m_Component.fillAmount = (val + valadd) / maxVal;
		}
    }
}
