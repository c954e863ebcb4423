using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TALDELOR
{
	/// <summary>
	/// A portrait shown either as an atlas sprite or as a texture loaded from a URL (the default
	/// texture until it has loaded, or when it can't be).
	/// </summary>
	public class CLHSNGUIPortrait
	{
		/// <summary>
		/// URL images by URL, so that one picture is loaded once for every portrait showing it.
		/// </summary>
		private static Dictionary<string, CLHSURLImage> s_Images = new Dictionary<string, CLHSURLImage>();

		public UISprite m_UISprite;
		public UITexture m_UITexture;
		private MonoBehaviour m_Behaviour;
		private Texture2D m_DefaultTexture;
		private CLHSURLImage m_Image;

		/// <summary>
		/// behaviour runs the wait for the URL image.
		/// </summary>
		public CLHSNGUIPortrait(MonoBehaviour behaviour, UISprite sprite, UITexture texture, Texture2D defaulttexture)
		{
			m_Behaviour = behaviour;
			m_UISprite = sprite;
			m_UITexture = texture;
			m_DefaultTexture = defaulttexture;
		}

		/// <summary>
		/// The URL of the texture; it is queued on the URL image manager unless already loaded.
		/// </summary>
		public void SetURL(string url)
		{
			if (string.IsNullOrEmpty(url))
			{
				m_Image = null;
				UpdateTexture();
				return;
			}
			if (m_Image != null && m_Image.m_URL == url)
			{
				return;
			}
			CLHSURLImage image;
			if (!s_Images.TryGetValue(url, out image) || image.m_Failed)
			{
				image = new CLHSURLImage();
				image.m_URL = url;
				s_Images[url] = image;
				if (CLHSURLImageManager.s_Singleton.m_Value != null)
				{
					CLHSURLImageManager.s_Singleton.m_Value.AddToQueue(image);
				}
			}
			m_Image = image;
			UpdateTexture();
			if (image.m_Texture == null && m_Behaviour != null)
			{
				m_Behaviour.StartCoroutine(WaitForImage(image));
			}
		}

		private IEnumerator WaitForImage(CLHSURLImage image)
		{
			while (image.m_Texture == null && !image.m_Failed)
			{
				yield return null;
			}
			if (m_Image == image)
			{
				UpdateTexture();
			}
		}

		private void UpdateTexture()
		{
			if (m_UITexture == null)
			{
				return;
			}
			m_UITexture.mainTexture = (m_Image != null && m_Image.m_Texture != null) ? m_Image.m_Texture : m_DefaultTexture;
		}

		public void ShowTexture()
		{
			UpdateTexture();
			SetShown(m_UISprite, false);
			SetShown(m_UITexture, true);
		}

		public void ShowSprite()
		{
			SetShown(m_UITexture, false);
			SetShown(m_UISprite, true);
		}

		private static void SetShown(UIWidget widget, bool shown)
		{
			if (widget != null)
			{
				widget.gameObject.SetActive(shown);
			}
		}
	}
}
