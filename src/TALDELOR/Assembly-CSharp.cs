/*
 * Wraps a Kakao native SDK for a game, shows in-game web pages, and tracks ranking rows for
 * display. CLHSKakaoBase restores saved tokens in Init and then logs in, either from SDK callbacks
 * or by polling Update. Each login fetches the local user and the friends list, then hands control
 * to the abstract hooks that subclasses implement. Text, image and invite sends each allow one
 * pending request per kind, and invites and gifts are time-gated through shared static request
 * tables. CLHSWebView attaches a UniWebView to its GameObject on demand and wires its callbacks.
 * CGNRankingPlayer computes a player's place from earlier rows of its owner list and derives the
 * rise, fall or new marker shown in the UI.
 */
using JsonFx.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
namespace TALDELOR
{
	public abstract class CLHSKakaoBase : CLHSSocialBase
	{
		/// <summary>
		/// Fail callback used for text, image and invite sends; locally detected failures pass
		/// "TALDELOR" as status and a message code as message.
		/// </summary>
		public delegate void RequestFailHandler(string id, string status, string message);

		public delegate void RequestSuccessHandler(string id);

		public static bool s_KakaotalkLinked = false;

		/// <summary>
		/// Raw social ID of the friend whose text send is in flight, or null when none is pending;
		/// non-null blocks further text sends.
		/// </summary>
		private string m_PendingMessageID;

		private CLHSKakaoBase.RequestSuccessHandler OnUserSendMessageSuccess;

		private CLHSKakaoBase.RequestFailHandler OnUserSendMessageFail;

		private string m_PendingImageMessageID;

		private CLHSKakaoBase.RequestSuccessHandler OnUserSendImageMessageSuccess;

		private CLHSKakaoBase.RequestFailHandler OnUserSendImageMessageFail;

		private string m_PendingInviteMessageID;

		private CLHSKakaoBase.RequestSuccessHandler OnUserSendInviteMessageSuccess;

		private CLHSKakaoBase.RequestFailHandler OnUserSendInviteMessageFail;

		public bool m_InitCalled
		{
			get;
			private set;
		}

		public abstract void Logined();

		public abstract void LoginFailed();

		public abstract void FriendsListGot();

		public abstract void LikeForPageConfirmed(string pageid);

		public abstract void LikeForPageFailed(string pageid);

		public abstract void ProcessExecURL(string execurl);

		/// <summary>
		/// s_ImmediateChangeID is static, so constructing any instance sets it for every
		/// CLHSSocialBase.
		/// </summary>
		public CLHSKakaoBase()
		{
			this.m_InitCalled = false;
			CLHSSocialBase.s_ImmediateChangeID = true;
		}

		/// <summary>
		/// m_InitCalled is set even when the SDK call throws, so Update starts running its checks
		/// and then returns early on m_NotUsable.
		/// </summary>
		public void Init()
		{
			try
			{
				string accessToken = PlayerPrefs.GetString(KakaoStringKey.access_token);
				string refreshToken = PlayerPrefs.GetString(KakaoStringKey.refresh_token);
				KakaoNativeExtension.Instance.Init(accessToken, refreshToken, new KakaoResponseHandler.delegateInitComplete(this.OnInitComplete), new KakaoResponseHandler.delegateTokens(this.OnTokens));
			}
			catch
			{
				this.m_NotUsable = true;
			}
			this.m_InitCalled = true;
		}

		/// <summary>
		/// Called by the SDK after OnInitComplete asks whether the restored tokens are authorized;
		/// a false answer clears the login flag and reports LoginFailed.
		/// </summary>
		private void OnAuthorized(bool _authorized)
		{
			if (_authorized)
			{
				this.ProcessLogined();
			}
			else
			{
				base.m_Logined = false;
				this.LoginFailed();
			}
		}

		private void OnInitComplete()
		{
			KakaoNativeExtension.Instance.Authorized(new KakaoResponseHandler.delegateAuthorized(this.OnAuthorized));
		}

		/// <summary>
		/// Cached tokens count as a login only if the SDK then reports the cache valid; otherwise
		/// the user stays logged out until Login or Update succeeds.
		/// </summary>
		private void OnTokens(string accessToken, string refreshToken)
		{
			KakaoNativeExtension.Instance.updateTokenCache(accessToken, refreshToken);
			if (KakaoNativeExtension.Instance.hasValidTokenCache())
			{
				this.ProcessLogined();
			}
			else
			{
				base.m_Logined = false;
			}
		}

