using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

namespace TALDELOR
{
	/// <summary>
	/// A string used as a name or key (resource paths, string-table keys, font names). A plain
	/// string converts to it, and it compares equal to the same text.
	/// </summary>
	public class CLHSIndexedString
	{
		private string	m_String;

		public CLHSIndexedString( string str )
		{
			m_String = str;
		}

		public string GetString()
		{
			return m_String;
		}

		public override string ToString()
		{
			return m_String;
		}

		public static implicit operator CLHSIndexedString( string str )
		{
			return ( str == null ) ? null : new CLHSIndexedString( str );
		}

		/// <summary>
		/// Against null this tells whether there is an indexed string at all.
		/// </summary>
		public static bool operator ==( CLHSIndexedString a, string b )
		{
			if( (object)a == null )
			{
				return b == null;
			}
			if( b == null )
			{
				return false;
			}
			return a.m_String == b;
		}

		public static bool operator !=( CLHSIndexedString a, string b )
		{
			return !( a == b );
		}

		public override bool Equals( object obj )
		{
			CLHSIndexedString other = obj as CLHSIndexedString;
			return (object)other != null && other.m_String == m_String;
		}

		public override int GetHashCode()
		{
			return ( m_String == null ) ? 0 : m_String.GetHashCode();
		}
	}

	/// <summary>
	/// The string table of the current language: Resources/&lt;dir&gt;/OutString.txt, one key=value a
	/// line (text up to the first '=' is the key; "\n" in a value is a line break; empty lines and
	/// lines starting with '#' are skipped). s_Singleton is the table CreateManager loaded last.
	/// </summary>
	public class CLHSOutStringManager
	{
		public const string c_TableName = "OutString";

		public static CLHSOutStringManager	s_Singleton = null;

		private Dictionary< string, string >	m_Strings;

		private CLHSOutStringManager( Dictionary< string, string > strings )
		{
			m_Strings = strings;
		}

		/// <summary>
		/// A language without a table stops the start like a missing font.
		/// </summary>
		public static CLHSOutStringManager CreateManager( string dir )
		{
			TextAsset table = CLHSUtilFuncs.LoadResource<TextAsset>( dir + "/" + c_TableName );
			if( table == null )
			{
				throw new CLHSThrowCommon( string.Format( "String table {0} not found.", dir ) );
			}
			s_Singleton = new CLHSOutStringManager( ReadKeyValues( table.text ) );
			return s_Singleton;
		}

		/// <summary>
		/// The text of key, or key itself when the table has none.
		/// </summary>
		public string GetOutString( string key )
		{
			string text;
			if( key != null && m_Strings.TryGetValue( key, out text ) )
			{
				return text;
			}
			return key;
		}

		public string GetOutString( CLHSIndexedString key )
		{
			return GetOutString( ( (object)key == null ) ? null : key.GetString() );
		}

		/// <summary>
		/// The key=value lines of a table or datum file.
		/// </summary>
		public static Dictionary< string, string > ReadKeyValues( string text )
		{
			Dictionary< string, string > values = new Dictionary< string, string >();
			string[] lines = text.TrimStart( '\uFEFF' ).Split( '\n' );
			for( int i = 0; i < lines.Length; i++ )
			{
				string line = lines[i].TrimEnd( '\r' );
				int sep = line.IndexOf( '=' );
				if( line.Length == 0 || line[0] == '#' || sep <= 0 )
				{
					continue;
				}
				values[line.Substring( 0, sep ).Trim()] = line.Substring( sep + 1 ).Replace( "\\n", "\n" );
			}
			return values;
		}
	}

	/// <summary>
	/// A font datum: Resources/&lt;s_FontDir&gt;&lt;name&gt;.txt with key=value lines:
	/// guiskin (resource path of the GUISkin, required), uifont (path of a prefab holding the NGUI
	/// UIFont, optional), fontsizefactor (x,y) and yoffsetfactor (part of the font size a label is
	/// moved down). Loaded datums are kept by name.
	/// </summary>
	public class CLHSFontInfo
	{
		public static string	s_FontDir = "FONT/";

		private static Dictionary< string, CLHSFontInfo >	s_FontInfos = new Dictionary< string, CLHSFontInfo >();

		public CLHSIndexedString	m_Name;
		public GUISkin				m_GUISkin;
		public UIFont				m_UIFont;
		public Vector2				m_FontSizeFactor = Vector2.one;
		public float				m_YOffsetFactor = 0f;

		/// <summary>
		/// Null when there is no datum of that name or its GUISkin cannot be loaded.
		/// </summary>
		public static CLHSFontInfo GetOrLoadFontInfo( string name )
		{
			CLHSFontInfo info;
			if( s_FontInfos.TryGetValue( name, out info ) )
			{
				return info;
			}

			TextAsset datum = CLHSUtilFuncs.LoadResource<TextAsset>( s_FontDir + name );
			if( datum == null )
			{
				return null;
			}
			Dictionary< string, string > values = CLHSOutStringManager.ReadKeyValues( datum.text );

			string value;
			if( !values.TryGetValue( "guiskin", out value ) )
			{
				return null;
			}
			GUISkin skin = CLHSUtilFuncs.LoadResource<GUISkin>( value );
			if( skin == null )
			{
				return null;
			}

			info = new CLHSFontInfo();
			info.m_Name = name;
			info.m_GUISkin = skin;
			if( values.TryGetValue( "uifont", out value ) )
			{
				GameObject fontobj = CLHSUtilFuncs.LoadResource<GameObject>( value );
				info.m_UIFont = ( fontobj != null ) ? fontobj.GetComponent<UIFont>() : null;
			}
			if( values.TryGetValue( "fontsizefactor", out value ) )
			{
				string[] xy = value.Split( ',' );
				info.m_FontSizeFactor = new Vector2( float.Parse( xy[0], CultureInfo.InvariantCulture ), float.Parse( xy[1], CultureInfo.InvariantCulture ) );
			}
			if( values.TryGetValue( "yoffsetfactor", out value ) )
			{
				info.m_YOffsetFactor = float.Parse( value, CultureInfo.InvariantCulture );
			}
			s_FontInfos[name] = info;
			return info;
		}
	}
}
