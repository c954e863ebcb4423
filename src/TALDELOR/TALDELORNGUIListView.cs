using System;
using System.Collections.Generic;
using UnityEngine;

namespace TALDELOR
{
	/// <summary>
	/// A list of contents laid out on a grid under its own camera, scrolled by a scroll bar, with
	/// one selected content (m_SelectedIndex, -1 for none). Contents wire their own clicks.
	/// </summary>
	public class CLHSNGUIListView : IDisposable
	{
		public class CParam
		{
			public GameObject m_ParentObject;
			/// <summary>
			/// Lines run left to right (false: top to bottom).
			/// </summary>
			public bool m_Horizental;
			public int m_ContentsPerLine = 1;
			public bool m_SpringControl;
			/// <summary>
			/// Where the list lives (away from the screen's widgets: its camera shows it in the view).
			/// </summary>
			public Vector3 m_Position;
			/// <summary>
			/// Position of the first content.
			/// </summary>
			public Vector3 m_GridOffset;
			/// <summary>
			/// Corners of the rectangle of the screen the list shows in.
			/// </summary>
			public Transform m_ViewTopLeft;
			public Transform m_ViewBottomRight;
			public float m_CameraDepth;
			public Vector2 m_ContentSize;
			public float m_Momentum;
			public UIScrollBar m_VerticalScrollBar;
			public string m_BGTextureName;
		}

		protected CParam m_Param;
		public GameObject m_MasterGameObject;
		public Camera m_ListViewCamera;
		public UIScrollBar m_VerticalScrollBar;
		protected GameObject m_ContentsObject;
		public List<CLHSNGUIListContentBase> m_Contents = new List<CLHSNGUIListContentBase>();
		public int m_SelectedIndex = -1;
		private EventDelegate m_ScrollDelegate;

		/// <summary>
		/// Builds the list called name under the parameter's parent object; uicamera is the camera of
		/// the screen that shows it.
		/// </summary>
		public CLHSNGUIListView(string name, UICamera uicamera, CParam param)
		{
			m_Param = param;

			m_MasterGameObject = new GameObject(name);
			CLHSUtilFuncs.AttachToParentWithoutTransformChange(param.m_ParentObject, m_MasterGameObject);
			m_MasterGameObject.transform.localPosition = param.m_Position;
			m_MasterGameObject.AddComponent<UIPanel>();

			GameObject camobj = new GameObject("ListViewCamera");
			CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_MasterGameObject, camobj);
			m_ListViewCamera = camobj.AddComponent<Camera>();
			m_ListViewCamera.depth = param.m_CameraDepth;
			camobj.AddComponent<UICamera>();

			if (!string.IsNullOrEmpty(param.m_BGTextureName))
			{
				GameObject bgobj = new GameObject("BG");
				CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_MasterGameObject, bgobj);
				UITexture bg = bgobj.AddComponent<UITexture>();
				bg.mainTexture = CLHSUtilFuncs.LoadResource<Texture2D>(param.m_BGTextureName);
			}

