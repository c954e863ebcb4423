using UnityEngine;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace TALDELOR
{
	/// <summary>
	/// Data that CLHSLoadProcessor / CLHSSaveProcessor keep in a file. _Serialize_DontCall_ runs the
	/// same Add calls for saving and loading (the processors call it); GetFullFileName gives the
	/// file of a name, relative to the data folder.
	/// </summary>
	public interface ILHSSerializable
	{
		string GetFullFileName( string name );

		bool _Serialize_DontCall_( CLHSSerializerBase ser );
	}

	/// <summary>
	/// The binary serializer. Each Add writes the value when saving and reads it back into the same
	/// variable when loading (m_IsLoading), so one routine does both. m_Version is the version the
	/// file was written with (loading) or is written with (saving).
	/// </summary>
	public abstract class CLHSSerializerBase
	{
		public static string	s_GameDataDir = string.Empty;
		public static string	s_UserDataDir = string.Empty;
		public static string	s_TempDataDir = string.Empty;

		public bool				m_IsLoading;
		public int				m_Version;

		protected BinaryReader	m_Reader;
		protected BinaryWriter	m_Writer;

		/// <summary>
		/// Game data is shipped with the game (streaming assets), user data are kept across runs
		/// (persistent data), temporary files go to the cache. Each ends with a separator.
		/// </summary>
		public static void SetupDirs()
		{
			s_GameDataDir = Application.streamingAssetsPath + "/";
			s_UserDataDir = Application.persistentDataPath + "/";
			s_TempDataDir = Application.temporaryCachePath + "/";
			Directory.CreateDirectory( s_UserDataDir );
			Directory.CreateDirectory( s_TempDataDir );
		}

		public CLHSSerializerBase Add( ref int value )
		{
			if( m_IsLoading )
			{
				value = m_Reader.ReadInt32();
			}
			else
			{
				m_Writer.Write( value );
			}
			return this;
		}

		public CLHSSerializerBase Add( ref uint value )
		{
			if( m_IsLoading )
			{
				value = m_Reader.ReadUInt32();
			}
			else
			{
				m_Writer.Write( value );
			}
			return this;
		}

		public CLHSSerializerBase Add( ref long value )
		{
			if( m_IsLoading )
			{
				value = m_Reader.ReadInt64();
			}
			else
			{
				m_Writer.Write( value );
			}
			return this;
		}

		public CLHSSerializerBase Add( ref bool value )
		{
			if( m_IsLoading )
			{
				value = m_Reader.ReadBoolean();
			}
			else
			{
				m_Writer.Write( value );
			}
			return this;
		}

		public CLHSSerializerBase Add( ref float value )
		{
			if( m_IsLoading )
			{
				value = m_Reader.ReadSingle();
			}
			else
			{
				m_Writer.Write( value );
			}
			return this;
		}

		public CLHSSerializerBase Add( ref double value )
		{
			if( m_IsLoading )
			{
				value = m_Reader.ReadDouble();
			}
			else
			{
				m_Writer.Write( value );
			}
			return this;
		}

		/// <summary>
		/// A null string comes back as null.
		/// </summary>
		public CLHSSerializerBase Add( ref string value )
		{
			if( m_IsLoading )
			{
				bool isnull = m_Reader.ReadBoolean();
				value = isnull ? null : m_Reader.ReadString();
			}
			else
			{
				m_Writer.Write( value == null );
				if( value != null )
				{
					m_Writer.Write( value );
				}
			}
			return this;
		}

		public CLHSSerializerBase Add( ref StrTALDELOREncryptedInt value )
		{
			int plain = value;
			Add( ref plain );
			if( m_IsLoading )
			{
				value = plain;
			}
			return this;
		}

		/// <summary>
		/// count elements of array, after the count. Loading sets count to the stored count and fills
		/// array up to its length (stored elements beyond it are skipped).
		/// </summary>
		public CLHSSerializerBase AddFixedArray( int[] array, ref int count )
		{
			Add( ref count );
			for( int i = 0; i < count; i++ )
			{
				if( m_IsLoading )
				{
					int value = m_Reader.ReadInt32();
					if( i < array.Length )
					{
						array[i] = value;
					}
				}
				else
				{
					m_Writer.Write( array[i] );
				}
			}
			return this;
		}

		/// <summary>
		/// The whole date and time, as ticks.
		/// </summary>
		public CLHSSerializerBase SerialDateTimeFast( ref DateTime value )
		{
			long ticks = value.Ticks;
			Add( ref ticks );
			if( m_IsLoading )
			{
				value = new DateTime( ticks );
			}
			return this;
		}

		/// <summary>
		/// The date only (year, month, day); loading gives midnight of that day.
		/// </summary>
		public CLHSSerializerBase SerializeYMD( ref DateTime value )
		{
			int year = value.Year;
			int month = value.Month;
			int day = value.Day;
			Add( ref year ).Add( ref month ).Add( ref day );
			if( m_IsLoading )
			{
				value = new DateTime( year, month, day );
			}
			return this;
		}

		/// <summary>
		/// An embedded object (made first when loading into null).
		/// </summary>
		public bool Serialize<T>( ref T value ) where T : ILHSSerializable, new()
		{
			if( m_IsLoading && value == null )
			{
				value = new T();
			}
			return value._Serialize_DontCall_( this );
		}

		/// <summary>
		/// The file of name for obj: under the user data folder, or the game data folder when
		/// userdata is false.
		/// </summary>
		protected static string GetFilePath( ILHSSerializable obj, string name, bool userdata )
		{
			return ( userdata ? s_UserDataDir : s_GameDataDir ) + obj.GetFullFileName( name );
		}
	}

	/// <summary>
	/// Reads a file written by CLHSSaveProcessor: header bytes, version, data; all of it
	/// AES-encrypted when a key is given.
	/// </summary>
	public class CLHSLoadProcessor : CLHSSerializerBase
	{
		/// <summary>
		/// Set by Load: the last failure was a missing file.
		/// </summary>
		public static bool s_FileNotExists = false;

		private CLHSLoadProcessor( BinaryReader reader )
		{
			m_IsLoading = true;
			m_Reader = reader;
		}

		/// <summary>
		/// False when the file is missing (s_FileNotExists), cannot be decrypted with aeskey, has
		/// another header, ends early, or the object refuses its data. Failures are reported unless
		/// silent.
		/// </summary>
		public static bool Load( byte[] header, string name, ILHSSerializable obj, bool userdata, string aeskey = null, bool silent = false )
		{
			s_FileNotExists = false;
			string path = GetFilePath( obj, name, userdata );
			if( !File.Exists( path ) )
			{
				s_FileNotExists = true;
				return false;
			}

			byte[] data = File.ReadAllBytes( path );
			if( !string.IsNullOrEmpty( aeskey ) )
			{
				try
				{
					CLHSAES256 aes = new CLHSAES256( aeskey );
					data = Convert.FromBase64String( aes.AESDecrypt256( Encoding.UTF8.GetString( data ) ) );
				}
				catch( Exception )
				{
					Report( silent, "{0}: cannot be decrypted.", path );
					return false;
				}
			}

			if( data.Length < header.Length + 4 )
			{
				Report( silent, "{0}: too short.", path );
				return false;
			}
			for( int i = 0; i < header.Length; i++ )
			{
				if( data[i] != header[i] )
				{
					Report( silent, "{0}: wrong header.", path );
					return false;
				}
			}

			using( BinaryReader reader = new BinaryReader( new MemoryStream( data, header.Length, data.Length - header.Length ), Encoding.UTF8 ) )
			{
				CLHSLoadProcessor loader = new CLHSLoadProcessor( reader );
				loader.m_Version = reader.ReadInt32();
				try
				{
					if( !obj._Serialize_DontCall_( loader ) )
					{
						Report( silent, "{0}: data refused.", path );
						return false;
					}
				}
				catch( EndOfStreamException )
				{
					Report( silent, "{0}: ends early.", path );
					return false;
				}
			}
			return true;
		}

		private static void Report( bool silent, string format, string path )
		{
			if( !silent )
			{
				CLHSErrorManager.ShowMessage( CLHSErrorManager.EType.MSG_ERROR, "Load failed: " + format, path );
			}
		}
	}

	/// <summary>
	/// Writes obj's data to its file: header bytes, version, data; all of it AES-encrypted when a key
	/// is given.
	/// </summary>
	public class CLHSSaveProcessor : CLHSSerializerBase
	{
		private CLHSSaveProcessor( BinaryWriter writer, int version )
		{
			m_IsLoading = false;
			m_Writer = writer;
			m_Version = version;
		}

		/// <summary>
		/// False (nothing written) when the object refuses to save; reported unless silent.
		/// </summary>
		public static bool Save( byte[] header, int version, string name, ILHSSerializable obj, bool userdata, string aeskey = null, bool silent = false )
		{
			string path = GetFilePath( obj, name, userdata );
			byte[] data;
			using( MemoryStream stream = new MemoryStream() )
			{
				using( BinaryWriter writer = new BinaryWriter( stream, Encoding.UTF8 ) )
				{
					writer.Write( header );
					writer.Write( version );
					CLHSSaveProcessor saver = new CLHSSaveProcessor( writer, version );
					if( !obj._Serialize_DontCall_( saver ) )
					{
						if( !silent )
						{
							CLHSErrorManager.ShowMessage( CLHSErrorManager.EType.MSG_ERROR, "Save failed: {0}: data refused.", path );
						}
						return false;
					}
				}
				data = stream.ToArray();
			}

			if( !string.IsNullOrEmpty( aeskey ) )
			{
				CLHSAES256 aes = new CLHSAES256( aeskey );
				data = Encoding.UTF8.GetBytes( aes.AESEncrypt256( Convert.ToBase64String( data ) ) );
			}

			Directory.CreateDirectory( Path.GetDirectoryName( path ) );
			File.WriteAllBytes( path, data );
			return true;
		}
	}

	/// <summary>
	/// AES-256 (CBC, PKCS7) of strings. The key is the 32 characters given (UTF-8), the IV its first
	/// 16 bytes; plain text is UTF-8, cipher text Base64. Decrypting text that was not encrypted
	/// with the same key throws.
	/// </summary>
	public class CLHSAES256
	{
		private byte[]	m_Key;
		private byte[]	m_IV;

		public CLHSAES256( string key )
		{
			m_Key = Encoding.UTF8.GetBytes( key );
			m_IV = new byte[16];
			Array.Copy( m_Key, m_IV, 16 );
		}

		public string AESEncrypt256( string plain )
		{
			using( Aes aes = CreateAes() )
			using( ICryptoTransform encryptor = aes.CreateEncryptor() )
			{
				byte[] input = Encoding.UTF8.GetBytes( plain );
				return Convert.ToBase64String( encryptor.TransformFinalBlock( input, 0, input.Length ) );
			}
		}

		public string AESDecrypt256( string encrypted )
		{
			using( Aes aes = CreateAes() )
			using( ICryptoTransform decryptor = aes.CreateDecryptor() )
			{
				byte[] input = Convert.FromBase64String( encrypted );
				return Encoding.UTF8.GetString( decryptor.TransformFinalBlock( input, 0, input.Length ) );
			}
		}

		private Aes CreateAes()
		{
			Aes aes = Aes.Create();
			aes.KeySize = 256;
			aes.BlockSize = 128;
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			aes.Key = m_Key;
			aes.IV = m_IV;
			return aes;
		}
	}
}
