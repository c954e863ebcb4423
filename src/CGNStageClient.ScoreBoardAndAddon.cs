/*
 * Builds and drives the in-match score board widgets and the end-of-match screens of the stage
 * client. Score board objects bind NGUI labels and sprites by child name, either under a loaded
 * buff panel or under a given object, and CScoreLabel places and fills three score texts from a
 * StrScore. UpdateOutGameUI runs each frame. In the ready and start states of a multiplayer game
 * it poses both keepers on the waiting screen and animates the opponent panel. In the total-result
 * state it counts m_UpdateCount down to SetupTotalResult, waits for the ridicule exchange, then
 * animates EXP, gold and rank counters until the quit button is enabled. CStageAddon is the
 * abstract interface for team lookup and outgoing messages, and SetRidicule receives a ridicule
 * and lets the result timeline advance.
 */
using System;
using TALDELOR;
using TALDELOR.TALDELORSnsPlatform;
using Photon = ExitGames.Client.Photon;
using UnityEngine;

public partial class CGNStageClient : CGNStageBase, IDisposable
{
    #region Score Board
    private partial class CScoreBoard : IDisposable
    {
        public CScoreLabel m_ScoreLabel = new CScoreLabel();
        public CLHSSprite m_Sprite;
        public CLHSSprite m_SelectedSprite;
        public Rect m_PortraitRect;
        public Rect m_LevelRect;
        public Vector2 m_Mark1Pos;
        public Rect m_ScoreRect;
        public Rect m_NickNameRect;
        public CLHSUIComponent<UILabel> m_NicknameLabel;
        public CLHSUIComponent<UILabel> m_LevelLabel;
        private Vector3 m_NicknamePosition;
        public GameObject m_BuffPanel;
        /// <summary>
        /// Two buff sprite slots, filled in Init from the children named BuffSprite1 and
        /// BuffSprite2.
        /// </summary>
        public CLHSUIComponent<UISprite>[] m_aBuffSprites = new CLHSUIComponent<UISprite>[2];
        public CLHSUIComponent<UISprite> m_Icon;
        public CLHSUIComponent<UITexture> m_IconTexture;
        public CLHSNGUIPortrait m_Portrait;
        public bool[] m_aBuffJustStarted = new bool[4];
        /// <summary>
        /// These four skill arrays are index-aligned by skill slot 0..2; Init fills the objects
        /// from Skill1Icon..Skill3Icon and then the widgets inside each.
        /// </summary>
        public GameObject[] m_aSkillUIs = new GameObject[3];
        public CLHSUIComponent<UISprite>[] m_aSkillSprites = new CLHSUIComponent<UISprite>[3];
        public CLHSUIComponent<UISprite>[] m_aSkillLabelBGs = new CLHSUIComponent<UISprite>[3];
        public CLHSUIComponent<UILabel>[] m_aSkillLabels = new CLHSUIComponent<UILabel>[3];

        /// <summary>
        /// Instantiates the buff panel template under the ScoreTextAnchor node of the stage UI
        /// root, then binds its widgets by child name. It needs s_Singleton to hold the current
        /// stage with m_UIRoot and m_UICamera set.
        /// </summary>
        public void Init()
        {
            CGNStageClient stage = s_Singleton.m_Value;
            GameObject parent = CLHSUtilFuncs.FindTransformRecursively(stage.m_UIRoot.gameObject.transform, "ScoreTextAnchor").gameObject;
            GameObject template = CLHSUtilFuncs.LoadResource<GameObject>("GUI/BattleScoreBuffPanel");

            m_BuffPanel = (GameObject)GameObject.Instantiate(template);
            // The instance keeps its own local transform; its strings and fonts are localized
            // before any label is bound below.
            CLHSUtilFuncs.AttachToParentWithoutTransformChange(parent, m_BuffPanel);
            CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_BuffPanel);
            CLHSNGUIFuncs.AddOrChangeALLGUIText(m_BuffPanel, stage.m_UICamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
            CLHSNGUIFuncs.AddRenderQueueForAllParticles(m_BuffPanel, 1000);

            m_aBuffSprites[0] = CLHSUIComponent<UISprite>.CreateUIComponent(m_BuffPanel, "BuffSprite1");
            m_aBuffSprites[1] = CLHSUIComponent<UISprite>.CreateUIComponent(m_BuffPanel, "BuffSprite2");

            m_aSkillUIs[0] = CLHSUtilFuncs.FindTransformRecursively(m_BuffPanel.transform, "Skill1Icon").gameObject;
            m_aSkillUIs[1] = CLHSUtilFuncs.FindTransformRecursively(m_BuffPanel.transform, "Skill2Icon").gameObject;
            m_aSkillUIs[2] = CLHSUtilFuncs.FindTransformRecursively(m_BuffPanel.transform, "Skill3Icon").gameObject;
            // Each skill icon object must contain children named Icon, Label and BG.
            for (int i = 0; i < m_aSkillUIs.Length; ++i)
            {
                m_aSkillSprites[i] = CLHSUIComponent<UISprite>.CreateUIComponent(m_aSkillUIs[i], "Icon");
                m_aSkillLabels[i] = CLHSUIComponent<UILabel>.CreateUIComponent(m_aSkillUIs[i], "Label");
                m_aSkillLabelBGs[i] = CLHSUIComponent<UISprite>.CreateUIComponent(m_aSkillUIs[i], "BG");
            }
        }

