/*
 * Connects a UniWebView to the game: SetupCallback and ClearCallback add and remove the same three
 * handlers, page messages are turned into a URL that the OS opens, and closing the main view also
 * closes the notice in CGNCharUI.
 */
using UnityEngine;
using TALDELOR;

public class CGNWebView : CLHSWebView
{
    protected override void SetupCallback()
    {
        m_WebView.OnReceivedMessage += OnReceivedMessage;
        m_WebView.OnLoadComplete += OnLoadComplete;
        m_WebView.OnWebViewShouldClose += OnWebViewShouldClose;
    }

    protected override void ClearCallback()
    {
        m_WebView.OnReceivedMessage -= OnReceivedMessage;
        m_WebView.OnLoadComplete -= OnLoadComplete;
        m_WebView.OnWebViewShouldClose -= OnWebViewShouldClose;
    }

    protected override void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
    {
        string url = MakeURL(message);
		CLHSErrorManager.ShowMessage(CLHSErrorManager.EType.MSG_NORMAL, "Open URL from Web: {0}", url);
		Application.OpenURL(url);
    }

    protected override bool OnWebViewShouldClose(UniWebView webView)
    {
        CGNCharUI charUI = CGNCharUI.s_Singleton.m_Value;

		if(webView == m_WebView)
		{
			// The base result is taken before the notice closes and is returned unchanged.
			bool result = base.OnWebViewShouldClose(webView);
			charUI.CloseWebNotice();
			return result;
		}
		else
		{
			return base.OnWebViewShouldClose(webView);
		}
	}
}
