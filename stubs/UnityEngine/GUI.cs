// Stand-in for UnityEngine's immediate-mode GUI (Unity engine): GUI, GUIStyle, GUISkin; drawn texts are recorded in EngineHost.GUITexts.

namespace UnityEngine
{
	public enum TextAnchor
	{
		MiddleCenter = 4,
	}

	public enum ScaleMode
	{
		StretchToFill = 0,
		ScaleToFit = 2,
	}

	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public int fontSize;
		public TextAnchor alignment;
		public bool wordWrap;
	}

	public class GUISkin : Object
	{
		public GUIStyle label = new GUIStyle();
	}

	/// <summary>Draws nothing; every text it is asked to draw goes to EngineHost.GUITexts.</summary>
	public static class GUI
	{
		public static Color color = Color.white;
		public static Color backgroundColor = Color.white;
		public static bool enabled = true;

		internal static void Reset()
		{
			color = Color.white;
			backgroundColor = Color.white;
			enabled = true;
		}

		static void Record(string text)
		{
			if (!string.IsNullOrEmpty(text))
			{
				EngineHost.GUITexts.Add(text);
			}
		}

		public static void Label(Rect position, string text) { Record(text); }
		public static void Label(Rect position, string text, GUIStyle style) { Record(text); }
		public static void Box(Rect position, string text) { Record(text); }
		/// <summary>
		/// This and the other DrawTexture overloads draw and record nothing, unlike Unity, which
		/// draws the texture into the rectangle.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
	}
}
