// Stand-in for UnityEngine.WWW and WWWForm (Unity engine): real HTTP GET/POST through HttpClient, completed synchronously; loopback hosts only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	/// <summary>Form fields for a POST, form-urlencoded.</summary>
	public class WWWForm
	{
		List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

		internal HttpContent ToContent()
		{
			return new FormUrlEncodedContent(m_Fields);
		}
	}

	/// <summary>
	/// An HTTP request finished when constructed (yielding it resumes the next frame). Only loopback
	/// hosts (127.0.0.1, localhost) are contacted; any other host fails with an error and no request.
	/// </summary>
	public class WWW
	{
		static HttpClient s_Client = new HttpClient() { Timeout = TimeSpan.FromSeconds(30) };

		byte[] m_Bytes = new byte[0];
		string m_Error;

		public WWW(string url)
		{
			Send(url, HttpMethod.Get, null);
		}

		public WWW(string url, WWWForm form)
		{
			Send(url, HttpMethod.Post, form.ToContent());
		}

		void Send(string url, HttpMethod method, HttpContent content)
		{
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
			{
				m_Error = "Invalid URL: " + url;
				return;
			}
			if (!uri.IsLoopback)
			{
				m_Error = "Couldn't resolve host name (only loopback hosts are contacted here)";
				return;
			}
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(method, uri);
				request.Content = content;
				using (HttpResponseMessage response = s_Client.Send(request))
				{
					using (MemoryStream ms = new MemoryStream())
					{
						response.Content.ReadAsStream().CopyTo(ms);
						m_Bytes = ms.ToArray();
					}
					if (!response.IsSuccessStatusCode)
					{
						m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				m_Error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}

		public bool isDone { get { return true; } }

		/// <summary>Null when the request succeeded.</summary>
		public string error { get { return m_Error; } }

		public string text { get { return new UTF8Encoding(false).GetString(m_Bytes); } }

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(m_Bytes);
				return t;
			}
		}

		/// <summary>Form-urlencodes s (spaces as '+').</summary>
		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}
}
