using System;

namespace TALDELOR
{
	/// <summary>
	/// An int kept masked in memory (so a memory scanner does not find the plain value). It converts
	/// to and from int both ways, so arithmetic and comparisons work as on int; RandomEncrypt changes
	/// the mask and keeps the value. The default (all zero) is 0.
	/// </summary>
	public struct StrTALDELOREncryptedInt
	{
		private static System.Random	s_Random = new System.Random();

		private int		m_Key;
		private int		m_Masked;

		public StrTALDELOREncryptedInt( int value )
		{
			m_Key = s_Random.Next( int.MinValue, int.MaxValue );
			m_Masked = value ^ m_Key;
		}

		private int GetValue()
		{
			return m_Masked ^ m_Key;
		}

		public void RandomEncrypt()
		{
			int value = GetValue();
			m_Key = s_Random.Next( int.MinValue, int.MaxValue );
			m_Masked = value ^ m_Key;
		}

		/// <summary>
		/// Puts the value at array[index] and moves index past it.
		/// </summary>
		public void ExportToIntArray( int[] array, ref int index )
		{
			array[index] = GetValue();
			index++;
		}

		public static implicit operator int( StrTALDELOREncryptedInt value )
		{
			return value.GetValue();
		}

		public static implicit operator StrTALDELOREncryptedInt( int value )
		{
			return new StrTALDELOREncryptedInt( value );
		}

		public static StrTALDELOREncryptedInt operator ++( StrTALDELOREncryptedInt value )
		{
			return new StrTALDELOREncryptedInt( value.GetValue() + 1 );
		}

		public static StrTALDELOREncryptedInt operator --( StrTALDELOREncryptedInt value )
		{
			return new StrTALDELOREncryptedInt( value.GetValue() - 1 );
		}

		public override bool Equals( object obj )
		{
			return ( obj is StrTALDELOREncryptedInt ) && ( (StrTALDELOREncryptedInt)obj ).GetValue() == GetValue();
		}

		public override int GetHashCode()
		{
			return GetValue();
		}

		public override string ToString()
		{
			return GetValue().ToString();
		}
	}

	/// <summary>
	/// A fixed-point number: the raw int holds the value times 2^shift (SetShiftValue; 20 fraction
	/// bits, as the game sets, from the start). The match computation uses it so that every side
	/// gets the same result from the same inputs. Products and quotients are taken through long;
	/// a product is rounded down, a quotient toward zero.
	/// </summary>
	public struct StrTALDELORFixedPoint
	{
		private static int		s_ShiftValue = 20;

		public static readonly StrTALDELORFixedPoint	s_Zero = new StrTALDELORFixedPoint();
		public static StrTALDELORFixedPoint				s_One = FromRaw( 1 << s_ShiftValue );

		public int		m_RawData;

		public StrTALDELORFixedPoint( float value )
		{
			m_RawData = (int)Math.Round( (double)value * ( 1L << s_ShiftValue ) );
		}

		/// <summary>
		/// Sets the number of fraction bits. Values made before keep their raw data, so this is set
		/// once at start (CGNGame sets 20, the default).
		/// </summary>
		public static void SetShiftValue( int shift )
		{
			s_ShiftValue = shift;
			s_One = FromRaw( 1 << shift );
		}

		private static StrTALDELORFixedPoint FromRaw( int raw )
		{
			StrTALDELORFixedPoint ret = new StrTALDELORFixedPoint();
			ret.m_RawData = raw;
			return ret;
		}

		public void SetRawData( int raw )
		{
			m_RawData = raw;
		}

		public static explicit operator double( StrTALDELORFixedPoint value )
		{
			return (double)value.m_RawData / ( 1L << s_ShiftValue );
		}

		public static explicit operator StrTALDELORFixedPoint( double value )
		{
			return FromRaw( (int)Math.Round( value * ( 1L << s_ShiftValue ) ) );
		}

		public static explicit operator StrTALDELORFixedPoint( int value )
		{
			return FromRaw( value << s_ShiftValue );
		}

		public static StrTALDELORFixedPoint operator +( StrTALDELORFixedPoint a, StrTALDELORFixedPoint b )
		{
			return FromRaw( a.m_RawData + b.m_RawData );
		}

		public static StrTALDELORFixedPoint operator -( StrTALDELORFixedPoint a, StrTALDELORFixedPoint b )
		{
			return FromRaw( a.m_RawData - b.m_RawData );
		}

		public static StrTALDELORFixedPoint operator *( StrTALDELORFixedPoint a, StrTALDELORFixedPoint b )
		{
			return FromRaw( (int)( ( (long)a.m_RawData * b.m_RawData ) >> s_ShiftValue ) );
		}

		public static StrTALDELORFixedPoint operator /( StrTALDELORFixedPoint a, StrTALDELORFixedPoint b )
		{
			return FromRaw( (int)( ( (long)a.m_RawData << s_ShiftValue ) / b.m_RawData ) );
		}

		public static bool operator <( StrTALDELORFixedPoint a, StrTALDELORFixedPoint b )
		{
			return a.m_RawData < b.m_RawData;
		}

		public static bool operator >( StrTALDELORFixedPoint a, StrTALDELORFixedPoint b )
		{
			return a.m_RawData > b.m_RawData;
		}

		public static bool operator <=( StrTALDELORFixedPoint a, StrTALDELORFixedPoint b )
		{
			return a.m_RawData <= b.m_RawData;
		}

		public static bool operator >=( StrTALDELORFixedPoint a, StrTALDELORFixedPoint b )
		{
			return a.m_RawData >= b.m_RawData;
		}

		public static bool operator ==( StrTALDELORFixedPoint a, StrTALDELORFixedPoint b )
		{
			return a.m_RawData == b.m_RawData;
		}

		public static bool operator !=( StrTALDELORFixedPoint a, StrTALDELORFixedPoint b )
		{
			return a.m_RawData != b.m_RawData;
		}

		public override bool Equals( object obj )
		{
			return ( obj is StrTALDELORFixedPoint ) && ( (StrTALDELORFixedPoint)obj ).m_RawData == m_RawData;
		}

		public override int GetHashCode()
		{
			return m_RawData;
		}

		public override string ToString()
		{
			return ( (double)this ).ToString();
		}
	}

	public struct StrTALDELORFixedVector2
	{
		public StrTALDELORFixedPoint	x;
		public StrTALDELORFixedPoint	y;

		public static StrTALDELORFixedVector2 zero
		{
			get { return new StrTALDELORFixedVector2(); }
		}
	}

	public struct StrTALDELORFixedVector3
	{
		public StrTALDELORFixedPoint	x;
		public StrTALDELORFixedPoint	y;
		public StrTALDELORFixedPoint	z;

		public static StrTALDELORFixedVector3 zero
		{
			get { return new StrTALDELORFixedVector3(); }
		}
	}
}
