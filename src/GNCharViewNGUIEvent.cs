/*
 * Defers NGUI callbacks so that character-screen handlers run in the fixed-step loop rather than
 * inside NGUI's event dispatch. Each event method reads CGNCharUI.s_Singleton.m_Value at event
 * time and, when it is set, adds a delegate bound to that instance to the single m_Queue. A
 * handler queued before the screen is replaced therefore still goes to the old instance. Event
 * data that NGUI exposes only during dispatch (the clicked button, a toggle's state, an input's
 * text) is read at once and copied into the queued delegate. Fixed numbers, bools and enum members
 * let several events share one handler. FixedUpdate calls the queue's Update, and pausing or
 * destroying the component calls ClearQueue on it.
 */
using UnityEngine;
using TALDELOR;

/// <summary>
/// NGUI event receiver of the character screen's event objects (CharItemEvent, CharSpecialEvent,
/// FriendEvent, AchievementEvent, RankingEvent and the panels' buttons): each On...Click,
/// On...Activate, On...Change or On...Submit queues the CGNCharUI handler of the same name, run
/// in FixedUpdate; nothing is queued while no character screen exists.
/// </summary>
public class GNCharViewNGUIEvent : MonoBehaviour
{
	/// <summary>
	/// The one queue shared by every event method below; FixedUpdate is the only place that calls
	/// its Update.
	/// </summary>
	private CLHSEventFuncQueue m_Queue = new CLHSEventFuncQueue();

	public GNCharViewNGUIEvent()
	{
	}

	public void Start()
	{
	}

	public void FixedUpdate()
	{
		// Runs once per fixed timestep, so an event arriving between two steps waits for the next
		// one; Unity may run several fixed steps in a frame or none, so this delay is not
		// constant.
		m_Queue.Update();
	}
	public void OnApplicationPause(bool paused)
	{
		// The paused flag is ignored, so the queue is cleared both when the application pauses and
		// when it resumes.
		m_Queue.ClearQueue();
	}
	public void OnDestroy()
	{
		// Clearing here keeps the queue from holding delegates bound to CGNCharUI instances once
		// this component is gone.
		m_Queue.ClearQueue();
	}