		public bool IsSessionValid()
		{
			return KakaoNativeExtension.Instance.hasValidTokenCache();
		}

		/// <summary>
		/// m_Logined must be set first because RequestGetMe and RequestGetFriendList return false
		/// without it. Identity and friends are reset, so stale data from a previous account is not
		/// shown while the new requests run.
		/// </summary>
		private void ProcessLogined()
		{
			base.m_Logined = true;
			this.m_RawSocialID = string.Empty;
			this.m_Friends = null;
			this.Logined();
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_NORMAL, "Kakao logined.");
			this.RequestGetMe();
			this.RequestGetFriendList();
			this.RequestGetExecURL();
		}

		private void _Login()
		{
			KakaoNativeExtension.Instance.Login(new KakaoResponseHandler.delegateLoginComplete(this.OnLoginComplete), new KakaoResponseHandler.delegateLoginError(this.OnLoginError));
		}

		/// <summary>
		/// Does nothing when the SDK failed to init, or when already logged in with a valid
		/// session; otherwise clears the user state and starts the SDK login.
		/// </summary>
		public void Login()
		{
			if (this.m_NotUsable)
			{
				return;
			}
			if (this.IsSessionValid() && base.m_Logined)
			{
				return;
			}
			this.m_RawSocialID = string.Empty;
			this.m_Friends = null;
			base.m_Logined = false;
			this._Login();
		}

		private void OnLoginComplete()
		{
			this.ProcessLogined();
		}

