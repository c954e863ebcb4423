using UnityEngine;
using System;
using System.Collections.Generic;

namespace TALDELOR
{
	/// <summary>
	/// A tip shown on loading screens: the out-string key of its text, font size and colour, an
	/// optional image and the screen rect.
	/// </summary>
	public class CLHSTooltip
	{
		public CLHSIndexedString	m_Tooltip = null;
		public float				m_FontSize = 16.0f;
		public Texture2D			m_Image = null;
		public Color				m_FontColor = Color.white;
		public Rect					m_TooltipRect;

		public void CopyDataFrom( CLHSTooltip src )
		{
			m_Tooltip = src.m_Tooltip;
			m_FontSize = src.m_FontSize;
			m_Image = src.m_Image;
			m_FontColor = src.m_FontColor;
			m_TooltipRect = src.m_TooltipRect;
		}
	}

	/// <summary>
	/// Holds the tips. While a loading screen is drawn (every frame) one tip is shown; a new one is
	/// picked when a loading screen starts again after frames without one.
	/// </summary>
	public abstract class CLHSTooltipManagerBase : IDisposable
	{
		public static CLHSSingleton< CLHSTooltipManagerBase >	s_Singleton = new CLHSSingleton< CLHSTooltipManagerBase >();

		protected List< CLHSTooltip >	m_Tooltips = new List< CLHSTooltip >();
		protected CLHSTooltip			m_CurrentLoadingTooltip = null;

		private int						m_LastShownFrame = -10;

		public CLHSTooltipManagerBase()
		{
			s_Singleton.Set( this );
		}

		public void AddTooltip( CLHSTooltip tooltip )
		{
			m_Tooltips.Add( tooltip );
		}

		/// <summary>
		/// Picks the tip for the loading screen; by default one at random.
		/// </summary>
		protected virtual void SetupCurrentLoadingTooltip()
		{
			m_CurrentLoadingTooltip = m_Tooltips[ (int)( UnityEngine.Random.value * ( m_Tooltips.Count - 0.1f ) ) ];
		}

		/// <summary>
		/// Lets a game change the text of a tip (outstring) before it is drawn.
		/// </summary>
		protected virtual void AdjustTooltip( ref string outstring, CLHSIndexedString code )
		{
		}

		public void ShowTooltipInLoading()
		{
			if( m_Tooltips.Count == 0 )
			{
				return;
			}

			int frame = CLHSFrameworkBase.s_FrameCount;
			if( m_CurrentLoadingTooltip == null || frame - m_LastShownFrame > 1 )
			{
				SetupCurrentLoadingTooltip();
			}
			m_LastShownFrame = frame;

			CLHSTooltip tooltip = m_CurrentLoadingTooltip;
			if( tooltip == null )
			{
				return;
			}

			string text = CLHSOutStringManager.s_Singleton.GetOutString( tooltip.m_Tooltip.GetString() );
			AdjustTooltip( ref text, tooltip.m_Tooltip );

			Rect rect = tooltip.m_TooltipRect;
			if( tooltip.m_Image != null )
			{
				// The image takes the left square of the rect and the text the rest.
				GUI.DrawTexture( new Rect( rect.x, rect.y, rect.height, rect.height ), tooltip.m_Image, ScaleMode.ScaleToFit );
				rect = new Rect( rect.x + rect.height, rect.y, rect.width - rect.height, rect.height );
			}

			GUIStyle style = CLHSNGUIFuncs.s_CurrentGUIFont.m_GUISkin.label;
			style.fontSize = (int)tooltip.m_FontSize;
			style.normal.textColor = tooltip.m_FontColor;
			style.alignment = TextAnchor.MiddleCenter;
			style.wordWrap = true;
			GUI.Label( rect, text, style );
		}

		public virtual void Dispose()
		{
			m_Tooltips.Clear();
			m_CurrentLoadingTooltip = null;
			if( s_Singleton.m_Value == this )
			{
				s_Singleton.Reset();
			}
		}
	}
}
