// Stand-in for the Kakao SDK (KakaoNativeExtension, KakaoResponseHandler delegates, KakaoLocalUser, KakaoFriends, KakaoStringKey): no sign-in; every request reports an error, sign-out and unregister complete.
using System.Collections.Generic;

namespace KakaoResponseHandler
{
	public delegate void delegateInitComplete();
	public delegate void delegateTokens(string accessToken, string refreshToken);
	public delegate void delegateAuthorized(bool authorized);
	public delegate void delegateLoginComplete();
	public delegate void delegateLoginError(string status, string message);
	public delegate void delegateLocalUserComplete();
	public delegate void delegateLocalUserError(string status, string message);
	public delegate void delegateFriendsComplete();
	public delegate void delegateFriendsError(string status, string message);
	public delegate void delegateSendMessageComplete();
	public delegate void delegateSendMessageError(string status, string message);
	public delegate void delegateSendImageMessageComplete();
	public delegate void delegateSendImageMessageError(string status, string message);
	public delegate void delegateSendInviteImageMessageComplete();
	public delegate void delegateSendInviteImageMessageError(string status, string message);
	public delegate void delegatePostStoryComplete();
	public delegate void delegatePostStoryError(string status, string message);
	public delegate void delegateLogoutComplete();
	public delegate void delegateLogoutError(string status, string message);
	public delegate void delegateUnregisterComplete();
	public delegate void delegateUnregisterError(string status, string message);
}

public static class KakaoStringKey
{
	public const string access_token = "access_token";
	public const string refresh_token = "refresh_token";
}

public class KakaoNativeExtension
{
	private const string c_Status = "-1";
	private const string c_Message = "Kakao is not available";

	public static readonly KakaoNativeExtension Instance = new KakaoNativeExtension();

	public void Init(string accessToken, string refreshToken, KakaoResponseHandler.delegateInitComplete onComplete, KakaoResponseHandler.delegateTokens onTokens)
	{
		// Completes at once without contacting Kakao; the tokens passed in are ignored and
		// onTokens is never called, so no refreshed tokens come back.
		onComplete();
	}

	public void Authorized(KakaoResponseHandler.delegateAuthorized onAuthorized)
	{
		// Always reports not authorized; updateTokenCache stores nothing, so no token can make
		// this true.
		onAuthorized(false);
	}

	public void updateTokenCache(string accessToken, string refreshToken)
	{
	}

	public bool hasValidTokenCache()
	{
		return false;
	}

	public void Login(KakaoResponseHandler.delegateLoginComplete onComplete, KakaoResponseHandler.delegateLoginError onError)
	{
		// Fails at once with status -1 without contacting Kakao, and onComplete is never called;
		// LocalUser through PostToKakaoStory behave the same way.
		onError(c_Status, c_Message);
	}

	public void LocalUser(KakaoResponseHandler.delegateLocalUserComplete onComplete, KakaoResponseHandler.delegateLocalUserError onError)
	{
		onError(c_Status, c_Message);
	}

	public void Friends(KakaoResponseHandler.delegateFriendsComplete onComplete, KakaoResponseHandler.delegateFriendsError onError)
	{
		onError(c_Status, c_Message);
	}

	public void SendMessage(string message, string receiverId, string executeUrl, KakaoResponseHandler.delegateSendMessageComplete onComplete, KakaoResponseHandler.delegateSendMessageError onError)
	{
		onError(c_Status, c_Message);
	}

	public void SendImageMessage(string templateId, string receiverId, string imageUrl, string executeUrl, Dictionary<string, string> metaInfo, KakaoResponseHandler.delegateSendImageMessageComplete onComplete, KakaoResponseHandler.delegateSendImageMessageError onError)
	{
		onError(c_Status, c_Message);
	}

	public void SendInviteImageMessage(string templateId, string receiverId, string executeUrl, Dictionary<string, string> metaInfo, KakaoResponseHandler.delegateSendInviteImageMessageComplete onComplete, KakaoResponseHandler.delegateSendInviteImageMessageError onError)
	{
		onError(c_Status, c_Message);
	}

	public void PostToKakaoStory(string message, string imagePath, string executeUrl, KakaoResponseHandler.delegatePostStoryComplete onComplete, KakaoResponseHandler.delegatePostStoryError onError)
	{
		if (onError != null)
		{
			onError(c_Status, c_Message);
		}
	}

	public void Logout(KakaoResponseHandler.delegateLogoutComplete onComplete, KakaoResponseHandler.delegateLogoutError onError)
	{
		// Completes at once with no Kakao call, and onError is never called; Unregister behaves
		// the same way.
		if (onComplete != null)
		{
			onComplete();
		}
	}

	public void Unregister(KakaoResponseHandler.delegateUnregisterComplete onComplete, KakaoResponseHandler.delegateUnregisterError onError)
	{
		if (onComplete != null)
		{
			onComplete();
		}
	}
}

public class KakaoLocalUser
{
	public static readonly KakaoLocalUser Instance = new KakaoLocalUser();

	/// <summary>
	/// These stay empty because LocalUser never fills them; the friend lists below likewise stay
	/// empty.
	/// </summary>
	public string userId = string.Empty;
	public string hashedTalkUserId = string.Empty;
	public string nickName = string.Empty;
	public string profileImageUrl = string.Empty;
}

public class KakaoFriends
{
	public class Friend
	{
		public string userid;
		public string nickname;
		public string profileImageUrl;
		public string m_HashTalkID;
	}

	public static readonly KakaoFriends Instance = new KakaoFriends();

	public List<Friend> friends = new List<Friend>();
	public List<Friend> appFriends = new List<Friend>();
}
