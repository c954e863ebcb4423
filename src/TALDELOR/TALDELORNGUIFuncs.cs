using System.Runtime.CompilerServices;
using UnityEngine;

namespace TALDELOR
{
	/// <summary>
	/// A named object of a view and its component of type T: how a screen meets its view.
	/// </summary>
	public class CLHSUIComponent<T> where T : Component
	{
		public GameObject m_GameObject;
		public T m_Component;

		/// <summary>
		/// Finds the object called name below parent (a null parent: among the active objects of the
		/// scene) and its T. A missing object is a fault of the view (CLHSThrowCommon naming it),
		/// unless optional, which gives null.
		/// </summary>
		public static CLHSUIComponent<T> CreateUIComponent(GameObject parent, string name, bool optional = false)
		{
			GameObject gobj = null;
			if (parent == null)
			{
				gobj = GameObject.Find(name);
			}
			else
			{
				Transform tr = CLHSUtilFuncs.FindTransformRecursively(parent.transform, name);
				if (tr != null)
				{
					gobj = tr.gameObject;
				}
			}
			if (gobj == null)
			{
				if (optional)
				{
					return null;
				}
				throw new CLHSThrowCommon(string.Format("UI object {0} not found in {1}.", name, parent != null ? parent.name : "the scene"));
			}
			CLHSUIComponent<T> comp = new CLHSUIComponent<T>();
			comp.m_GameObject = gobj;
			comp.m_Component = gobj.GetComponent<T>();
			return comp;
		}
	}

	/// <summary>
	/// Helpers that run over a whole NGUI view: fonts, out-strings, atlases, anchors, render queues.
	/// </summary>
	public static class CLHSNGUIFuncs
	{
		/// <summary>
		/// The font datum of the current language (set at game start).
		/// </summary>
		public static CLHSFontInfo s_CurrentGUIFont = null;
		/// <summary>
		/// The language atlas that stands in for the Korean one in every view (null when none).
		/// </summary>
		public static UIAtlas s_LangAtlas = null;

		/// <summary>
		/// Font size a label had before a font's size factor was first applied, so that applying
		/// fonts again never compounds the factor.
		/// </summary>
		private class CBaseFontSize
		{
			public int m_Size;
		}
		private static ConditionalWeakTable<UILabel, CBaseFontSize> s_BaseFontSizes = new ConditionalWeakTable<UILabel, CBaseFontSize>();

		/// <summary>
		/// Gives every label under gobj (inactive ones too) the font of the font datum, sized by its
		/// size factor (uicamera: the camera that draws them). Also callable as
		/// gobj.AddOrChangeALLGUIText(...).
		/// </summary>
		public static void AddOrChangeALLGUIText(this GameObject gobj, UICamera uicamera, CLHSFontInfo font)
		{
			if (gobj == null || font == null)
			{
				return;
			}
			UILabel[] labels = gobj.GetComponentsInChildren<UILabel>(true);
			for (int i = 0; i < labels.Length; i++)
			{
				ApplyFont(labels[i], font);
			}
		}

		private static void ApplyFont(UILabel label, CLHSFontInfo font)
		{
			CBaseFontSize basesize;
			if (!s_BaseFontSizes.TryGetValue(label, out basesize))
			{
				basesize = new CBaseFontSize();
				basesize.m_Size = label.fontSize;
				s_BaseFontSizes.Add(label, basesize);
			}
			if (font.m_UIFont != null)
			{
				label.bitmapFont = font.m_UIFont;
			}
			label.fontSize = Mathf.RoundToInt(basesize.m_Size * font.m_FontSizeFactor.y);
		}

		/// <summary>
		/// Every label under gobj whose text is a string-table key gets the text of that key.
		/// </summary>
		public static void ChangeAllStringsWithOutStrings(GameObject gobj)
		{
			CLHSOutStringManager outstrman = CLHSOutStringManager.s_Singleton;
			if (gobj == null || outstrman == null)
			{
				return;
			}
			UILabel[] labels = gobj.GetComponentsInChildren<UILabel>(true);
			for (int i = 0; i < labels.Length; i++)
			{
				if (string.IsNullOrEmpty(labels[i].text))
				{
					continue;
				}
				string outstr = outstrman.GetOutString(labels[i].text);
				if (outstr != null)
				{
					labels[i].text = outstr;
				}
			}
		}

