// Stand-in for NGUI's widgets and containers (UIRect, UIWidget, UILabel, UISprite, UITexture, UIPanel, UIAtlas, UIFont, UIRoot, UIAnchor): state only, nothing is drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;
	public int depth;

	public override float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public virtual Texture mainTexture
	{
		get { return null; }
		set { }
	}
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
	public int fontSize = 16;
	public Vector2 effectDistance = Vector2.one;
	public UIFont bitmapFont;

	public UIFont font
	{
		get { return bitmapFont; }
		set { bitmapFont = value; }
	}
}

public class UISprite : UIWidget
{
	public string spriteName = string.Empty;
	public UIAtlas atlas;
	public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
	private Texture m_Texture;

	public override Texture mainTexture
	{
		get { return m_Texture; }
		set { m_Texture = value; }
	}
}

public class UIPanel : UIRect
{
	private float m_Alpha = 1f;
	public int depth;

	public override float alpha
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
	public Camera uiCamera;
}
