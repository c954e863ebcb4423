// Tests of the TALDELOR core: save files, encrypted ints, fixed point, the game clock's day rules.
using System;
using System.IO;
using TALDELOR;
using Xunit;

public class CoreTests : IDisposable
{
	/// <summary>
	/// A saveable record with one field of each kind the serializer handles. It also keeps the
	/// version the serializer reports, so a test can check that the saved version came back.
	/// </summary>
	class CSample : ILHSSerializable
	{
		public int m_Int;
		public string m_Text;
		public string m_Null = "x";
		public StrTALDELOREncryptedInt m_Gold;
		public DateTime m_Time;
		public DateTime m_Day;
		public int[] m_Array = new int[3];
		public int m_LoadedVersion;

		public string GetFullFileName(string name)
		{
			return string.Format("SAVE/{0}.dat", name);
		}

		public bool _Serialize_DontCall_(CLHSSerializerBase ser)
		{
			// Saving with version 3 must give 3 here on load, which SaveThenLoadGivesTheSameData
			// asserts.
			m_LoadedVersion = ser.m_Version;
			ser.Add(ref m_Int).Add(ref m_Text).Add(ref m_Null).Add(ref m_Gold);
			// SerialDateTimeFast keeps the time down to the millisecond, while SerializeYMD keeps
			// only the date: 22:00 on the sample day loads as midnight of that day.
			ser.SerialDateTimeFast(ref m_Time).SerializeYMD(ref m_Day);
			// Only the first two elements are written, so a sample of {10, 20, 30} loads into a
			// fresh new int[3] as {10, 20, 0}.
			int count = 2;
			ser.AddFixedArray(m_Array, ref count);
			return true;
		}
	}

	static readonly byte[] s_Header = { (byte)'T', (byte)'E', (byte)'S', (byte)'T' };
	/// <summary>
	/// A 32-character key, used for the encrypted cases.
	/// </summary>
	const string c_Key = "0123456789abcdef0123456789ABCDEF";

	/// <summary>
	/// These statics are captured before the test changes them, so Dispose can restore them for the
	/// other tests.
	/// </summary>
	readonly string m_OldUserDir = CLHSSerializerBase.s_UserDataDir;
	readonly float m_OldOffset = CLHSTime.s_DateTimeOffset;
	readonly string m_OldResourcesDir = UnityEngine.EngineHost.ResourcesDir;
	readonly CLHSOutStringManager m_OldStrings = CLHSOutStringManager.s_Singleton;
	/// <summary>
	/// Ends with "/" because paths below are built by plain concatenation, as in m_Dir +
	/// "SAVE/Sample.dat".
	/// </summary>
	readonly string m_Dir = Path.Combine(Path.GetTempPath(), "coretests-" + Guid.NewGuid().ToString("N")) + "/";

	public CoreTests()
	{
		// Save files go under the temporary directory, at the relative path that GetFullFileName
		// returns.
		CLHSSerializerBase.s_UserDataDir = m_Dir;
	}

	public void Dispose()
	{
		CLHSSerializerBase.s_UserDataDir = m_OldUserDir;
		CLHSTime.s_DateTimeOffset = m_OldOffset;
		UnityEngine.EngineHost.ResourcesDir = m_OldResourcesDir;
		CLHSOutStringManager.s_Singleton = m_OldStrings;
		// Clears the error flag that the string table test leaves set.
		CLHSThrowCommon.s_ExceptionThrowed = false;
		if (Directory.Exists(m_Dir))
		{
			Directory.Delete(m_Dir, true);
		}
	}

	static CSample MakeSample()
	{
		CSample s = new CSample();
		s.m_Int = -7;
		s.m_Text = "球门 goal";
		s.m_Null = null;
		s.m_Gold = 1234;
		s.m_Time = new DateTime(2026, 3, 4, 5, 6, 7, 8);
		s.m_Day = new DateTime(2026, 3, 4, 22, 0, 0);
		s.m_Array = new[] { 10, 20, 30 };
		return s;
	}

	/// <summary>
	/// Runs once unencrypted (null key) and once with the key.
	/// </summary>
	[Theory]
	[InlineData(null)]
	[InlineData(c_Key)]
	public void SaveThenLoadGivesTheSameData(string key)
	{
		Assert.True(CLHSSaveProcessor.Save(s_Header, 3, "Sample", MakeSample(), true, key));

		CSample loaded = new CSample();
		Assert.True(CLHSLoadProcessor.Load(s_Header, "Sample", loaded, true, key));
		Assert.Equal(3, loaded.m_LoadedVersion);
		Assert.Equal(-7, loaded.m_Int);
		Assert.Equal("球门 goal", loaded.m_Text);
		// A null string must come back as null, not as the "x" the field starts with.
		Assert.Null(loaded.m_Null);
		Assert.Equal(1234, (int)loaded.m_Gold);
		Assert.Equal(new DateTime(2026, 3, 4, 5, 6, 7, 8), loaded.m_Time);
		Assert.Equal(new DateTime(2026, 3, 4), loaded.m_Day);
		Assert.Equal(new[] { 10, 20, 0 }, loaded.m_Array);
	}

