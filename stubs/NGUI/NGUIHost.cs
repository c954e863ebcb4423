// Stand-in for NGUI's input side (UICamera's touch dispatch): UI input for the start and tests, and what a player sees.
using System.Globalization;
using System.Text;
using UnityEngine;

public static class NGUIHost
{
	/// <summary>
	/// As NGUI: nothing when the object's UIButton is disabled, else OnClick to the object
	/// (UIEventListener.onClick, the UIButton/UIToggle EventDelegates, the object's own OnClick).
	/// </summary>
	public static void Click(GameObject go)
	{
		UIButton button = go.GetComponent<UIButton>();
		if (button != null && !button.isEnabled)
		{
			return;
		}
		Send(go, "OnClick", null);
	}

	public static void Press(GameObject go, Vector2 pos)
	{
		UICamera.currentTouch.pos = pos;
		Send(go, "OnPress", true);
	}

	public static void Release(GameObject go, Vector2 pos)
	{
		UICamera.currentTouch.pos = pos;
		Send(go, "OnPress", false);
	}

	public static void Drag(GameObject go, Vector2 delta)
	{
		UICamera.currentTouch.pos += delta;
		Send(go, "OnDrag", delta);
	}

	/// <summary>
	/// A click on a toggle: flips it (within its group's rules).
	/// </summary>
	public static void Toggle(GameObject go)
	{
		Click(go);
	}

	/// <summary>
	/// Types the text into the UIInput, then submits it.
	/// </summary>
	public static void Input(GameObject go, string text)
	{
		UIInput input = go.GetComponent<UIInput>();
		input.value = text;
		input.Submit();
	}

	public static void Slider(GameObject go, float v)
	{
		go.GetComponent<UIProgressBar>().value = v;
	}

	private static void Send(GameObject go, string message, object arg)
	{
		if (arg == null)
		{
			go.SendMessage(message, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// What a player sees, one line each, in hierarchy order: labels, buttons (enabled or not),
	/// toggles, inputs, sliders and scroll bars, sprites with their fill; then the IMGUI texts of
	/// the last frame. Objects under a panel with alpha 0 are not seen.
	/// </summary>
	public static string Screen()
	{
		StringBuilder sb = new StringBuilder();
		foreach (Object o in Object.FindObjectsOfType(typeof(GameObject)))
		{
			GameObject go = (GameObject)o;
			if (go.transform.parent == null)
			{
				Describe(go, go.name, sb);
			}
		}
		foreach (string text in EngineHost.GUITexts)
		{
			sb.Append("gui: ").Append(text).Append('\n');
		}
		return sb.ToString();
	}

	private static void Describe(GameObject go, string path, StringBuilder sb)
	{
		if (!go.activeInHierarchy)
		{
			return;
		}
		UIPanel panel = go.GetComponent<UIPanel>();
		if (panel != null && panel.enabled && panel.alpha <= 0f)
		{
			return;
		}
		UILabel label = go.GetComponent<UILabel>();
		if (label != null && label.enabled)
		{
			sb.Append("label ").Append(path).Append(": ").Append(label.text).Append('\n');
		}
		UIButton button = go.GetComponent<UIButton>();
		if (button != null)
		{
			sb.Append("button ").Append(path).Append(button.isEnabled ? "" : " (disabled)").Append('\n');
		}
		UIToggle toggle = go.GetComponent<UIToggle>();
		if (toggle != null)
		{
			sb.Append("toggle ").Append(path).Append(toggle.value ? ": on" : ": off").Append('\n');
		}
		UIInput input = go.GetComponent<UIInput>();
		if (input != null)
		{
			sb.Append("input ").Append(path).Append(": ").Append(input.value).Append('\n');
		}
		UIProgressBar bar = go.GetComponent<UIProgressBar>();
		if (bar != null)
		{
			sb.Append(bar is UIScrollBar ? "scrollbar " : "slider ").Append(path).Append(": ").Append(bar.value.ToString("0.##", CultureInfo.InvariantCulture)).Append('\n');
		}
		UISprite sprite = go.GetComponent<UISprite>();
		if (sprite != null && sprite.enabled)
		{
			sb.Append("sprite ").Append(path).Append(": ").Append(sprite.spriteName);
			if (sprite.fillAmount < 1f)
			{
				sb.Append(" fill ").Append(sprite.fillAmount.ToString("0.##", CultureInfo.InvariantCulture));
			}
			sb.Append('\n');
		}
		for (int i = 0; i < go.transform.childCount; i++)
		{
			GameObject child = go.transform.GetChild(i).gameObject;
			Describe(child, path + "/" + child.name, sb);
		}
	}
}