        /// <summary>
        /// Binds the nickname, level, icon sprite and icon texture by the given child names under
        /// gobj. Both icon widgets start disabled, and the portrait built from them with the game's
        /// default portrait later chooses which one to show.
        /// </summary>
        public void SetupNickname(GameObject gobj, string nicknamelabel, string iconname, string icontexname, string levellabel)
        {
            m_NicknameLabel = CLHSUIComponent<UILabel>.CreateUIComponent(gobj, nicknamelabel);
            m_LevelLabel = CLHSUIComponent<UILabel>.CreateUIComponent(gobj, levellabel);
            m_Icon = CLHSUIComponent<UISprite>.CreateUIComponent(gobj, iconname);
            m_Icon.m_Component.enabled = false;
            m_IconTexture = CLHSUIComponent<UITexture>.CreateUIComponent(gobj, icontexname);
            m_IconTexture.m_Component.enabled = false;
            m_Portrait = new CLHSNGUIPortrait(CGNGame.s_Singleton.m_Value, m_Icon.m_Component, m_IconTexture.m_Component, CGNGame.s_Singleton.m_Value.m_DefaultPortrait);
        }

        /// <summary>
        /// Switches the portrait between texture and sprite display. SetupNickname must run first,
        /// because m_Portrait is created there.
        /// </summary>
        public void SetUseIconTexture(bool data)
        {
            if (data == true)
                m_Portrait.ShowTexture();
            else
                m_Portrait.ShowSprite();
        }

    }

    /// <summary>
    /// Three labels for one side's score: the total, the touch-goal count and the catch count.
    /// </summary>
    private class CScoreLabel
    {
        public CLHSUIComponent<UILabel> m_ScoreLabel;
        public CLHSUIComponent<UILabel> m_ScoreTouchGoalLabel;
        public CLHSUIComponent<UILabel> m_ScoreGrapLabel;

        /// <summary>
        /// Binds the labels by child name and enables all three. This must run before SetPosition
        /// or SetScore, which use the labels without null checks.
        /// </summary>
        public void Init(GameObject gobj, string scorename, string touchgoalname, string grapname)
        {
            m_ScoreLabel = CLHSUIComponent<UILabel>.CreateUIComponent(gobj, scorename);
            m_ScoreLabel.m_Component.enabled = true;
            m_ScoreTouchGoalLabel = CLHSUIComponent<UILabel>.CreateUIComponent(gobj, touchgoalname);
            m_ScoreTouchGoalLabel.m_Component.enabled = true;
            m_ScoreGrapLabel = CLHSUIComponent<UILabel>.CreateUIComponent(gobj, grapname);
            m_ScoreGrapLabel.m_Component.enabled = true;
        }
        /// <summary>
        /// Disables each label that was bound, then drops the reference. A second call finds null
        /// fields and does nothing more.
        /// </summary>
        public void Dispose()
        {
            if (m_ScoreLabel != null)
                m_ScoreLabel.m_Component.enabled = false;
            m_ScoreLabel = null;
            if (m_ScoreTouchGoalLabel != null)
                m_ScoreTouchGoalLabel.m_Component.enabled = false;
            m_ScoreTouchGoalLabel = null;
            if (m_ScoreGrapLabel != null)
                m_ScoreGrapLabel.m_Component.enabled = false;
            m_ScoreGrapLabel = null;
        }
        /// <summary>
        /// Puts the total at the vertical middle of a row of the given height and the two counters
        /// at its upper and lower quarter, further right. Example: x=100, y=0, height=40 puts the
        /// total at (108,-20), touch goals at (123,-10) and catches at (123,-30). The font offset
        /// adjustment runs after the positions are set.
        /// </summary>
        public void SetPosition(float x, float y, float z, float height)
        {
            m_ScoreLabel.m_GameObject.transform.localPosition = new Vector3(x + 8f, y - height/2f, z);
            m_ScoreTouchGoalLabel.m_GameObject.transform.localPosition = new Vector3(x + 23, y - height / 4f, z);
            m_ScoreGrapLabel.m_GameObject.transform.localPosition = new Vector3(x + 23, y - height * 3f / 4f, z);
            CLHSNGUIFuncs.AdjustLabelPosWithOffsetFactor(CLHSNGUIFuncs.s_CurrentGUIFont, m_ScoreLabel.m_Component);
            CLHSNGUIFuncs.AdjustLabelPosWithOffsetFactor(CLHSNGUIFuncs.s_CurrentGUIFont, m_ScoreTouchGoalLabel.m_Component);
            CLHSNGUIFuncs.AdjustLabelPosWithOffsetFactor(CLHSNGUIFuncs.s_CurrentGUIFont, m_ScoreGrapLabel.m_Component);
        }
        public void SetScore(StrScore score)
        {
            // A negative total shows as an empty label; the two counters are always printed.
            m_ScoreLabel.m_Component.text = score.m_TotalScore >= 0 ? score.m_TotalScore.ToString() : string.Empty;
            m_ScoreTouchGoalLabel.m_Component.text = score.m_NumTouchGoals.ToString();
            m_ScoreGrapLabel.m_Component.text = score.m_NumCatches.ToString();
        }
    }
    #endregion