	[Fact]
	public void EncryptedFileHidesHeaderAndFailsWithAnotherKey()
	{
		Assert.True(CLHSSaveProcessor.Save(s_Header, 1, "Sample", MakeSample(), true, c_Key));
		byte[] raw = File.ReadAllBytes(m_Dir + "SAVE/Sample.dat");
		// With encryption the first four bytes of the file no longer match the header.
		Assert.NotEqual(s_Header, raw[..4]);

		Assert.False(CLHSLoadProcessor.Load(s_Header, "Sample", new CSample(), true, "ffffffffffffffffffffffffffffffff"));
		// The wrong key makes the load fail without being reported as a missing file.
		Assert.False(CLHSLoadProcessor.s_FileNotExists);
	}

	[Fact]
	public void LoadFailsOnMissingFileAndOnOtherHeader()
	{
		Assert.False(CLHSLoadProcessor.Load(s_Header, "Nothing", new CSample(), true));
		// s_FileNotExists tells a missing file apart from one that exists but cannot be read.
		Assert.True(CLHSLoadProcessor.s_FileNotExists);

		Assert.True(CLHSSaveProcessor.Save(new byte[] { 1, 2, 3, 4 }, 1, "Sample", MakeSample(), true));
		// A file saved with another header is rejected even though it exists.
		Assert.False(CLHSLoadProcessor.Load(s_Header, "Sample", new CSample(), true));
		Assert.False(CLHSLoadProcessor.s_FileNotExists);
	}

	[Fact]
	public void EncryptedIntWorksAsAnInt()
	{
		StrTALDELOREncryptedInt v = default(StrTALDELOREncryptedInt);
		// A default-initialized value reads as 0.
		Assert.Equal(0, (int)v);
		v = 10;
		v += 5;
		v -= 3;
		v++;
		v--;
		// 10 + 5 - 3 + 1 - 1 = 12, and re-encrypting must not change that value.
		v.RandomEncrypt();
		Assert.True(v == 12 && v > 11 && v < 13);
		Assert.Equal("12", v.ToString());
		Assert.Equal(24, v + v);

		int[] arr = new int[3];
		int index = 1;
		// Writes the value at the given index and moves the index on by one: from index 1, arr[1]
		// becomes 12 and the index becomes 2.
		v.ExportToIntArray(arr, ref index);
		Assert.Equal(new[] { 0, 12, 0 }, arr);
		Assert.Equal(2, index);
	}

	[Fact]
	public void FixedPointArithmetic()
	{
		// With a shift of 20, 1.0 is stored as 2^20, so 1.5 is stored as 1.5 * 2^20 = 3 << 19, the
		// raw value set below.
		StrTALDELORFixedPoint.SetShiftValue(20);
		StrTALDELORFixedPoint a = new StrTALDELORFixedPoint(1.5f);
		StrTALDELORFixedPoint b = new StrTALDELORFixedPoint(-0.25f);
		Assert.Equal(1.25, (double)(a + b));
		Assert.Equal(1.75, (double)(a - b));
		// 1.5 * -0.25 = -0.375 and 1.5 / -0.25 = -6, both exact in binary fractions, so plain
		// equality holds.
		Assert.Equal(-0.375, (double)(a * b));
		Assert.Equal(-6.0, (double)(a / b));
		Assert.True(b < StrTALDELORFixedPoint.s_Zero && a > StrTALDELORFixedPoint.s_One && a >= b && b <= a);

		StrTALDELORFixedPoint raw = StrTALDELORFixedPoint.s_Zero;
		raw.SetRawData(3 << 19);
		Assert.True(raw == a);
	}

	[Fact]
	public void DaysAndWeeks()
	{
		// Times on the same calendar day count as the same day, whatever the hour; one second
		// either side of midnight does not.
		Assert.True(CLHSUtilFuncs.IsSameDay(new DateTime(2026, 12, 12, 0, 0, 1), new DateTime(2026, 12, 12, 23, 59, 59)));
		Assert.False(CLHSUtilFuncs.IsSameDay(new DateTime(2026, 12, 12, 23, 59, 59), new DateTime(2026, 12, 13, 0, 0, 1)));
		// 2026-12-13 is a Sunday: a week runs from Sunday to Saturday.
		Assert.True(CLHSUtilFuncs.IsSameWeek(new DateTime(2026, 12, 13), new DateTime(2026, 12, 19, 23, 0, 0)));
		// The last hour of the Saturday before that Sunday falls in another week.
		Assert.False(CLHSUtilFuncs.IsSameWeek(new DateTime(2026, 12, 12, 23, 0, 0), new DateTime(2026, 12, 13)));
	}