	// Buttons
	public void OnAchievementClick()
	{
		// The singleton is read twice, once for the null check and once for the method group.
		// Converting the method group binds the delegate to the instance current at this moment,
		// so the queue holds that instance's handler, not a later one's.
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.AchievementClicked);
	}
	public void OnAchievementOutClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.AchievementOutClicked);
	}
	public void OnAgilityUpClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.AgilityUpClicked);
	}
	public void OnAskCloseClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.AskCloseClicked);
	}
	public void OnAskSendClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.AskSendClicked);
	}
	public void OnBillingCloseClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.BillingCloseClicked);
	}
	public void OnBillingResultCloseClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.BillingResultCloseClicked);
	}
	public void OnBlockMsgClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.BlockMsgClicked);
	}
	public void OnBuy30DClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.Buy30DClicked);
	}
	public void OnBuy7DClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.Buy7DClicked);
	}
	public void OnBuyInfClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.BuyInfClicked);
	}
	public void OnBuyItemOptionCancelClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.BuyItemOptionCancelClicked);
	}
	public void OnCancelClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.CancelClicked);
	}
	public void OnCharGoldClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.CharGoldClicked);
	}
	public void OnCouponClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.CouponClicked);
	}
	public void OnCouponUICloseClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.CouponUICloseClicked);
	}
	public void OnFriendNextClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.FriendNextClicked);
	}
	public void OnFriendPlayClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.FriendPlayClicked);
	}
	public void OnFriendPreviousClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.FriendPreviousClicked);
	}
	public void OnFriendUIOutClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.FriendUIOutClicked);
	}
	public void OnGiftClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.GiftClicked);
	}
	public void OnGoldChargeCloseClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.GoldChargeCloseClicked);
	}
	public void OnGoldExchangeCloseClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.GoldExchangeCloseClicked);
	}
	public void OnInfoAgreeClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.InfoAgreeClicked);
	}
	public void OnInitSettingCancelClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.InitSettingCancelClicked);
	}
	public void OnInitSettingConfirmClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.InitSettingConfirmClicked);
	}
	public void OnKakaoClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.KakaoClicked);
	}
	public void OnKakaoLoginClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.KakaoLoginClicked);
	}
	public void OnLikeClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.LikeClicked);
	}
	public void OnLogoutClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.LogoutClicked);
	}
	public void OnMailClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.MailClicked);
	}
	public void OnMailCloseClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.MailCloseClicked);
	}
	public void OnMultiInviteClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.MultiInviteClicked);
	}
	public void OnMultiInviteCloseClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.MultiInviteCloseClicked);
	}
	public void OnMyInfoClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.MyInfoClicked);
	}
	public void OnNoLoginClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.NoLoginClicked);
	}
	public void OnNoticeClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.NoticeClicked);
	}
	public void OnNoticeUICloseClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.NoticeUICloseClicked);
	}
	public void OnOKClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.OKClicked);
	}
	public void OnOutClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.OutClicked);
	}
	public void OnPointClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.PointClicked);
	}
	public void OnPolicyConfirmClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.PolicyConfirmClicked);
	}
	public void OnPortraitDetailButtonClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.PortraitDetailButtonClicked);
	}
	public void OnPowerUpClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.PowerUpClicked);
	}
	public void OnProfileCloseClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.ProfileCloseClicked);
	}
	public void OnProfileConfirmClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.ProfileConfirmClicked);
	}
	public void OnPurchaseClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.PurchaseClicked);
	}
	public void OnRankingNextClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.RankingNextClicked);
	}
	public void OnRankingPreviousClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.RankingPreviousClicked);
	}
	public void OnReversingFriendCloseClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.ReversingFriendCloseClicked);
	}
	public void OnRevertClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.RevertClicked);
	}
	public void OnRewardCloseClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.RewardCloseClicked);
	}
	public void OnSendCouponClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.SendCouponClicked);
	}
	public void OnSerialLoginCloseClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.SerialLoginCloseClicked);
	}
	public void OnSettingAskClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.SettingAskClicked);
	}
	public void OnSettingClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.SettingClicked);
	}
	public void OnSettingCloseClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.SettingCloseClicked);
	}
	public void OnUnregisterClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.UnregisterClicked);
	}
	public void OnWebCloseClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.WebCloseClicked);
	}
	public void OnWorldRankingClick()
	{
		// The handler queued here is ShowWorldRakingUI; its close counterpart below queues
		// WorldRakingUICloseClicked.
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.ShowWorldRakingUI);
	}
	public void OnWorldRakingUICloseClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.WorldRakingUICloseClicked);
	}
	public void OnBuyClick()
	{
		// The clicked button tells the handler which row it belongs to.
		if (CGNCharUI.s_Singleton.m_Value != null && UIButton.current != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.BuyClicked, UIButton.current.gameObject);
	}
	public void OnInviteClick()
	{
		// The clicked button tells the handler which row it belongs to.
		if (CGNCharUI.s_Singleton.m_Value != null && UIButton.current != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.InviteClicked, UIButton.current.gameObject);
	}
	public void OnAchievementAwardClick()
	{
		// The instance is copied to a local so the anonymous delegate captures this reference
		// instead of re-reading the singleton when the queue runs it. A screen replaced or cleared
		// in between does not change which instance is called.
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIButton.current != null)
		{
			// The button's GameObject is copied before the delegate is built. A delegate that read
			// UIButton.current itself would do so at run time, when it no longer refers to this
			// click.
			GameObject button = UIButton.current.gameObject;
			m_Queue.Add(delegate { ui.AchievementAwardClicked(button); });
		}
	}
	public void OnEmblemBuyClick()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIButton.current != null)
		{
			GameObject button = UIButton.current.gameObject;
			m_Queue.Add(delegate { ui.EmblemBuyClicked(button); });
		}
	}
	public void OnGoldChargeClick()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIButton.current != null)
		{
			GameObject button = UIButton.current.gameObject;
			m_Queue.Add(delegate { ui.GoldChargeClicked(button); });
		}
	}
	public void OnGoldExchangeClick()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIButton.current != null)
		{
			GameObject button = UIButton.current.gameObject;
			m_Queue.Add(delegate { ui.GoldExchangeClicked(button); });
		}
	}
	public void OnMailNextClick()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIButton.current != null)
		{
			GameObject button = UIButton.current.gameObject;
			m_Queue.Add(delegate { ui.MailNextClicked(button); });
		}
	}
	public void OnMainPreviousClick()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIButton.current != null)
		{
			GameObject button = UIButton.current.gameObject;
			// Queues MailPreviousClicked with the clicked button, pairing with OnMailNextClick
			// above.
			m_Queue.Add(delegate { ui.MailPreviousClicked(button); });
		}
	}
	public void OnNoticeNextClick()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIButton.current != null)
		{
			GameObject button = UIButton.current.gameObject;
			m_Queue.Add(delegate { ui.NoticeNextClicked(button); });
		}
	}
	public void OnNoticePreviousClick()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIButton.current != null)
		{
			GameObject button = UIButton.current.gameObject;
			m_Queue.Add(delegate { ui.NoticePreviousClicked(button); });
		}
	}
	public void OnPortraitButtonClick()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIButton.current != null)
		{
			// Unlike the other row buttons, this captures the UIButton component rather than its
			// GameObject, so PortraitButtonClicked receives a UIButton.
			UIButton button = UIButton.current;
			m_Queue.Add(delegate { ui.PortraitButtonClicked(button); });
		}
	}
	public void OnBuySpecial1Click()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.BuySpecialClicked, 1);
	}
	public void OnBuySpecial3Click()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.BuySpecialClicked, 3);
	}
	public void OnBuySpecial10Click()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.BuySpecialClicked, 10);
	}
	public void OnBuyCountableService1Click()
	{
		// Same scheme with BuyCountableServiceClicked: the numbers 1, 2 and 3 are all that
		// separate these three buttons.
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.BuyCountableServiceClicked, 1);
	}
	public void OnBuyCountableService2Click()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.BuyCountableServiceClicked, 2);
	}
	public void OnBuyCountableService3Click()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.BuyCountableServiceClicked, 3);
	}
	public void OnBackNumber10UpClick()
	{
		// Up and Down share one handler and pass +1 or -1. For example, OnBackNumber10DownClick
		// queues BackNumber10Clicked with -1, and the next pair does the same with
		// BackNumber1Clicked.
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.BackNumber10Clicked, 1);
	}
	public void OnBackNumber10DownClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.BackNumber10Clicked, -1);
	}
	public void OnBackNumber1UpClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.BackNumber1Clicked, 1);
	}
	public void OnBackNumber1DownClick()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.BackNumber1Clicked, -1);
	}
	public void OnLeftClick()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null)
		{
			// A bool picks the direction for the single LeftOrRightClicked handler: false for left
			// here, true for right below. There is no UIButton check, so these queue even when
			// called outside a click.
			m_Queue.Add(delegate { ui.LeftOrRightClicked(false); });
		}
	}
	public void OnRightClick()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null)
		{
			m_Queue.Add(delegate { ui.LeftOrRightClicked(true); });
		}
	}

	// Toggles: only the one turned on acts (a group turns the others off first).
	public void OnEquipActivate()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		// NGUI raises a toggle's change event on both transitions and sets UIToggle.current only
		// during that call. A missing toggle or a value of false leaves the queue untouched.
		if (ui != null && UIToggle.current != null && UIToggle.current.value)
		{
			// Method-group form, as with the buttons: the delegate is bound to ui and the toggle
			// itself is not passed on.
			m_Queue.Add(ui.EquipActivated);
		}
	}
	public void OnStoreActivate()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIToggle.current != null && UIToggle.current.value)
		{
			m_Queue.Add(ui.StoreActivated);
		}
	}
	public void OnSpecialActivate()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIToggle.current != null && UIToggle.current.value)
		{
			m_Queue.Add(ui.SpecialActivated);
		}
	}
	public void OnSkillSystemActivate()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIToggle.current != null && UIToggle.current.value)
		{
			m_Queue.Add(ui.SkillSystemActivated);
		}
	}
	public void OnUpgradeActivate()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIToggle.current != null && UIToggle.current.value)
		{
			m_Queue.Add(ui.UpgradeActivated);
		}
	}
	public void OnBodyTemplateActivate()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIToggle.current != null && UIToggle.current.value)
		{
			m_Queue.Add(ui.BodyTemplateActivated);
		}
	}
	public void OnHeadTemplateActivate()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIToggle.current != null && UIToggle.current.value)
		{
			m_Queue.Add(ui.HeadTemplateActivated);
		}
	}
	public void OnHairTemplateActivate()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIToggle.current != null && UIToggle.current.value)
		{
			m_Queue.Add(ui.HairTemplateActivated);
		}
	}
	public void OnGlovesTemplateActivate()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIToggle.current != null && UIToggle.current.value)
		{
			m_Queue.Add(ui.GlovesTemplateActivated);
		}
	}
	public void OnShoesTemplateActivate()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIToggle.current != null && UIToggle.current.value)
		{
			m_Queue.Add(ui.ShoesTemplateActivated);
		}
	}
	public void OnMaleActivate()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIToggle.current != null && UIToggle.current.value)
		{
			m_Queue.Add(ui.MaleActivated);
		}
	}
	public void OnFemaleActivate()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIToggle.current != null && UIToggle.current.value)
		{
			m_Queue.Add(ui.FemaleActivated);
		}
	}
	public void OnAskAgreeActivate()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIToggle.current != null && UIToggle.current.value)
		{
			m_Queue.Add(ui.AskAgreeActivated);
		}
	}
	public void OnPrivacyOrTOAActivate()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIToggle.current != null && UIToggle.current.value)
		{
			m_Queue.Add(ui.PrivacyOrTOAActivated);
		}
	}

	// Special tiles: On{title}Activate with the catalogue titles of the potions 30000-30003 and the services.
	public void OnKickBoosterActivate()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIToggle.current != null && UIToggle.current.value)
		{
			// The enum member is a constant inside the anonymous delegate, so the four potion
			// toggles share PotionActivated and differ only in the CGNShopItem.EOneTime value
			// passed.
			m_Queue.Add(delegate { ui.PotionActivated(CGNShopItem.EOneTime.ONETIME_KICKBOOSTER); });
		}
	}
	public void OnKickAccuracyActivate()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIToggle.current != null && UIToggle.current.value)
		{
			m_Queue.Add(delegate { ui.PotionActivated(CGNShopItem.EOneTime.ONETIME_KICKACCURACY); });
		}
	}
	public void OnCatchBoosterActivate()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIToggle.current != null && UIToggle.current.value)
		{
			m_Queue.Add(delegate { ui.PotionActivated(CGNShopItem.EOneTime.ONETIME_CATCHBOOSTER); });
		}
	}
	public void OnCatchBigHandActivate()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIToggle.current != null && UIToggle.current.value)
		{
			m_Queue.Add(delegate { ui.PotionActivated(CGNShopItem.EOneTime.ONETIME_CATCHBIGHAND); });
		}
	}
	public void OnEXPBoosterActivate()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIToggle.current != null && UIToggle.current.value)
		{
			// The service toggles use ServiceActivated with a CGNShopService.EService member in
			// the same way; the last of them, OnChangeBackNumberActivate, passes
			// SERVICE_CHANGEBACKNUMBER.
			m_Queue.Add(delegate { ui.ServiceActivated(CGNShopService.EService.SERVICE_EXPBOOSTER); });
		}
	}
	public void OnRankBoosterActivate()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIToggle.current != null && UIToggle.current.value)
		{
			m_Queue.Add(delegate { ui.ServiceActivated(CGNShopService.EService.SERVICE_RANKBOOSTER); });
		}
	}
	public void OnHot7Activate()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIToggle.current != null && UIToggle.current.value)
		{
			m_Queue.Add(delegate { ui.ServiceActivated(CGNShopService.EService.SERVICE_HOT7); });
		}
	}
	public void OnChangeBackNumberActivate()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIToggle.current != null && UIToggle.current.value)
		{
			m_Queue.Add(delegate { ui.ServiceActivated(CGNShopService.EService.SERVICE_CHANGEBACKNUMBER); });
		}
	}

	// Sliders and inputs
	public void OnEffectVolumeChange()
	{
		// Neither the slider nor its value is passed on. By the time FixedUpdate runs the handler,
		// the slider may have moved again.
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.EffectVolumeChanged);
	}
	public void OnMusicVolumeChange()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.MusicVolumeChanged);
	}
	public void OnAskTitleSubmit()
	{
		// These three submit events pass no text, unlike the three below that capture the input's
		// value.
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.AskTitleSubmitted);
	}
	public void OnAskEMailSubmit()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.AskEMailSubmitted);
	}
	public void OnAskContentSubmit()
	{
		if (CGNCharUI.s_Singleton.m_Value != null)
			m_Queue.Add(CGNCharUI.s_Singleton.m_Value.AskContentSubmitted);
	}
	public void OnCustomNNSubmit()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIInput.current != null)
		{
			// The text is copied when the submit event fires. Strings are immutable, so edits made
			// to the field before FixedUpdate do not change what CustomNNSubmitted receives. A
			// call made outside a submit finds UIInput.current null and queues nothing.
			string text = UIInput.current.value;
			m_Queue.Add(delegate { ui.CustomNNSubmitted(text); });
		}
	}
	public void OnRidiculeInputSubmit()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIInput.current != null)
		{
			string text = UIInput.current.value;
			// Same capture as above. There is no emptiness check, so an empty field still queues
			// RidiculeInputSubmitted with an empty string.
			m_Queue.Add(delegate { ui.RidiculeInputSubmitted(text); });
		}
	}
	public void OnCouponSubmit()
	{
		CGNCharUI ui = CGNCharUI.s_Singleton.m_Value;
		if (ui != null && UIInput.current != null)
		{
			string text = UIInput.current.value;
			// The handler queued is CouponSubmit, given the text captured at submit time; nothing
			// here checks the text's length or content.
			m_Queue.Add(delegate { ui.CouponSubmit(text); });
		}
	}
}