			m_ContentsObject = new GameObject("Contents");
			CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_MasterGameObject, m_ContentsObject);

			m_VerticalScrollBar = param.m_VerticalScrollBar;
			if (m_VerticalScrollBar != null)
			{
				m_ScrollDelegate = new EventDelegate(UpdateScroll);
				m_VerticalScrollBar.onChange.Add(m_ScrollDelegate);
			}
		}

		public virtual void Dispose()
		{
			ClearContents();
			if (m_VerticalScrollBar != null)
			{
				m_VerticalScrollBar.onChange.Remove(m_ScrollDelegate);
			}
			m_ScrollDelegate = null;
			m_VerticalScrollBar = null;
			m_ListViewCamera = null;
			m_ContentsObject = null;
			CLHSUtilFuncs.DestroyGameObject(ref m_MasterGameObject);
		}

		public void SetActive(bool active)
		{
			m_MasterGameObject.SetActive(active);
		}

		/// <summary>
		/// Adds a content at the end of the list, placed on the grid.
		/// </summary>
		public void AddContent(CLHSNGUIListContentBase content)
		{
			m_Contents.Add(content);
			GameObject gobj = content.GetContentGameObject();
			CLHSUtilFuncs.AttachToParentWithoutTransformChange(m_ContentsObject, gobj);
			gobj.transform.localPosition = GetContentPosition(m_Contents.Count - 1);
		}

		/// <summary>
		/// Called once the contents are added: the scroll takes in the new length.
		/// </summary>
		public void AddContentsEnded()
		{
			UpdateScroll();
		}

		/// <summary>
		/// Disposes every content (the selected index stays as it is).
		/// </summary>
		public void ClearContents()
		{
			for (int i = 0; i < m_Contents.Count; i++)
			{
				m_Contents[i].Dispose();
			}
			m_Contents.Clear();
		}

		/// <summary>
		/// The content at index, or null when there is none there.
		/// </summary>
		public CLHSNGUIListContentBase GetContent(int index)
		{
			if (index < 0 || index >= m_Contents.Count)
			{
				return null;
			}
			return m_Contents[index];
		}

		public virtual void ChangeSelectedIndex(int index)
		{
			m_SelectedIndex = index;
		}

		/// <summary>
		/// Gives the labels of the whole list the current GUI font.
		/// </summary>
		public void AddOrChangeALLGUITextForListView()
		{
			CLHSNGUIFuncs.AddOrChangeALLGUIText(m_MasterGameObject, m_ListViewCamera.GetComponent<UICamera>(), CLHSNGUIFuncs.s_CurrentGUIFont);
		}

		/// <summary>
		/// Scrolls back to the first content.
		/// </summary>
		public void InitScrollValue()
		{
			if (m_VerticalScrollBar != null)
			{
				m_VerticalScrollBar.value = 0.0f;
			}
			UpdateScroll();
		}

		private Vector3 GetContentPosition(int index)
		{
			int perline = Mathf.Max(1, m_Param.m_ContentsPerLine);
			int line = index / perline;
			int inline = index % perline;
			Vector3 pos = m_Param.m_GridOffset;
			if (m_Param.m_Horizental)
			{
				pos.x += line * m_Param.m_ContentSize.x;
				pos.y -= inline * m_Param.m_ContentSize.y;
			}
			else
			{
				pos.x += inline * m_Param.m_ContentSize.x;
				pos.y -= line * m_Param.m_ContentSize.y;
			}
			return pos;
		}

		/// <summary>
		/// Moves the contents so that the scroll bar's value (0 first, 1 last) shows in the view.
		/// </summary>
		private void UpdateScroll()
		{
			if (m_ContentsObject == null)
			{
				return;
			}
			int perline = Mathf.Max(1, m_Param.m_ContentsPerLine);
			int numlines = (m_Contents.Count + perline - 1) / perline;
			float viewlength = 0.0f;
			float contentlength;
			if (m_Param.m_ViewTopLeft != null && m_Param.m_ViewBottomRight != null)
			{
				Vector3 diff = m_Param.m_ViewBottomRight.localPosition - m_Param.m_ViewTopLeft.localPosition;
				viewlength = m_Param.m_Horizental ? Mathf.Abs(diff.x) : Mathf.Abs(diff.y);
			}
			contentlength = numlines * (m_Param.m_Horizental ? m_Param.m_ContentSize.x : m_Param.m_ContentSize.y);
			float range = Mathf.Max(0.0f, contentlength - viewlength);
			float value = (m_VerticalScrollBar != null) ? m_VerticalScrollBar.value : 0.0f;
			m_ContentsObject.transform.localPosition = m_Param.m_Horizental ? new Vector3(-value * range, 0.0f, 0.0f) : new Vector3(0.0f, value * range, 0.0f);
		}
	}

	/// <summary>
	/// One content of a list view: its object and its disposal.
	/// </summary>
	public abstract class CLHSNGUIListContentBase : IDisposable
	{
		public abstract GameObject GetContentGameObject();

		/// <summary>
		/// Hides the content's object at once (subclasses then release it).
		/// </summary>
		public virtual void Dispose()
		{
			GameObject gobj = GetContentGameObject();
			if (gobj != null)
			{
				gobj.SetActive(false);
			}
		}
	}
}