		private void OnLoginError(string status, string message)
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "Login failed: {0}.", new object[]
			{
				message
			});
			this.LoginFailed();
		}

		/// <summary>
		/// Keeps checking, on each call, for a session that became valid without a login callback
		/// (for example after token restore). It stops once m_Logined is true.
		/// </summary>
		public void Update()
		{
			if (!this.m_InitCalled)
			{
				return;
			}
			if (this.m_NotUsable)
			{
				return;
			}
			if (base.m_Logined)
			{
				return;
			}
			if (this.IsSessionValid())
			{
				this.ProcessLogined();
			}
		}

		/// <summary>
		/// Returns false without a request when unusable or logged out. m_RawSocialID stays empty
		/// until OnLocalUserComplete fills it.
		/// </summary>
		public bool RequestGetMe()
		{
			if (this.m_NotUsable)
			{
				return false;
			}
			if (!base.m_Logined)
			{
				return false;
			}
			this.m_RawSocialID = string.Empty;
			KakaoNativeExtension.Instance.LocalUser(new KakaoResponseHandler.delegateLocalUserComplete(this.OnLocalUserComplete), new KakaoResponseHandler.delegateLocalUserError(this.OnLocalUserError));
			return true;
		}

		/// <summary>
		/// Double quotes in the nickname are replaced with single quotes, so a nickname like A"B is
		/// stored as A'B.
		/// </summary>
		private void OnLocalUserComplete()
		{
			this.m_RawSocialID = KakaoLocalUser.Instance.userId;
			base.m_OtherID = KakaoLocalUser.Instance.hashedTalkUserId;
			base.m_Nickname = KakaoLocalUser.Instance.nickName;
			base.m_Nickname = this.m_Nickname.Replace('"', '\'');
			base.m_PicURL = KakaoLocalUser.Instance.profileImageUrl;
		}

		/// <summary>
		/// A failed profile fetch reports LoginFailed, but m_Logined is left as it was.
		/// </summary>
		private void OnLocalUserError(string status, string message)
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "Get me failed: {0}.", new object[]
			{
				message
			});
			this.LoginFailed();
		}

		/// <summary>
		/// m_Friends is null while the request is pending; OnFriendsComplete or OnFriendsError
		/// later replaces it with a list.
		/// </summary>
		public bool RequestGetFriendList()
		{
			if (this.m_NotUsable)
			{
				return false;
			}
			if (!base.m_Logined)
			{
				return false;
			}
			this.m_Friends = null;
			KakaoNativeExtension.Instance.Friends(new KakaoResponseHandler.delegateFriendsComplete(this.OnFriendsComplete), new KakaoResponseHandler.delegateFriendsError(this.OnFriendsError));
			return true;
		}

		/// <summary>
		/// Builds the list in two passes. First it adds every friend except the local user. Then it
		/// marks app friends already in the list as using this app, or appends them if they are
		/// missing. The self check compares against m_RawSocialID, which is only set once
		/// OnLocalUserComplete has run.
		/// </summary>
		private void OnFriendsComplete()
		{
			base.m_Friends = new List<CLHSSocialBase.CFriendInfo>();
			int appFriendCount = KakaoFriends.Instance.appFriends.Count;
			int friendCount = KakaoFriends.Instance.friends.Count;
			for (int i = 0; i < friendCount; i++)
			{
				KakaoFriends.Friend friend = KakaoFriends.Instance.friends[i];
				if (!(friend.userid == this.m_RawSocialID))
				{
					CLHSSocialBase.CFriendInfo info = new CLHSSocialBase.CFriendInfo();
					info.m_RawSocialID = friend.userid;
					info.m_ID = CLHSCommonDatum.GetUIDWithPlatform(CLHSCommonDatum.EPlatform.PF_KAKAO, info.m_RawSocialID);
					info.m_OtherID = friend.m_HashTalkID;
					info.m_Nickname = friend.nickname;
					info.m_PortraitURL = friend.profileImageUrl;
					this.m_Friends.Add(info);
				}
			}
			for (int j = 0; j < appFriendCount; j++)
			{
				KakaoFriends.Friend appFriend = KakaoFriends.Instance.appFriends[j];
				// GetFriend is passed the SDK's raw userid here; entries appended below get no
				// m_OtherID.
				CLHSSocialBase.CFriendInfo friendInfo = this.GetFriend(appFriend.userid);
				if (friendInfo != null)
				{
					friendInfo.m_UsingThisApp = true;
				}
				else
				{
					friendInfo = new CLHSSocialBase.CFriendInfo();
					friendInfo.m_RawSocialID = appFriend.userid;
					friendInfo.m_ID = CLHSCommonDatum.GetUIDWithPlatform(CLHSCommonDatum.EPlatform.PF_KAKAO, friendInfo.m_RawSocialID);
					friendInfo.m_Nickname = appFriend.nickname;
					friendInfo.m_PortraitURL = appFriend.profileImageUrl;
					friendInfo.m_UsingThisApp = true;
					this.m_Friends.Add(friendInfo);
				}
			}
			// The linked flag depends only on the plain friends count, so an account with app
			// friends but zero friends is reported as not linked.
			CLHSKakaoBase.s_KakaotalkLinked = (friendCount > 0);
			this.FriendsListGot();
		}

		/// <summary>
		/// An empty list, not null, marks the fetch as finished; FriendsListGot is not called on
		/// this path.
		/// </summary>
		private void OnFriendsError(string status, string message)
		{
			CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_ERROR, "Get friends list failed: {0}.", new object[]
			{
				message
			});
			this.m_Friends = new List<CLHSSocialBase.CFriendInfo>();
		}

		public void RequestGetExecURL()
		{
		}

		/// <summary>
		/// Empty or null URLs are ignored; only a non-empty one reaches ProcessExecURL.
		/// </summary>
		private void OnGetExecuteUrlComplete(string executeUrl)
		{
			if (!string.IsNullOrEmpty(executeUrl))
			{
				this.ProcessExecURL(executeUrl);
			}
		}

		/// <summary>
		/// The pending ID and both handlers are copied and cleared before the user callback runs. A
		/// callback can then start a new request of the same kind without _CheckMultiRequest
		/// rejecting it, and without its newly stored handlers being wiped afterwards.
		/// </summary>
		private void _OnRequestSuccess(ref string id, ref CLHSKakaoBase.RequestSuccessHandler success, ref CLHSKakaoBase.RequestFailHandler fail)
		{
			string pendingid = id;
			CLHSKakaoBase.RequestSuccessHandler requestSuccessHandler = success;
			id = null;
			success = null;
			fail = null;
			if (requestSuccessHandler != null)
			{
				requestSuccessHandler(pendingid);
			}
		}

		/// <summary>
		/// Clears the pending state before invoking the fail handler, for the same reason as
		/// _OnRequestSuccess, and passes the SDK status and message through.
		/// </summary>
		private void _OnRequestFail(ref string id, ref CLHSKakaoBase.RequestSuccessHandler success, ref CLHSKakaoBase.RequestFailHandler fail, string status, string msg)
		{
			string pendingid = id;
			CLHSKakaoBase.RequestFailHandler requestFailHandler = fail;
			id = null;
			success = null;
			fail = null;
			if (requestFailHandler != null)
			{
				requestFailHandler(pendingid, status, msg);
			}
		}

		/// <summary>
		/// Returns true only when nothing of this kind is pending. Otherwise the new caller's fail
		/// handler gets the new target ID with msgcode, and the request already in flight is left
		/// untouched.
		/// </summary>
		private bool _CheckMultiRequest(string pendingid, string id, CLHSKakaoBase.RequestFailHandler fail, string msgcode)
		{
			if (pendingid != null)
			{
				if (fail != null)
				{
					fail(id, "TALDELOR", msgcode);
				}
				return false;
			}
			return true;
		}

		private void OnSendMessageSuccess()
		{
			this._OnRequestSuccess(ref this.m_PendingMessageID, ref this.OnUserSendMessageSuccess, ref this.OnUserSendMessageFail);
		}

		private void OnSendMessageFail(string status, string msg)
		{
			this._OnRequestFail(ref this.m_PendingMessageID, ref this.OnUserSendMessageSuccess, ref this.OnUserSendMessageFail, status, msg);
		}

		/// <summary>
		/// Returns false when unusable, logged out or already sending; a false return sends
		/// nothing. On true, the friend's raw ID and the handlers are stored until the SDK calls
		/// back.
		/// </summary>
		public bool RequestSendMessage(CLHSSocialBase.CFriendInfo friend, string msg, string execurl, CLHSKakaoBase.RequestSuccessHandler onsucess, CLHSKakaoBase.RequestFailHandler onfail)
		{
			if (this.m_NotUsable)
			{
				return false;
			}
			if (!base.m_Logined)
			{
				return false;
			}
			if (!this._CheckMultiRequest(this.m_PendingMessageID, friend.m_RawSocialID, onfail, "sendmsgerr_multisend"))
			{
				return false;
			}
			this.m_PendingMessageID = friend.m_RawSocialID;
			this.OnUserSendMessageSuccess = onsucess;
			this.OnUserSendMessageFail = onfail;
			KakaoNativeExtension.Instance.SendMessage(msg, friend.m_RawSocialID, execurl, new KakaoResponseHandler.delegateSendMessageComplete(this.OnSendMessageSuccess), new KakaoResponseHandler.delegateSendMessageError(this.OnSendMessageFail));
			return true;
		}

		private void OnSendImageMessageSuccess()
		{
			this._OnRequestSuccess(ref this.m_PendingImageMessageID, ref this.OnUserSendImageMessageSuccess, ref this.OnUserSendImageMessageFail);
		}

		private void OnSendImageMessageFail(string status, string msg)
		{
			this._OnRequestFail(ref this.m_PendingImageMessageID, ref this.OnUserSendImageMessageSuccess, ref this.OnUserSendImageMessageFail, status, msg);
		}

		/// <summary>
		/// Works like RequestSendMessage but keeps its own pending slot, so one text send and one
		/// image send can be in flight at once.
		/// </summary>
		public bool RequestSendImageMessage(CLHSSocialBase.CFriendInfo friend, string templid, string imagelink, string execurl, Dictionary<string, string> metaInfo, CLHSKakaoBase.RequestSuccessHandler onsucess, CLHSKakaoBase.RequestFailHandler onfail)
		{
			if (this.m_NotUsable)
			{
				return false;
			}
			if (!base.m_Logined)
			{
				return false;
			}
			if (!this._CheckMultiRequest(this.m_PendingImageMessageID, friend.m_RawSocialID, onfail, "sendmsgerr_multisend"))
			{
				return false;
			}
			this.m_PendingImageMessageID = friend.m_RawSocialID;
			this.OnUserSendImageMessageSuccess = onsucess;
			this.OnUserSendImageMessageFail = onfail;
			KakaoNativeExtension.Instance.SendImageMessage(templid, friend.m_RawSocialID, imagelink, execurl, metaInfo, new KakaoResponseHandler.delegateSendImageMessageComplete(this.OnSendImageMessageSuccess), new KakaoResponseHandler.delegateSendImageMessageError(this.OnSendImageMessageFail));
			return true;
		}

		private void OnSendInviteMessageSuccess()
		{
			// The invite time is recorded only after the SDK confirms delivery, and it must be
			// read before _OnRequestSuccess nulls m_PendingInviteMessageID.
			SetInviteReqInfo(this.m_PendingInviteMessageID, CLHSTime.GetCurrentDateTime());
			this._OnRequestSuccess(ref this.m_PendingInviteMessageID, ref this.OnUserSendInviteMessageSuccess, ref this.OnUserSendInviteMessageFail);
		}

		private void OnSendInviteMessageFail(string status, string msg)
		{
			this._OnRequestFail(ref this.m_PendingInviteMessageID, ref this.OnUserSendInviteMessageSuccess, ref this.OnUserSendInviteMessageFail, status, msg);
		}

		/// <summary>
		/// Uses a third pending slot and the message code sendmsgerr_multiinvite. The invite
		/// timestamp is recorded only when OnSendInviteMessageSuccess runs.
		/// </summary>
		public bool RequestSendInviteImageMessage(CLHSSocialBase.CFriendInfo friend, string templ, string execurl, Dictionary<string, string> metaInfo, CLHSKakaoBase.RequestSuccessHandler onsuccess, CLHSKakaoBase.RequestFailHandler onfail)
		{
			if (this.m_NotUsable)
			{
				return false;
			}
			if (!base.m_Logined)
			{
				return false;
			}
			if (!this._CheckMultiRequest(this.m_PendingInviteMessageID, friend.m_RawSocialID, onfail, "sendmsgerr_multiinvite"))
			{
				return false;
			}
			this.m_PendingInviteMessageID = friend.m_RawSocialID;
			this.OnUserSendInviteMessageSuccess = onsuccess;
			this.OnUserSendInviteMessageFail = onfail;
			KakaoNativeExtension.Instance.SendInviteImageMessage(templ, friend.m_RawSocialID, execurl, metaInfo, new KakaoResponseHandler.delegateSendInviteImageMessageComplete(this.OnSendInviteMessageSuccess), new KakaoResponseHandler.delegateSendInviteImageMessageError(this.OnSendInviteMessageFail));
			return true;
		}

		/// <summary>
		/// Fails early through onfail with postringerr_imagenotfound when imagepath is not an
		/// existing file. An exception thrown by the SDK call is reported as postringerr_failed,
		/// and both cases return false.
		/// </summary>
		public bool RequestPostStory(string msg, string imagepath, string execurl, KakaoResponseHandler.delegatePostStoryComplete onsuccess, KakaoResponseHandler.delegatePostStoryError onfail)
		{
			if (this.m_NotUsable)
			{
				return false;
			}
			if (!base.m_Logined)
			{
				return false;
			}
			if (!File.Exists(imagepath))
			{
				if (onfail != null)
				{
					onfail("TALDELOR", "postringerr_imagenotfound");
				}
				return false;
			}
			try
			{
				// The SDK calls onsuccess or onfail when the post completes.
				KakaoNativeExtension.Instance.PostToKakaoStory(msg, imagepath, execurl, onsuccess, onfail);
			}
			catch (Exception)
			{
				if (onfail != null)
				{
					onfail("TALDELOR", "postringerr_failed");
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// A friend with no recorded invite is always invitable. An entry equal to
		/// DateTime.MinValue is never invitable. Otherwise invitation opens once more than 30 whole
		/// days have passed, so 30 days and 23 hours still gives false.
		/// </summary>
		public bool IsFriendInvitable(string friendid, int days)
		{
			DateTime invitetime;
			if (!CLHSSocialBase.s_FriendInviteRequests.TryGetValue(friendid, out invitetime))
			{
				return true;
			}
			if (invitetime == DateTime.MinValue)
			{
				return false;
			}
			return (CLHSTime.GetCurrentDateTime() - invitetime).Days > 30;
		}

		/// <summary>
		/// Returns silently when the friend is not found; the result of the send is not returned to
		/// the caller.
		/// </summary>
		public void RequestInvite(string friendid, string templ, string execurl, Dictionary<string, string> metaInfo, CLHSKakaoBase.RequestSuccessHandler onsuccess, CLHSKakaoBase.RequestFailHandler onfail)
		{
			CLHSSocialBase.CFriendInfo friend = this.GetFriend(friendid);
			if (friend == null)
			{
				return;
			}
			this.RequestSendInviteImageMessage(friend, templ, execurl, metaInfo, onsuccess, onfail);
		}

		/// <summary>
		/// Without a recorded gift the answer is always true. Otherwise days selects the period: 0
		/// always allows, 1 needs a different day, 7 needs a different week, and any other value
		/// denies.
		/// </summary>
		public bool IsFriendGiftable(string friendid, int days)
		{
			DateTime gifttime;
			if (!CLHSSocialBase.s_FriendGiftRequests.TryGetValue(friendid, out gifttime))
			{
				return true;
			}
			switch (days)
			{
			case 0:
				return true;
			case 1:
				return !CLHSUtilFuncs.IsSameDay(gifttime, CLHSTime.GetCurrentDateTime());
			case 7:
				return !CLHSUtilFuncs.IsSameWeek(gifttime, CLHSTime.GetCurrentDateTime());
			default:
				return false;
			}
		}

		public void RequestGift(string friendid, string msg, string execurl, CLHSKakaoBase.RequestSuccessHandler onsuccess, CLHSKakaoBase.RequestFailHandler onfail)
		{
			CLHSSocialBase.CFriendInfo friend = this.GetFriend(friendid);
			if (friend == null)
			{
				return;
			}
			// The gift time is stored when the send is accepted, before the SDK confirms delivery,
			// so a later failed send still counts toward the gift limit.
			if (this.RequestSendMessage(friend, msg, execurl, onsuccess, onfail))
			{
				SetGiftReqInfo(friendid, CLHSTime.GetCurrentDateTime());
			}
		}

		public void RequestPost(string message, string imagelink, string execurl, KakaoResponseHandler.delegatePostStoryComplete onsuccess, KakaoResponseHandler.delegatePostStoryError onfail)
		{
			this.RequestPostStory(message, imagelink, execurl, onsuccess, onfail);
		}

		/// <summary>
		/// The linked flag is cleared before the SDK call, whatever its outcome; m_Logined is not
		/// changed here.
		/// </summary>
		public void RequestLogout(KakaoResponseHandler.delegateLogoutComplete onsuccess, KakaoResponseHandler.delegateLogoutError onfail)
		{
			CLHSKakaoBase.s_KakaotalkLinked = false;
			KakaoNativeExtension.Instance.Logout(onsuccess, onfail);
		}

		public void RequestUnregister(KakaoResponseHandler.delegateUnregisterComplete onsuccess, KakaoResponseHandler.delegateUnregisterError onfail)
		{
			CLHSKakaoBase.s_KakaotalkLinked = false;
			KakaoNativeExtension.Instance.Unregister(onsuccess, onfail);
		}
	}
}
namespace TALDELOR
{
	/// <summary>
	/// Abstract MonoBehaviour base; subclasses decide how messages sent from the page are handled.
	/// </summary>
	public abstract class CLHSWebView : MonoBehaviour
	{
		/// <summary>
		/// Reset on each real load; no other use of it appears in this class.
		/// </summary>
		private int _counter;

		public UniWebView m_WebView
		{
			get;
			private set;
		}

		public bool m_IsLoading
		{
			get;
			protected set;
		}

		private void Start()
		{
		}

		/// <summary>
		/// Reuses a UniWebView already on the GameObject or adds one, and wires callbacks only when
		/// the reference was null. After Close, the next call creates and wires a fresh component.
		/// </summary>
		public void CheckWebView()
		{
			if (this.m_WebView == null)
			{
				this.m_WebView = base.GetComponent<UniWebView>();
				if (this.m_WebView == null)
				{
					this.m_WebView = base.gameObject.AddComponent<UniWebView>();
				}
				this.SetupCallback();
			}
		}

		public string MakeURL(UniWebViewMessage message)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(message.path.Replace("^", "/").Replace(">", ":"));
			if (message.args.Count > 0)
			{
				stringBuilder.Append("?");
				int argindex = 0;
				foreach (KeyValuePair<string, string> arg in message.args)
				{
					if (argindex > 0)
					{
						stringBuilder.Append("&");
					}
					stringBuilder.AppendFormat("{0}={1}", arg.Key, arg.Value);
					argindex++;
				}
			}
			return stringBuilder.ToString();
		}

		protected abstract void OnReceivedMessage(UniWebView webView, UniWebViewMessage message);

		protected virtual void SetupCallback()
		{
			this.m_WebView.OnReceivedMessage += new UniWebView.ReceivedMessageDelegate(this.OnReceivedMessage);
			this.m_WebView.OnLoadComplete += new UniWebView.LoadCompleteDelegate(this.OnLoadComplete);
			this.m_WebView.OnWebViewShouldClose += new UniWebView.WebViewShouldCloseDelegate(this.OnWebViewShouldClose);
		}

		protected virtual void ClearCallback()
		{
			this.m_WebView.OnReceivedMessage -= new UniWebView.ReceivedMessageDelegate(this.OnReceivedMessage);
			this.m_WebView.OnLoadComplete -= new UniWebView.LoadCompleteDelegate(this.OnLoadComplete);
			this.m_WebView.OnWebViewShouldClose -= new UniWebView.WebViewShouldCloseDelegate(this.OnWebViewShouldClose);
		}

		/// <summary>
		/// Has no effect until CheckWebView has created the view. On Windows editor or player
		/// builds the load is skipped and OnLoadComplete is called directly with success, so
		/// m_IsLoading is never set there.
		/// </summary>
		public void OpenURL(string url, bool clearcache)
		{
			if (this.m_WebView == null)
			{
				return;
			}
			if (clearcache)
			{
				this.m_WebView.CleanCache();
			}
			this.m_WebView.url = url;
			if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
			{
				this.OnLoadComplete(this.m_WebView, true, string.Empty);
			}
			else
			{
				this._counter = 0;
				this.m_WebView.Load();
				this.m_IsLoading = true;
			}
		}

		/// <summary>
		/// Callbacks are removed before the component is destroyed so no event reaches this object
		/// for a view it no longer owns.
		/// </summary>
		public void Close()
		{
			if (this.m_WebView != null)
			{
				this.ClearCallback();
				this.m_WebView.Dismiss();
				UnityEngine.Object.Destroy(this.m_WebView);
			}
			this.m_WebView = null;
			this.m_IsLoading = false;
		}

		/// <summary>
		/// A successful load is shown only if it belongs to the current view; a view replaced or
		/// closed in the meantime is dismissed instead. Failures are only logged.
		/// </summary>
		protected virtual void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
		{
			this.m_IsLoading = false;
			if (success)
			{
				if (this.m_WebView == webView)
				{
					webView.Show();
				}
				else
				{
					webView.Dismiss();
				}
			}
			else
			{
				Debug.Log("Something wrong in webview loading: " + errorMessage);
			}
		}

		/// <summary>
		/// Returns true in both branches, but only the current view triggers Close.
		/// </summary>
		protected virtual bool OnWebViewShouldClose(UniWebView webView)
		{
			Debug.Log("WebView is Closing");
			if (webView == this.m_WebView)
			{
				this.Close();
				return true;
			}
			return true;
		}

		/// <summary>
		/// Runs on both pause and resume, since paused is not checked; any open view is closed
		/// either way.
		/// </summary>
		protected virtual void OnApplicationPause(bool paused)
		{
			if (this.m_WebView != null)
			{
				this.OnWebViewShouldClose(this.m_WebView);
			}
		}
	}
}
/// <summary>
/// One row of a ranking list; ranks are 1-based, and -1 means no rank.
/// </summary>
public class CGNRankingPlayer
{
	private CGNRankingManager.CRankingList m_Owner;