    #region Setup/Update Total Result UI
    /// <summary>
    /// Prepares a keeper for the result pose: physics, animation and unit scale. It then sets the
    /// TotalResult integer (0 none, 1 draw, 2 lose, 3 win, as chosen by SetupTotalResult) and a
    /// WinLoseType float taken from the streak.
    /// </summary>
    private void SetupTotalResultKeeper(CGNKeeper keeper, int param)
    {
        keeper.InitPhysics();
        keeper.InitAnimation();
        keeper.SetScale(StrTALDELORFixedPoint.s_One);

        float value = 0f;
        // Single play and friend matches always use 0. Otherwise a streak of n wins, or of n
        // losses when there are no wins, gives n-1 capped at 2. So 1 win gives 0, 3 wins give 2
        // and 6 wins also give 2, while no streak leaves 0.
        if (IsMultiPlay() == false || m_GameType == EGameType.GAME_FRIENDMATCH)
            value = 0;
        else
        {
            CGNSaveData saveData = CGNGame.s_Singleton.m_Value.m_SaveData;
            if (saveData.m_NumSerialWins > 0)
                value = saveData.m_NumSerialWins - 1;
            else if (saveData.m_NumSerialLoses > 0)
                value = saveData.m_NumSerialLoses - 1;
            if (value > 2)
                value = 2;
        }

        keeper.m_Animator.SetInteger(keeper.m_AnimParamID_TotalResult, param);
        keeper.m_Animator.SetFloat(keeper.m_AnimParamID_WinLoseType, value);

        // Pushes the updated animator state to the keeper's 3D object.
        keeper.UpdateKeeper3DObject();
    }
    #endregion

