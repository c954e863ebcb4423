// Stand-in for NGUI's widgets and containers (UIWidget, UILabel, UISprite, UITexture, UIPanel, UIAtlas, UIFont, UIRoot, UIAnchor): state only, nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
	public int fontSize = 16;
	public Vector2 effectDistance = Vector2.one;
	public UIFont bitmapFont;
}

public class UISprite : UIWidget
{
	public string spriteName = string.Empty;
	public UIAtlas atlas;
	private float m_FillAmount = 1f;

	public float fillAmount
	{
		get { return m_FillAmount; }
		set { m_FillAmount = Mathf.Clamp01(value); }
	}
}

public class UITexture : UIWidget
{
	private Texture m_Texture;

	public Texture mainTexture
	{
		get { return m_Texture; }
		set { m_Texture = value; }
	}
}

public class UIPanel : MonoBehaviour
{
	private float m_Alpha = 1f;

	public float alpha
	{
		get { return m_Alpha; }
		set { m_Alpha = Mathf.Clamp01(value); }
	}
}

public class UIAtlas : MonoBehaviour
{
}

public class UIFont : MonoBehaviour
{
}

public class UIRoot : MonoBehaviour
{
}

public class UIAnchor : MonoBehaviour
{
	/// <summary>
	/// Only the camera reference is kept; nothing moves the object, whereas NGUI's UIAnchor
	/// positions it against the camera view.
	/// </summary>
	public Camera uiCamera;
}