	public long m_Index;

	public string m_RawSocialID;

	public bool m_UsingThisApp;

	public string m_Nickname = string.Empty;

	public int m_Level;

	public string m_NickFont = string.Empty;

	public int m_PortraitCode;

	public string m_PortraitURL = string.Empty;

	public int m_NumWin;

	public int m_NumLose;

	public int m_NumDraw;

	public int m_NumAbandon;

	public TALDELOR.StrTALDELOREncryptedInt m_Point7 = 0;

	public int m_Power = 1;

	public int m_Agility = 1;

	public int m_RankingIndex;

	public int m_CurrentRanking;

	public int m_OldRanking;

	public int m_OldRankingBackup;

	public bool m_New;

	public int m_Diff;

	public string m_ID
	{
		get;
		private set;
	}

	/// <summary>
	/// m_OldRanking starts at -1, so the first CheckRankingChange after a rank appears marks the
	/// row as new.
	/// </summary>
	public CGNRankingPlayer(CGNRankingManager.CRankingList rman, long index, string id)
	{
		this.m_Owner = rman;
		this.m_Index = index;
		this.m_ID = id;
		this.m_OldRanking = -1;
		this.m_New = false;
		this.m_Diff = 0;
	}

	/// <summary>
	/// Copies identity, display fields, level and m_Point7 only; m_Index, m_Owner and all ranking
	/// fields stay as they were.
	/// </summary>
	public void CopySocialAndRankingDataFrom(CGNRankingPlayer other)
	{
		this.m_ID = other.m_ID;
		this.m_RawSocialID = other.m_RawSocialID;
		this.m_Nickname = other.m_Nickname;
		this.m_PortraitURL = other.m_PortraitURL;
		this.m_UsingThisApp = other.m_UsingThisApp;
		this.m_Level = other.m_Level;
		this.m_Point7 = other.m_Point7;
	}