    /// <summary>
    /// Called from UpdateOutGameUI when m_UpdateCount reaches 2. It maps m_TotalResult to the local
    /// result param, message key and title sprite, and stores per-keeper params used for both
    /// animation and placement.
    /// </summary>
    private void SetupTotalResult()
    {
        int resultparam;
        string resultmessage = string.Empty;
        string titlesprite = string.Empty;

        switch (m_TotalResult)
        {
            // Unknown values fall through to NONE: param 0, with an empty message and sprite.
            default:
            case ETotalResult.NONE:
                resultparam = m_LastTotalResultParam = m_FirstTotalResultParam = 0;
                break;
            case ETotalResult.DRAW:
                resultparam = m_LastTotalResultParam = m_FirstTotalResultParam = 1;
                resultmessage = "draw";
                titlesprite = "Result_Draw_01";
                break;
            case ETotalResult.FIRSTWIN:
                // The winner's keeper always gets param 3 and the loser's 2; resultparam depends
                // on whether the local keeper is the winner.
                if (m_FirstKeeper == m_MyKeeper)
                {
                    // The winner's message checks the opponent's total: a negative opponent total,
                    // which SetScore shows as empty, yields abandonwin instead of win.
                    if (m_TotalLastScore.m_TotalScore >= 0)
                        resultmessage = "win";
                    else
                        resultmessage = "abandonwin";
                    titlesprite = "Result_Win_01";
                    resultparam = 3;
                }
                else
                {
                    resultmessage = "lose";
                    titlesprite = "Result_Lose_01";
                    resultparam = 2;
                }
                m_FirstTotalResultParam = 3;
                m_LastTotalResultParam = 2;
                break;
            case ETotalResult.LASTWIN:
                if (m_LastKeeper == m_MyKeeper)
                {
                    if (m_TotalFirstScore.m_TotalScore >= 0)
                        resultmessage = "win";
                    else
                        resultmessage = "abandonwin";

                    titlesprite = "Result_Win_01";
                    resultparam = 3;
                }
                else
                {
                    resultmessage = "lose";
                    titlesprite = "Result_Lose_01";
                    resultparam = 2;
                }
                m_FirstTotalResultParam = 2;
                m_LastTotalResultParam = 3;
                break;
        }
        CLHSIndexedString medalmeshresource1 = null;
        CLHSIndexedString medalmeshresource2 = null;
        // Music and medal meshes follow the local param. Draw and lose use the same music path but
        // keep separate sound slots.
        switch (resultparam)
        {
            case 1:
                CLHSSoundObject.PlaySound(ref m_DrawMusic, m_Owner.m_SoundManager, "sound/bgm/bgm_result_draw_lose",
                    CGNSaveData.s_MusicVolume, false, true);
                medalmeshresource1 = "MESH/medal_stage_lose";
                medalmeshresource2 = "MESH/medal_stage_lose";
                break;
            case 2:
                CLHSSoundObject.PlaySound(ref m_LoseMusic, m_Owner.m_SoundManager, "sound/bgm/bgm_result_draw_lose",
                    CGNSaveData.s_MusicVolume, false, true);
                medalmeshresource1 = "MESH/medal_stage_win";
                medalmeshresource2 = "MESH/medal_stage_lose";
                break;
            case 3:
                CLHSSoundObject.PlaySound(ref m_WinMusic, m_Owner.m_SoundManager, "sound/bgm/bgm_result_win",
                    CGNSaveData.s_MusicVolume, false, true,0,0);
                medalmeshresource1 = "MESH/medal_stage_win";
                medalmeshresource2 = "MESH/medal_stage_lose";
                break;
            default:
                medalmeshresource1 = "MESH/medal_stage_lose";
                medalmeshresource2 = "MESH/medal_stage_lose";
                break;
        }
        // Earlier medal objects are reset before being replaced by new ones from the 3D object
        // manager.
        if (m_MedalStage1 != null)
            m_MedalStage1.Reset();
        m_MedalStage1 = m_Owner.m_3DObjectManager.Create3DObject();
        m_MedalStage1.SetTemplate(CLHS3DObjectTemplate.GetOrLoadObject(medalmeshresource1));
        // Each medal is hidden while its template is set, then placed side by side (x 0 and 0.7)
        // at the same height and depth and shown.
        m_MedalStage1.m_Resource.m_GameObject.SetActive(false);
        if (m_MedalStage2 != null)
            m_MedalStage2.Reset();
        m_MedalStage2 = m_Owner.m_3DObjectManager.Create3DObject();
        m_MedalStage2.SetTemplate(CLHS3DObjectTemplate.GetOrLoadObject(medalmeshresource2));
        m_MedalStage2.m_Resource.m_GameObject.SetActive(false);
        m_MedalStage1.m_Resource.m_GameObject.transform.localPosition = new Vector3(0f, -0.6f, -60f);
        m_MedalStage1.m_Resource.m_GameObject.SetActive(true);
        m_MedalStage2.m_Resource.m_GameObject.transform.localPosition = new Vector3(0.7f, -0.6f, -60f);
        m_MedalStage2.m_Resource.m_GameObject.SetActive(true);

        // Result Title
        m_ResultTitleLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString(resultmessage);
        m_ResultTitleSprite.m_Component.spriteName = titlesprite;
        // Animator parameters are set before position and rotation, and both use the per-keeper
        // params chosen above.
        SetupTotalResultKeeper(m_FirstKeeper, m_FirstTotalResultParam);
        SetupTotalResultKeeper(m_LastKeeper, m_LastTotalResultParam);
        SetupKeeperPosAndRot(m_FirstKeeper, m_FirstTotalResultParam);
        SetupKeeperPosAndRot(m_LastKeeper, m_LastTotalResultParam);

        // Only a local win adds the win effect, and only when none is found by c_WinEffectName
        // under the ground ball node. UpdateOutGameUI recenters it between the keeper's toes each
        // frame.
        if (resultparam == 3)
        {
            Transform effect = CLHSUtilFuncs.FindTransformRecursively(m_MyKeeper.m_GroundBallNode.transform, c_WinEffectName);
            if (effect == null)
            {
                GameObject effectobject = (GameObject)(GameObject.Instantiate(CLHSUtilFuncs.LoadResource<GameObject>("EFFECT/Effect_win")));
                effectobject.name = c_WinEffectName;
                CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_MyKeeper.m_GroundBallNode, effectobject);
            }
        }
    }
    #region Waiting UI
    /// <summary>
    /// Per-frame update for the screens outside play. Both count-up sounds are paused at the start
    /// of every call; the first is resumed further down only while EXP is counting up.
    /// </summary>
    private void UpdateOutGameUI()
    {
        m_CountUpSound1.Pause();
        m_CountUpSound2.Pause();
        if (IsMultiPlay())
	    {
            if (m_Status == EStatus.STATUS_READY || m_Status == EStatus.STATUS_START)
			{
                // Nothing is done until the waiting panel is visible.
                if (m_WaitingPanel.activeInHierarchy == false)
				{
					return;
				}
				HideScoreBoards();
				m_LeftPanel.m_GameObject.SetActive(false);
				m_KickerTargetView.SetActive(false);
				m_KeeperTargetView.SetActive(false);
				m_ReplayMessagePanel.m_GameObject.SetActive(false);
			    CGNTeam myteam = m_Addon.GetMyTeam();
			    // Until a local team exists, the READY timer is held at zero, so the entrance
			    // timing starts once the team is there.
			    if (myteam == null)
			    {
			        if (m_Status == EStatus.STATUS_READY)
			            m_StatusTime = 0;
				    return;
			    }
                CGNKeeper mykeeper = myteam.m_Keeper;
                // The keeper is created lazily from the team, using the current computing object.
                if (mykeeper == null)
				{
					myteam.InitKeeper(m_Computing);
					mykeeper = myteam.m_Keeper;
				}
                // SetTeam is called only while the waiting character subgroup is inactive.
                if (m_MyWaitingChar.m_SubGroup.activeInHierarchy == false)
				{
					m_MyWaitingChar.SetTeam(myteam);
				}
				mykeeper.SetActive(true);
				// Turned 180 degrees about Y at unit scale and placed at the waiting slot; Update
				// applies it.
				mykeeper.m_BodyGameObject.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                mykeeper.SetScale(StrTALDELORFixedPoint.s_One);
				mykeeper.m_BodyGameObject.transform.position = m_MyWaitingChar.m_CharPosition;
				mykeeper.Update();

                if (m_Status == EStatus.STATUS_START)
                {
				    // The enemy is whichever of the first and last keepers is not the local one.
				    CGNKeeper enemykeeper = m_MyKeeper == m_FirstKeeper ? m_LastKeeper : m_FirstKeeper;
				    enemykeeper.SetActive(true);
				    enemykeeper.m_BodyGameObject.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                    enemykeeper.SetScale(StrTALDELORFixedPoint.s_One);
				    enemykeeper.m_BodyGameObject.transform.position = m_EnemyWaitingChar.m_CharPosition;
				    enemykeeper.Update();
				    m_WaitingMessagePanel.m_GameObject.SetActive(false);
                    if (m_EnemyWaitingChar.m_SubGroup.activeInHierarchy == false)
					{
						m_EnemyWaitingChar.SetTeam(enemykeeper.m_Owner);
					}
				    m_WaitingCancelButton.m_GameObject.SetActive(false);
                    m_EnemyWaitingChar.m_Panel.m_GameObject.SetActive(true);

				    // The enemy panel slides in from 400 units to the right over 0.7 s: x =
				    // ((px+400)(0.7-t)+px·t)/0.7, so it is px+400 at t=0 and px+200 at t=0.35.
				    // After that it rests at px and the matching sound plays once; the flag is
				    // cleared while sliding.
				    float delay = 0.7f;
				    if (m_StatusTime >= delay)
				    {
                        if (m_WaitingSoundPlayed == false)
                        {
                            CLHSSoundObject sound = null;
                            CLHSSoundObject.PlaySound(ref sound, m_Owner.m_SoundManager, 
                                "sound/game/matching_user", CGNSaveData.s_EffectVolume, false, false);
                            m_WaitingSoundPlayed = true;
                        }
					    m_EnemyWaitingChar.m_Panel.m_GameObject.transform.localPosition = m_EnemyWaitingChar.m_PanelPosition;
				    }
				    else
				    {
					    Vector3 pos = m_EnemyWaitingChar.m_PanelPosition;
					    pos.x = ((m_EnemyWaitingChar.m_PanelPosition.x + 400f) * (delay - m_StatusTime) + m_EnemyWaitingChar.m_PanelPosition.x * m_StatusTime) / delay;
					    m_EnemyWaitingChar.m_Panel.m_GameObject.transform.localPosition = pos;
			            m_WaitingSoundPlayed = false;
				    }
				    // Boss index 0 shows the VS sprite; any other index shows the special match
				    // panel.
				    if (m_GameSetting.m_BossIndex == 0)
				    {
					    m_WaitingVSSprite.m_GameObject.SetActive(true);
					    // The VS sprite shrinks from three times its size to its size over 0.5 s;
					    // at t=0.25 it is twice its size.
					    float vsshrinktime = 0.5f;
					    if (m_StatusTime > vsshrinktime)
					    {
						    m_WaitingVSSprite.m_Component.width = (int)m_WaitingVSSpriteSize.x;
						    m_WaitingVSSprite.m_Component.height = (int)m_WaitingVSSpriteSize.y;
					    }
					    else
					    {
						    Vector3 sz = ((m_WaitingVSSpriteSize * 3f) * (vsshrinktime - m_StatusTime) + m_WaitingVSSpriteSize * m_StatusTime) / vsshrinktime;
						    sz.z = 1f;
						    m_WaitingVSSprite.m_Component.width = (int)sz.x;
						    m_WaitingVSSprite.m_Component.height = (int)sz.y;
					    }
				    }
				    else
				    {
						// The special match panel is filled once, when it is first activated, with
						// the enemy nickname copied from the waiting label, the portrait and the
						// emblem bonus.
						if (m_SpecialMatchPanel.m_GameObject.activeInHierarchy == false)
						{
							m_SpecialMatchPanel.m_GameObject.SetActive(true);
							m_SpecialMatchNameLabel.m_Component.text = m_EnemyWaitingChar.m_NicknameLabel.m_Component.text;
                            // Portrait code 0 shows a texture from the owner's URL; any other code
                            // sets up the sprite from the code.
                            if (enemykeeper.m_Owner.m_PortraitCode == 0)
                            {
                                m_SpecialMatchPortrait.SetURL(enemykeeper.m_Owner.m_PortraitURL);
                                m_SpecialMatchPortrait.ShowTexture();
                            }
                            else
                            {
                                CGNTeam.SetupPortraitSprite(m_SpecialMatchPortrait.m_UISprite,
                                enemykeeper.m_Owner.m_PortraitCode, enemykeeper.m_Owner.m_PortraitURL);
                                m_SpecialMatchPortrait.ShowSprite();
                            }
							m_SpecialMatchRewardLabel.m_Component.text = m_GameSetting.m_EmblemBonus.ToString();
						}
				    }
				}
			    // Reached only when the waiting panel is active and the local team exists.
			    UpateAllPlayerKeepersWhenTeamSetting();
			}
			else
			{
				HideWaitingUI();
			}
		}
		else
		{
			HideWaitingUI();
		}
		// m_UpdateCount counts down one per frame. At 2 both keepers are enabled but visually
		// hidden and SetupTotalResult runs; at 0 they and the title are shown. Other nonzero
		// values return early. Example from 3: the first frame sets up, the second waits, the
		// third shows and continues below.
		if (m_Status == EStatus.STATUS_TOTALRESULT)
		{
			m_KickerTargetView.SetActive(false);
			m_KeeperTargetView.SetActive(false);
            m_ReplayMessagePanel.m_GameObject.SetActive(false);
            if (m_UpdateCount > 0)
            {
                --m_UpdateCount;
                if (m_UpdateCount == 0)
                {
                    m_FirstKeeper.SetActiveVisualOnly(true);
                    m_LastKeeper.SetActiveVisualOnly(true);
                    m_ResultTitleLabel.m_GameObject.SetActive(true);
                    
                }
                else if (m_UpdateCount == 2)
                {
                    m_FirstKeeper.SetActiveGameObjects(true);
                    m_FirstKeeper.SetActiveVisualOnly(false);
                    m_LastKeeper.SetActiveGameObjects(true);
                    m_LastKeeper.SetActiveVisualOnly(false);
                    SetupTotalResult();
                    return;
                }
                else return;
            }
            
			// m_StatusTime advances only after the countdown is over.
			m_StatusTime += CLHSTime.s_DeltaTime;
            
            CheckEmoticonUI();

            CGNSaveData saveData = CGNGame.s_Singleton.m_Value.m_SaveData;

            // Until the total result panel is shown, only the streak banner and the ridicule
            // exchange are handled.
            if (m_TotalResultPanel.activeInHierarchy == false)
            {
                if (IsMultiPlay() && m_GameType != EGameType.GAME_FRIENDMATCH)
                {
                    const float showingTime = 2.5f;
                    // After 2.5 s, a streak longer than one shows the banner, with wins taking
                    // precedence; a single win or loss shows nothing.
                    if (m_StatusTime > showingTime)
                    {
                        if (m_WinLosePanel.m_GameObject.activeInHierarchy == false)
                        {
                            CLHSOutStringManager outstring = CLHSOutStringManager.s_Singleton;
                            if (saveData.m_NumSerialWins > 1)
                            {
                                m_WinLoseLabel.m_Component.text = saveData.m_NumSerialWins + outstring.GetOutString("serialwins");
                                m_WinLoseLabel.m_Component.color = Color.green;
                                m_WinLosePanel.m_GameObject.SetActive(true);
                            }

                            else if (saveData.m_NumSerialLoses > 1)
                            {
                                m_WinLoseLabel.m_Component.text = saveData.m_NumSerialLoses + outstring.GetOutString("serialloses");
                                m_WinLoseLabel.m_Component.color = Color.red;
                                m_WinLosePanel.m_GameObject.SetActive(true);
                            }
                        }
                        
                        if (m_WinLosePanel.m_GameObject.activeInHierarchy)
                        {
                            // The banner font shrinks from 120 to 40 over 0.3 s after it appears,
                            // so it is 80 at 0.15 s. The outline distance is size/20, from 6 down
                            // to 2. The streak sound plays on the frame the size first reaches 40,
                            // detected by the label still being larger.
                            const float delayInterval = 0.3f;
                            float startTime = m_StatusTime - showingTime;
                            const int originalfontSize = 40;
                            const int startFontSize = 120;
                            int fontSize = (int)(((startFontSize) * (delayInterval - startTime) + originalfontSize * startTime) / delayInterval);
                            if (fontSize < originalfontSize)
                                fontSize = originalfontSize;
                            float distance = fontSize / 20f;
                            if (m_WinLoseLabel.m_Component.fontSize > originalfontSize &&
                                fontSize == originalfontSize)
                            {
                                string path;
                                if (saveData.m_NumSerialWins > 1)
                                    path = "sound/game/winning_streak";
                                else
                                    path = "sound/game/losing_streak";
                                CLHSSoundObject sound = null;
                                CLHSSoundObject.PlaySound(ref sound, m_Owner.m_SoundManager, path,
                                    CGNSaveData.s_EffectVolume, false, false);
                            }
                            m_WinLoseLabel.m_Component.fontSize = fontSize;
                            m_WinLoseLabel.m_Component.effectDistance = Vector2.one * distance;
                        }
                    }
                }
                // Once a ridicule counts as received, the result panel waits for
                // s_TotalResultDelayTime. During its last second the banner is hidden and the
                // screen change effect is run.
                if (m_RidiculeReceived)
                {
                    if (m_StatusTime < s_TotalResultDelayTime)
                    {
                        if (m_StatusTime >= s_TotalResultDelayTime - 1f)
                        {
                            m_WinLosePanel.m_GameObject.SetActive(false);
                            ShowScreenChangeEffect(0.3f, 1.0f, 0.3f, false);
                        }
                        return;
                    }
                }
                else
                {
                    // Before then, a pending ridicule is sent for the local team first; otherwise,
                    // after 2 s, the wait ends by marking it received. Either way this frame
                    // returns.
                    if (m_RidiculeReady)
                    {
                        m_Addon.SendRidicule(m_MyKeeper.m_Owner);
                        m_RidiculeReady = false;
                    }
                    else if (m_StatusTime >= 2f)
                    {
                        m_RidiculeReceived = true;
                    }
                    return;
                }
            }
            // A negative m_TotalResultTime calls ShowTotalResultUI; otherwise the time grows each
            // frame and drives the counters below.
            if (m_TotalResultTime < 0f)
                ShowTotalResultUI();
            else
                m_TotalResultTime += CLHSTime.s_DeltaTime;

            // The EXP clock starts at zero once the total EXP count has finished, and it grows
            // from then on.
            if (m_EXPTime >= 0f)
                m_EXPTime += CLHSTime.s_DeltaTime;
            {
                // The ridicule group slides up into place over the first second: y = 37-(1-t)*100,
                // which is -63 at t=0 and -13 at t=0.5, then stays at 37.
                Vector3 pos = m_RidiculeShowSubGroup.transform.localPosition;
                if (m_TotalResultTime >= 1f)
                    pos.y = 37f;
                else
                    pos.y = 37 - (1 - m_TotalResultTime) * 100f;
                m_RidiculeShowSubGroup.transform.localPosition = pos;
            }
            {
                int newlevel = CGNSaveData.GetLevelFromEXP(m_NewEXP);
                int currentlevel = CGNSaveData.GetLevelFromEXP(m_CurrentEXP);
                // The EXP bar runs for end = 2·(gain / next cost at the new level) seconds.
                // Example: a gain of 50 with a next cost of 200 gives 0.5 s, and at t=0.25 the
                // shown EXP is halfway between old and new.
                float end = ((float)(m_NewEXP - m_OldEXP) /
                            (float)CGNSaveData.GetNextEXPCost(newlevel)) * 2f;
                if (m_EXPTime < 0f)
                    m_CurrentEXP = m_OldEXP;
                else if (m_EXPTime > end)
                    m_CurrentEXP = m_NewEXP;
                else
                {
                    m_CurrentEXP = (int)((m_OldEXP * (end - m_EXPTime) +
                        m_NewEXP * m_EXPTime) / end);
                    m_CountUpSound1.Resume();
                }
                int resultlevel = CGNSaveData.GetLevelFromEXP(m_CurrentEXP);
                
                
                m_ResultLevelLabel.m_Component.text = resultlevel.ToString();
                // currentlevel comes from the shown EXP before this frame's step, so the level-up
                // panel appears at the keeper's feet, with its sound, on a frame where the count
                // crosses a level.
                if (currentlevel != resultlevel)
                {
                    m_LevelUpPanel.m_GameObject.SetActive(true);
                    SetUIPositionFromWorldPosition(m_LevelUpPanel.m_GameObject, (m_MyKeeper.m_RToeTransform.position +
                        m_MyKeeper.m_LToeTransform.position) / 2f);
                    CLHSSoundObject sound = null;
                    CLHSSoundObject.PlaySound(ref sound, m_Owner.m_SoundManager,
                        "sound/game/levelup", CGNSaveData.s_EffectVolume, false, false);
                }

                if (m_NewAchievement != null)
                {
                    m_AchievementPanel.m_GameObject.SetActive(true);
                    m_AchievementNameLabel.m_Component.text = CLHSOutStringManager.s_Singleton.GetOutString(m_NewAchievement.m_Name);
                }

                // The fill is the progress within the shown level: (EXP minus the total EXP of
                // that level) divided by its next cost.
                int totalEXP = CGNSaveData.GetTotalEXP(resultlevel);
                int nextEXP = CGNSaveData.GetNextEXPCost(resultlevel);
                m_ResultEXPBar.m_Component.fillAmount = (float)(m_CurrentEXP - totalEXP) / (float)nextEXP;
            }

            m_TotalEXP.Update(m_TotalResultTime);

            m_TouchGoalGold.Update(m_TotalResultTime);
            m_KeeperGrapGold.Update(m_TotalResultTime);
            m_WinBonusGold.Update(m_TotalResultTime);
            m_GameGoldView.Update(m_TotalResultTime);
            m_TotalGold.Update(m_TotalResultTime);
            // Quit stays disabled until every counter is done. Rank is updated first, then total
            // EXP is counted, and when that finishes the EXP clock starts. The && chain advances a
            // counter only after every earlier one has returned false.
            m_QuitButton.m_Component.isEnabled = false;
            if (m_RankPoint.Update(m_TotalResultTime) == false)
            {
                if (m_TotalEXP.UpdatePointCount(m_CountUpSound2) == false)
                {
                    if (m_EXPTime < 0f)
                        m_EXPTime = 0f;
                    if (m_TouchGoalGold.UpdatePointCount(m_CountUpSound2) == false
                     && m_KeeperGrapGold.UpdatePointCount(m_CountUpSound2) == false
                     && m_WinBonusGold.UpdatePointCount(m_CountUpSound2) == false
                     && m_GameGoldView.UpdatePointCount(m_CountUpSound2) == false
                     && m_TotalGold.UpdatePointCount(m_CountUpSound2) == false
                     && m_RankPoint.UpdatePointCount(m_CountUpSound2) == false)
                    {
                        m_QuitButton.m_Component.isEnabled = true;
                    }
                }
            }

            // Keeps the win effect horizontally centred between the local keeper's toes.
            Transform win = CLHSUtilFuncs.FindTransformRecursively(m_MyKeeper.m_GroundBallNode.transform,
                c_WinEffectName);
            if (win != null)
            {
                Vector3 pos = win.position;
                pos.x = (m_MyKeeper.m_RToeTransform.position.x + m_MyKeeper.m_LToeTransform.position.x) / 2f;
                win.position = pos;
            }
		}
	}
    #endregion

    /// <summary>
    /// Abstract extension point that holds the owning stage. Subclasses supply team lookup and the
    /// stage events and messages; this file calls GetMyTeam while waiting and SendRidicule during
    /// the result.
    /// </summary>
    public abstract class CStageAddon
    {
        protected CGNStageClient m_Owner;
        public CStageAddon(CGNStageClient owner) { m_Owner = owner; }
        public abstract void Start();
        public abstract void Dispose();
        public abstract void Update();

        public abstract void ComputeIsEnded(CGNTeam team, CGNComputing.EStatus status);
        public abstract void WaitKickStarted(CGNTeam team);
        public abstract void KickStart(CGNTeam team);
        public abstract void KeeperReady(CGNTeam team);
        public abstract int GetNumTeams();
        public abstract CGNTeam GetTeam(long userindex);
        public abstract CGNTeam GetTeamWithIndex(int index);
        public abstract CGNTeam GetMyTeam();
        public abstract void SendRidicule(CGNTeam team);
        public abstract void ProcessCommand_UseOneTimeItem(CGNTeam team, Int16 itemid);


        public abstract void SendEmoticon(CGNTeam team, int code);
        public abstract void SendRematch(CGNTeam team, int code);
    }
    #region Ridicule
    /// <summary>
    /// Takes only the first ridicule, and only when both keepers exist; later calls return with no
    /// change. Setting m_RidiculeReceived lets the result timeline in UpdateOutGameUI move on even
    /// when the message is empty, in which case the show panel is hidden.
    /// </summary>
    public void SetRidicule(CGNTeam sender, string msg, string font)
    {
        if (m_FirstKeeper == null || m_LastKeeper == null)
            return;
        if (m_RidiculeReceived)
            return;
        m_RidiculeReceived = true;
        if (string.IsNullOrEmpty(msg))
        {
            m_RidiculeShowPanel.m_GameObject.SetActive(false);
            return;
        }

        m_RidiculeShowPanel.m_GameObject.SetActive(true);

        m_RidiculeSenderTeam = sender;
        SetupRidiculeNickAndPortrait(sender);
        m_RidiculeMessageLabel.m_Component.text = msg;
        // The font is applied after the text is set.
        CLHSNGUIFuncs.SetupLabelFont(m_RidiculeMessageLabel.m_Component, font);

        // The complaint button is hidden each time a ridicule is shown.
        m_RidiculeComplaintButton.m_GameObject.SetActive(false);
    }
    #endregion
}