	[Fact]
	public void GameDayStartsAtTheOffsetHourAndPicksTheDailyEvent()
	{
		// An offset past the current hour puts the game day on yesterday.
		DateTime now = DateTime.Now;
		// For example at 14:xx the offset is 15, which is later than the current hour, so the game
		// day is still yesterday.
		CLHSTime.s_DateTimeOffset = now.Hour + 1;
		DateTime gameNow = CLHSTime.GetCurrentDateTime();
		Assert.Equal(now.Date.AddDays(-1), gameNow.Date);

		CGNGameSetting.EDailyEvent[] events =
		{
			CGNGameSetting.EDailyEvent.EVENT_LOTTERY, CGNGameSetting.EDailyEvent.EVENT_EXP2X, CGNGameSetting.EDailyEvent.EVENT_GOLD2X,
			CGNGameSetting.EDailyEvent.EVENT_NUMITEM, CGNGameSetting.EDailyEvent.EVENT_HOT7, CGNGameSetting.EDailyEvent.EVENT_MORE_RANKBOOST,
			CGNGameSetting.EDailyEvent.EVENT_LOTTERY,
		};
		// The table is indexed by DayOfWeek, where Sunday is 0, so the lottery comes both on
		// Sunday and on Saturday.
		Assert.Equal(events[(int)gameNow.DayOfWeek], CGNGameSetting.GetCurrentDailyEvent());

		// Unix timestamps are real time: the game clock's now is the real now.
		long real = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		// A two-second margin allows for the clock moving on while the test runs.
		Assert.InRange(CLHSUtilFuncs.GetUnixTimestampFromDateTime(gameNow), real - 2, real + 2);
		Assert.Equal(gameNow.Date, CLHSUtilFuncs.GetDateTimeFromUnixTimestamp(real.ToString()).Date);
	}

	[Fact]
	public void UserIDCarriesItsPlatform()
	{
		string bot = CLHSCommonDatum.GetUIDWithPlatform(CLHSCommonDatum.EPlatform.PF_DUMMYBOT, "7");
		Assert.Equal(CLHSCommonDatum.EPlatform.PF_DUMMYBOT, CLHSCommonDatum.GetPlatformFromUserID(bot));
		// A user ID without the bot form, such as "abc_7", is read as the device platform.
		Assert.Equal(CLHSCommonDatum.EPlatform.PF_DEVICE, CLHSCommonDatum.GetPlatformFromUserID("abc_7"));
		// The standard MD5 of "abc", in lowercase hex.
		Assert.Equal("900150983cd24fb0d6963f7d28e17f72", CLHSCommonDatum.ComputeMD5String("abc"));
	}

	[Fact]
	public void StringTableGivesTextsAndFallsBackToTheKey()
	{
		Directory.CreateDirectory(m_Dir + "res/lang");
		// The file mixes a comment line, \n and \r\n line ends, a value containing '=', and a
		// backslash followed by n, which must come out as a real newline.
		File.WriteAllText(m_Dir + "res/lang/OutString.txt", "# comment\nok=好的\r\ntwo=a=b\\nc\n");
		UnityEngine.EngineHost.ResourcesDir = m_Dir + "res";

		CLHSOutStringManager.CreateManager("lang");
		CLHSOutStringManager strings = CLHSOutStringManager.s_Singleton;
		Assert.Equal("好的", strings.GetOutString("ok"));
		Assert.Equal("a=b\nc", strings.GetOutString(new CLHSIndexedString("two")));
		// An unknown key gives the key itself back.
		Assert.Equal("none", strings.GetOutString("none"));

		// A language with no string file throws CLHSThrowCommon and sets the global error flag.
		Assert.Throws<CLHSThrowCommon>(() => CLHSOutStringManager.CreateManager("nolang"));
		Assert.True(CLHSThrowCommon.s_ExceptionThrowed);
	}

	[Fact]
	public void ShippedFontDatumLoads()
	{
		CLHSFontInfo.s_FontDir = "FONT/";
		CLHSFontInfo font = CLHSFontInfo.GetOrLoadFontInfo("FONT_chn");
		Assert.NotNull(font.m_GUISkin);
		// A font name with no datum gives null rather than throwing.
		Assert.Null(CLHSFontInfo.GetOrLoadFontInfo("FONT_none"));
	}
}