	/// <summary>
	/// Rank is 1 plus the number of rows before m_RankingIndex in the owner list with a higher
	/// m_Point7. Equal scores share a rank. Example: earlier rows 50, 40 and 40 with this row at 40
	/// give rank 2.
	/// </summary>
	public void UpdateRanking()
	{
		this.m_CurrentRanking = 1;
		for (int i = 0; i < this.m_RankingIndex; i++)
		{
			if ((int)this.m_Owner.m_RankingPlayers[i].m_Point7 > (int)this.m_Point7)
			{
				this.m_CurrentRanking++;
			}
		}
	}

	/// <summary>
	/// The local user's row (matched by s_MyUserIndex) refreshes the owner's own info first; other
	/// rows look theirs up by m_Index. If no info is found, all three rankings stay -1.
	/// </summary>
	public void InitRanking()
	{
		this.m_CurrentRanking = (this.m_OldRanking = (this.m_OldRankingBackup = -1));
		CGNRankingManager.CRankingList.CRankingOneInfo rankinginfo = null;
		if (this.m_Index == TALDELOR.CLHSNetworkPlayerManagerBase.s_MyUserIndex)
		{
			this.m_Owner.UpdateMyPlayer();
			rankinginfo = this.m_Owner.m_MyRankingInfo;
		}
		else
		{
			this.m_Owner.m_RankingInfos.TryGetValue(this.m_Index, out rankinginfo);
		}
		if (rankinginfo != null)
		{
			this.m_OldRankingBackup = (this.m_CurrentRanking = (this.m_OldRanking = rankinginfo.m_Ranking));
		}
	}

