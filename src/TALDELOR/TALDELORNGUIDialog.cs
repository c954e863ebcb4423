using System;
using UnityEngine;

namespace TALDELOR
{
	/// <summary>
	/// A dialog that ends with a result.
	/// </summary>
	public class CLHSUIDialog
	{
		public enum EModalResult
		{
			MR_NONE,
			MR_OK,
			MR_YES,
			MR_NO,
			MR_CANCEL
		}
	}

	/// <summary>
	/// An NGUI window that may be modal: while it is open it is s_CurrentModalWindow (the one it
	/// covered comes back when it goes).
	/// </summary>
	public class CLHSNGUIModalWindowBase : CLHSUIDialog, IDisposable
	{
		/// <summary>
		/// The open modal window, or null.
		/// </summary>
		public static CLHSNGUIModalWindowBase s_CurrentModalWindow = null;

		public GameObject m_WindowObject;
		private bool m_Modal;
		private CLHSNGUIModalWindowBase m_CoveredModalWindow;

		protected void SetModal()
		{
			m_Modal = true;
			m_CoveredModalWindow = s_CurrentModalWindow;
			s_CurrentModalWindow = this;
		}

		/// <summary>
		/// Drops the window and its view at once, without a result.
		/// </summary>
		public virtual void Dispose()
		{
			if (m_Modal)
			{
				m_Modal = false;
				if (s_CurrentModalWindow == this)
				{
					// The newest covered window that is still open comes back.
					CLHSNGUIModalWindowBase covered = m_CoveredModalWindow;
					while (covered != null && !covered.m_Modal)
					{
						covered = covered.m_CoveredModalWindow;
					}
					s_CurrentModalWindow = covered;
				}
			}
			CLHSUtilFuncs.DestroyGameObject(ref m_WindowObject);
		}
	}

	/// <summary>
	/// A message box: a text and the buttons its parameter asks for. A button closes it and hands
	/// its result to the box's ResultFunc.
	/// </summary>
	public class CLHSNGUIMessageBox : CLHSNGUIModalWindowBase
	{
		public delegate void ResultFunc(CLHSUIDialog.EModalResult result);

		/// <summary>
		/// How a box is shown. Init() gives a plain box with no button whose text is a string-table key.
		/// </summary>
		public class StrParam
		{
			public UICamera m_UICamera;
			public float m_X;
			public float m_Y;
			public float m_Z;
			public float m_Width;
			public float m_Height;
			public Color m_Color;
			public int m_FontSize;
			public bool m_Modal;
			public bool m_ConfirmButton;
			public bool m_YesButton;
			public bool m_NoButton;
			public bool m_CancelButton;
			/// <summary>
			/// The text is a string-table key to translate.
			/// </summary>
			public bool m_ConvertToOutString;
			/// <summary>
			/// Texts for the yes and no buttons (null: the view's own).
			/// </summary>
			public string m_YesButtonText;
			public string m_NoButtonText;

			public void Init()
			{
				m_UICamera = null;
				m_X = m_Y = m_Z = 0.0f;
				m_Width = 350.0f;
				m_Height = 200.0f;
				m_Color = Color.white;
				m_FontSize = 0;
				m_Modal = false;
				m_ConfirmButton = m_YesButton = m_NoButton = m_CancelButton = false;
				m_ConvertToOutString = true;
				m_YesButtonText = m_NoButtonText = null;
			}
		}

		/// <summary>
		/// The view of every message box.
		/// </summary>
		public const string c_ViewPath = "GUI/NGUIMessageBox";

		public StrParam m_Parameter;
		public CLHSUIComponent<UILabel> m_MessageLabel;
		private ResultFunc m_ResultFunc;
		private bool m_Closed;

		/// <summary>
		/// Opens a box with text (translated through the string table when the parameter says so)
		/// under the parameter's UI camera, or the UI root; null when the scene has neither.
		/// </summary>
		public static CLHSNGUIMessageBox ShowMessage(string text, StrParam param, ResultFunc func = null, object userdata = null)
		{
			GameObject parent = null;
			if (param.m_UICamera != null)
			{
				parent = param.m_UICamera.gameObject;
			}
			else
			{
				UIRoot root = CLHSNGUIFuncs.FindUIRoot();
				if (root != null)
				{
					parent = root.gameObject;
				}
			}
			if (parent == null)
			{
				return null;
			}

			CLHSNGUIMessageBox box = new CLHSNGUIMessageBox();
			box.m_Parameter = param;
			box.m_ResultFunc = func;
			box.Build(parent, text);
			if (param.m_Modal)
			{
				box.SetModal();
			}
			return box;
		}