		/// <summary>
		/// Points every anchor under gobj at the camera of the given UI camera.
		/// </summary>
		public static void SetUICameraToAllAnchors(GameObject gobj, UICamera uicamera)
		{
			if (gobj == null || uicamera == null)
			{
				return;
			}
			Camera cam = uicamera.GetComponent<Camera>();
			UIAnchor[] anchors = gobj.GetComponentsInChildren<UIAnchor>(true);
			for (int i = 0; i < anchors.Length; i++)
			{
				anchors[i].uiCamera = cam;
			}
		}

		/// <summary>
		/// Pushes the particles under gobj add steps later in the render queue (3D effects over widgets).
		/// </summary>
		public static void AddRenderQueueForAllParticles(GameObject gobj, int add)
		{
			if (gobj == null)
			{
				return;
			}
			AddRenderQueue(gobj.GetComponentsInChildren<ParticleRenderer>(true), add);
		}

		/// <summary>
		/// Pushes the meshes under gobj add steps later in the render queue.
		/// </summary>
		public static void AddRenderQueueForAllMeshes(GameObject gobj, int add)
		{
			if (gobj == null)
			{
				return;
			}
			AddRenderQueue(gobj.GetComponentsInChildren<MeshRenderer>(true), add);
		}

		private static void AddRenderQueue(Renderer[] renderers, int add)
		{
			for (int i = 0; i < renderers.Length; i++)
			{
				Material mat = renderers[i].material;
				if (mat != null)
				{
					mat.renderQueue += add;
				}
			}
		}

		/// <summary>
		/// Moves a label down by the font's Y offset factor of its size (fonts that sit high).
		/// </summary>
		public static void AdjustLabelPosWithOffsetFactor(CLHSFontInfo font, UILabel label)
		{
			if (font == null || label == null)
			{
				return;
			}
			Vector3 pos = label.transform.localPosition;
			pos.y -= font.m_YOffsetFactor * label.fontSize;
			label.transform.localPosition = pos;
		}

		/// <summary>
		/// Gives a label the named font (a player's nickname font); no name, or a font that can't be
		/// loaded, gives the current GUI font.
		/// </summary>
		public static void SetupLabelFont(UILabel label, CLHSIndexedString fontname)
		{
			if (label == null)
			{
				return;
			}
			CLHSFontInfo font = null;
			string name = ((object)fontname != null) ? fontname.GetString() : null;
			if (!string.IsNullOrEmpty(name))
			{
				font = CLHSFontInfo.GetOrLoadFontInfo(name);
			}
			if (font == null)
			{
				font = s_CurrentGUIFont;
			}
			if (font != null)
			{
				ApplyFont(label, font);
			}
		}

		/// <summary>
		/// Shows every button under gobj in the colour of its state at once: its own widget is white
		/// when it takes clicks and grey when disabled.
		/// </summary>
		public static void UpdateAllButtonColorsImmediately(GameObject gobj)
		{
			if (gobj == null)
			{
				return;
			}
			UIButton[] buttons = gobj.GetComponentsInChildren<UIButton>(true);
			for (int i = 0; i < buttons.Length; i++)
			{
				UIWidget widget = buttons[i].GetComponent<UIWidget>();
				if (widget != null)
				{
					widget.color = buttons[i].isEnabled ? Color.white : Color.grey;
				}
			}
		}

		/// <summary>
		/// The UI root of the scene ("UI Root"), or null when there is none.
		/// </summary>
		public static UIRoot FindUIRoot()
		{
			GameObject gobj = GameObject.Find("UI Root");
			return (gobj != null) ? gobj.GetComponent<UIRoot>() : null;
		}

		/// <summary>
		/// Every sprite under gobj drawn from the atlas called atlasname is drawn from atlas instead
		/// (the language atlas). A null atlas changes nothing.
		/// </summary>
		public static void ChangeAllAtlas(GameObject gobj, string atlasname, UIAtlas atlas)
		{
			if (gobj == null || atlas == null)
			{
				return;
			}
			UISprite[] sprites = gobj.GetComponentsInChildren<UISprite>(true);
			for (int i = 0; i < sprites.Length; i++)
			{
				if (sprites[i].atlas != null && sprites[i].atlas.name == atlasname)
				{
					sprites[i].atlas = atlas;
				}
			}
		}
	}
}