	/// <summary>
	/// An unranked row clears the markers. A row with no previous rank is flagged new. Otherwise
	/// m_Diff is current minus old, so moving from 5 to 3 gives -2, an upward move. The old value
	/// is kept in m_OldRankingBackup before being replaced.
	/// </summary>
	public void CheckRankingChange()
	{
		if (this.m_CurrentRanking < 0)
		{
			this.m_New = false;
			this.m_Diff = 0;
			this.m_OldRankingBackup = (this.m_OldRanking = this.m_CurrentRanking);
			return;
		}
		if (this.m_OldRanking < 0)
		{
			this.m_New = true;
			this.m_Diff = 0;
		}
		else
		{
			this.m_New = false;
			this.m_Diff = this.m_CurrentRanking - this.m_OldRanking;
		}
		this.m_OldRankingBackup = this.m_OldRanking;
		this.m_OldRanking = this.m_CurrentRanking;
	}

	/// <summary>
	/// A negative diff means a better rank: -2 shows "2" with the up sprite, while +3 shows "3"
	/// with the down sprite. New rows show "New" with the up sprite, and zero change or no rank
	/// hides all three.
	/// </summary>
	public static void CheckRankingChangeAndUpdateUI(int ranking, TALDELOR.CLHSUIComponent<UILabel> changelabel, TALDELOR.CLHSUIComponent<UISprite> upsprite, TALDELOR.CLHSUIComponent<UISprite> downsprite, bool isnew, int diff)
	{
		if (ranking < 0)
		{
			changelabel.m_GameObject.SetActive(false);
			upsprite.m_GameObject.SetActive(false);
			downsprite.m_GameObject.SetActive(false);
			return;
		}
		if (isnew)
		{
			changelabel.m_Component.text = "New";
			changelabel.m_GameObject.SetActive(true);
			upsprite.m_GameObject.SetActive(true);
			downsprite.m_GameObject.SetActive(false);
		}
		else if (diff == 0)
		{
			changelabel.m_GameObject.SetActive(false);
			upsprite.m_GameObject.SetActive(false);
			downsprite.m_GameObject.SetActive(false);
		}
		else if (diff < 0)
		{
			changelabel.m_Component.text = (-diff).ToString();
			changelabel.m_GameObject.SetActive(true);
			upsprite.m_GameObject.SetActive(true);
			downsprite.m_GameObject.SetActive(false);
		}
		else
		{
			changelabel.m_Component.text = diff.ToString();
			changelabel.m_GameObject.SetActive(true);
			upsprite.m_GameObject.SetActive(false);
			downsprite.m_GameObject.SetActive(true);
		}
	}
}
