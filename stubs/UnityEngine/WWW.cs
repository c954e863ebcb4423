// Stand-in for UnityEngine.WWW and WWWForm (Unity engine): real HTTP GET/POST through HttpClient, completed synchronously; loopback hosts only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	/// <summary>Form fields for a POST: form-urlencoded, or multipart when binary data is added.</summary>
	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
		internal List<KeyValuePair<string, byte[]>> m_Files = new List<KeyValuePair<string, byte[]>>();
		internal List<string> m_FileNames = new List<string>();
		internal List<string> m_MimeTypes = new List<string>();

		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, "file.dat", "application/octet-stream"); }

		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, "application/octet-stream"); }

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			m_Files.Add(new KeyValuePair<string, byte[]>(fieldName, contents));
			m_FileNames.Add(fileName);
			m_MimeTypes.Add(mimeType ?? "application/octet-stream");
		}

		internal HttpContent ToContent()
		{
			if (m_Files.Count == 0)
			{
				return new FormUrlEncodedContent(m_Fields);
			}
			MultipartFormDataContent multipart = new MultipartFormDataContent();
			foreach (KeyValuePair<string, string> f in m_Fields)
			{
				multipart.Add(new StringContent(f.Value), f.Key);
			}
			for (int i = 0; i < m_Files.Count; i++)
			{
				ByteArrayContent file = new ByteArrayContent(m_Files[i].Value);
				file.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(m_MimeTypes[i]);
				multipart.Add(file, m_Files[i].Key, m_FileNames[i]);
			}
			return multipart;
		}
	}

	/// <summary>
	/// An HTTP request finished when constructed (yielding it resumes the next frame). Only 127.0.0.1 /
	/// localhost are contacted; any other host fails with an error and no request.
	/// </summary>
	public class WWW : IDisposable
	{
		static HttpClient s_Client = new HttpClient() { Timeout = TimeSpan.FromSeconds(30) };

		string m_Url;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();

		public WWW(string url)
		{
			Send(url, HttpMethod.Get, null, null);
		}

		public WWW(string url, WWWForm form)
		{
			Send(url, HttpMethod.Post, form.ToContent(), null);
		}

		public WWW(string url, byte[] postData)
		{
			Send(url, postData == null ? HttpMethod.Get : HttpMethod.Post, postData == null ? null : new ByteArrayContent(postData), null);
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			Send(url, postData == null ? HttpMethod.Get : HttpMethod.Post, postData == null ? null : new ByteArrayContent(postData), headers);
		}

		void Send(string url, HttpMethod method, HttpContent content, Dictionary<string, string> headers)
		{
			m_Url = url;
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
			{
				m_Error = "Invalid URL: " + url;
				return;
			}
			if (!uri.IsLoopback)
			{
				m_Error = "Couldn't resolve host name (only loopback hosts are contacted here)";
				Debug.LogWarning("WWW: not contacting " + uri.Host);
				return;
			}
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(method, uri);
				if (content != null)
				{
					if (!(content is MultipartFormDataContent) && !(content is FormUrlEncodedContent))
					{
						content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
					}
					request.Content = content;
				}
				if (headers != null)
				{
					foreach (KeyValuePair<string, string> h in headers)
					{
						if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && request.Content != null)
						{
							request.Content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(h.Value);
						}
						else
						{
							request.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
				}
				using (HttpResponseMessage response = s_Client.Send(request))
				{
					using (MemoryStream ms = new MemoryStream())
					{
						response.Content.ReadAsStream().CopyTo(ms);
						m_Bytes = ms.ToArray();
					}
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
					{
						m_ResponseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					}
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
					{
						m_ResponseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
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

		public byte[] bytes { get { return m_Bytes; } }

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

		public void Dispose() { }

		/// <summary>Form-urlencodes s (spaces as '+').</summary>
		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}
}
