// Stand-in for NGUI's event side (EventDelegate, UIEventListener, UICamera, UIButton, UIToggle, UIInput, UIProgressBar, UISlider, UIScrollBar): handlers run as NGUI runs them; input comes from NGUIHost.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Calls a parameterless method: a callback, a method by name on a target, or (from view files) a
/// public method by name on the nearest component upward from an object, looked up at call time.
/// </summary>
[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	private Callback m_Callback;
	private GameObject m_Origin;

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	public EventDelegate(Callback call)
	{
		m_Callback = call;
	}

	internal EventDelegate(GameObject origin, string methodName)
	{
		m_Origin = origin;
		this.methodName = methodName;
	}

	public bool Execute()
	{
		if (m_Callback != null)
		{
			m_Callback();
			return true;
		}
		MonoBehaviour receiver = target;
		MethodInfo method = null;
		if (m_Origin != null)
		{
			for (Transform t = m_Origin.transform; t != null && method == null; t = t.parent)
			{
				foreach (MonoBehaviour c in t.GetComponents<MonoBehaviour>())
				{
					method = c.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance, null, System.Type.EmptyTypes, null);
					if (method != null)
					{
						receiver = c;
						break;
					}
				}
			}
		}
		else if (receiver != null)
		{
			method = receiver.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, System.Type.EmptyTypes, null);
		}
		if (method == null)
		{
			Debug.LogError("EventDelegate: no method " + methodName + " to call");
			return false;
		}
		method.Invoke(receiver, null);
		return true;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		for (int i = 0; i < list.Count; i++)
		{
			list[i].Execute();
		}
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	public VoidDelegate onClick;
	public BoolDelegate onPress;

	private void OnClick()
	{
		if (onClick != null)
		{
			onClick(gameObject);
		}
	}

	private void OnPress(bool isPressed)
	{
		if (onPress != null)
		{
			onPress(gameObject, isPressed);
		}
	}
}

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
	}

	/// <summary>
	/// The touch of the event being dispatched (NGUIHost keeps it up to date).
	/// </summary>
	public static MouseOrTouch currentTouch = new MouseOrTouch();
}

public class UIButton : MonoBehaviour
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	private bool m_IsEnabled = true;
	private string m_NormalSprite;

	/// <summary>
	/// A disabled button takes no clicks (NGUIHost drops them before they reach the object).
	/// </summary>
	public bool isEnabled
	{
		get { return m_IsEnabled && enabled; }
		set { m_IsEnabled = value; }
	}

	/// <summary>
	/// The sprite shown in the normal state: setting it shows it on the button's sprite.
	/// </summary>
	public string normalSprite
	{
		get { return m_NormalSprite; }
		set
		{
			m_NormalSprite = value;
			UISprite sprite = GetComponentInChildren<UISprite>();
			if (sprite != null)
			{
				sprite.spriteName = value;
			}
		}
	}

	private void OnClick()
	{
		if (!isEnabled)
		{
			return;
		}
		UIButton previous = current;
		current = this;
		EventDelegate.Execute(onClick);
		current = previous;
	}
}

/// <summary>
/// A click flips the value; in a group (non-zero) turning one on turns the others off, and the last
/// one on stays on. onChange runs on every change with current set.
/// </summary>
public class UIToggle : MonoBehaviour
{
	public static UIToggle current;

	public int group;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	private bool m_Value;

	public bool value
	{
		get { return m_Value; }
		set
		{
			if (m_Value == value)
			{
				return;
			}
			if (value && group != 0)
			{
				foreach (UIToggle other in FindObjectsOfType(typeof(UIToggle)))
				{
					if (other != this && other.group == group && other.m_Value)
					{
						other.value = false;
					}
				}
			}
			m_Value = value;
			UIToggle previous = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = previous;
		}
	}

	private void OnClick()
	{
		if (!enabled || (m_Value && group != 0))
		{
			return;
		}
		value = !m_Value;
	}
}

public class UIInput : MonoBehaviour
{
	public static UIInput current;

	public string value = string.Empty;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	public void Submit()
	{
		UIInput previous = current;
		current = this;
		EventDelegate.Execute(onSubmit);
		current = previous;
	}
}

public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();
	private float m_Value = 1f;

	/// <summary>
	/// 0 to 1; onChange runs when it changes, with current set.
	/// </summary>
	public float value
	{
		get { return m_Value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == m_Value)
			{
				return;
			}
			m_Value = v;
			UIProgressBar previous = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = previous;
		}
	}
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UIProgressBar
{
}