		private void Build(GameObject parent, string text)
		{
			GameObject template = CLHSUtilFuncs.LoadResource<GameObject>(c_ViewPath);
			if (template == null)
			{
				throw new CLHSThrowCommon(string.Format("Message box view {0} not found.", c_ViewPath));
			}
			m_WindowObject = (GameObject)GameObject.Instantiate(template);
			CLHSUtilFuncs.AttachToParentWithoutTransformChange(parent, m_WindowObject);
			m_WindowObject.transform.localPosition = new Vector3(m_Parameter.m_X, m_Parameter.m_Y, m_Parameter.m_Z);
			m_WindowObject.SetActive(true);

			CLHSNGUIFuncs.AddOrChangeALLGUIText(m_WindowObject, m_Parameter.m_UICamera, CLHSNGUIFuncs.s_CurrentGUIFont);
			CLHSNGUIFuncs.ChangeAllStringsWithOutStrings(m_WindowObject);

			m_MessageLabel = CLHSUIComponent<UILabel>.CreateUIComponent(m_WindowObject, "MessageLabel");
			if (m_Parameter.m_ConvertToOutString && CLHSOutStringManager.s_Singleton != null)
			{
				string outstr = CLHSOutStringManager.s_Singleton.GetOutString(text);
				if (outstr != null)
				{
					text = outstr;
				}
			}
			m_MessageLabel.m_Component.text = text;
			m_MessageLabel.m_Component.color = m_Parameter.m_Color;
			m_MessageLabel.m_Component.width = (int)m_Parameter.m_Width;
			m_MessageLabel.m_Component.height = (int)m_Parameter.m_Height;
			if (m_Parameter.m_FontSize > 0)
			{
				m_MessageLabel.m_Component.fontSize = m_Parameter.m_FontSize;
			}

			SetupButton("ConfirmButton", m_Parameter.m_ConfirmButton, null, OnConfirmClick);
			SetupButton("YesButton", m_Parameter.m_YesButton, m_Parameter.m_YesButtonText, OnYesClick);
			SetupButton("NoButton", m_Parameter.m_NoButton, m_Parameter.m_NoButtonText, OnNoClick);
			SetupButton("CancelButton", m_Parameter.m_CancelButton, null, OnCancelClick);
		}

		private void SetupButton(string name, bool shown, string buttontext, UIEventListener.VoidDelegate onclick)
		{
			CLHSUIComponent<UIButton> button = CLHSUIComponent<UIButton>.CreateUIComponent(m_WindowObject, name);
			button.m_GameObject.SetActive(shown);
			if (!shown)
			{
				return;
			}
			if (buttontext != null)
			{
				UILabel label = button.m_GameObject.GetComponentInChildren<UILabel>();
				if (label != null)
				{
					label.text = buttontext;
				}
			}
			UIEventListener listener = button.m_GameObject.GetComponent<UIEventListener>();
			if (listener == null)
			{
				listener = button.m_GameObject.AddComponent<UIEventListener>();
			}
			listener.onClick = onclick;
		}

		private void OnConfirmClick(GameObject go)
		{
			Close(EModalResult.MR_OK);
		}

		private void OnYesClick(GameObject go)
		{
			Close(EModalResult.MR_YES);
		}

		private void OnNoClick(GameObject go)
		{
			Close(EModalResult.MR_NO);
		}

		private void OnCancelClick(GameObject go)
		{
			Close(EModalResult.MR_CANCEL);
		}

		/// <summary>
		/// Closes the box with result and hands the result to its ResultFunc.
		/// </summary>
		public void Close(EModalResult result)
		{
			CloseImmediately(result, true);
		}

		/// <summary>
		/// Closes the box at once with result; callresultfunc false closes it without calling its
		/// ResultFunc (the caller drops the box itself).
		/// </summary>
		public void CloseImmediately(EModalResult result, bool callresultfunc = true)
		{
			if (m_Closed)
			{
				return;
			}
			m_Closed = true;
			Dispose();
			m_MessageLabel = null;
			ResultFunc func = m_ResultFunc;
			m_ResultFunc = null;
			if (callresultfunc && func != null)
			{
				func(result);
			}
		}

		/// <summary>
		/// Drops the box without a result.
		/// </summary>
		public override void Dispose()
		{
			m_Closed = true;
			base.Dispose();
		}
	}
}
