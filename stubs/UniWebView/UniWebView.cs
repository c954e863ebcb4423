// Stand-in for UniWebView (UniWebView, UniWebViewMessage, UniWebViewEdgeInsets): shows no page; Load reports a successful load on the next frame.
using System.Collections.Generic;
using UnityEngine;

public struct UniWebViewEdgeInsets
{
	public int top;
	public int left;
	public int bottom;
	public int right;

	public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
	{
		top = aTop;
		left = aLeft;
		bottom = aBottom;
		right = aRight;
	}
}

public struct UniWebViewMessage
{
	public string path;
	public Dictionary<string, string> args;
}

public class UniWebView : MonoBehaviour
{
	public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
	public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
	public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

	public event ReceivedMessageDelegate OnReceivedMessage;
	public event LoadCompleteDelegate OnLoadComplete;
	public event WebViewShouldCloseDelegate OnWebViewShouldClose;

	public string url;
	public UniWebViewEdgeInsets insets;
	private bool m_Loading;

	public void Load()
	{
		m_Loading = true;
	}

	private void Update()
	{
		if (m_Loading)
		{
			m_Loading = false;
			if (OnLoadComplete != null)
			{
				OnLoadComplete(this, true, string.Empty);
			}
		}
	}

	/// <summary>
	/// Empty here, as are Dismiss, CleanCache and HideToolBar; UniWebView's Show displays its
	/// native web view over the game.
	/// </summary>
	public void Show()
	{
	}

	public void Dismiss()
	{
	}

	public void CleanCache()
	{
	}

	public void HideToolBar(bool animate)
	{
	}
}
