/*
 * Exercises the framework layer through its static entry points: the framework stack and escape
 * routing, scene loading inside an engine frame, event function queues, day-reset achievements
 * with their int-array save, mail save and load, and a form post against a local HttpListener. The
 * framework list, mail list, user data folder, server setting and network singleton are all
 * static, so each test resets what it touches. GameBoot.End or a finally block does this before
 * and after, which keeps one test's frameworks or files out of the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using TALDELOR;
using Xunit;

public class FrameworkTests
{
	/// <summary>
	/// Counts ProcessEscape calls so a test can see which framework on the stack received the
	/// escape.
	/// </summary>
	class TestFramework : CLHSFrameworkBase
	{
		public int m_Escapes;
		public override void ProcessEscape() { m_Escapes++; }
	}

	[Fact]
	public void RemovingAFrameworkDropsItAndTheOnesAfterAndEscapeGoesToTheLast()
	{
		// Clears frameworks left by any earlier test, because GetLastFramework and the removal
		// calls work on one static list.
		GameBoot.End();
		TestFramework a = new TestFramework(), b = new TestFramework(), c = new TestFramework();
		CLHSFrameworkBase.AddAndEnableFramework(a);
		CLHSFrameworkBase.AddAndEnableFramework(b);
		CLHSFrameworkBase.AddAndEnableFramework(c);
		// Re-adding a moves it to the end, giving the order b, c, a; removing c then drops c and
		// everything after it (a), which leaves b last.
		CLHSFrameworkBase.AddAndEnableFramework(a);	// moved to the top
		Assert.Same(a, CLHSFrameworkBase.GetLastFramework());

		CLHSFrameworkBase.RemoveFrameworksThatAndAfter(c);

		Assert.Same(b, CLHSFrameworkBase.GetLastFramework());
		Assert.False(c.m_Enabled);
		Assert.False(a.m_Enabled);
		Assert.True(b.m_Enabled);
		// Only the last framework gets the escape: b counts 1, while a and c, already removed,
		// stay at 0.
		CLHSFrameworkBase.EscapeClicked();
		Assert.Equal(1, b.m_Escapes);
		Assert.Equal(0, a.m_Escapes + c.m_Escapes);
		GameBoot.End();
	}

	/// <summary>
	/// Loads "SCENE/Ground" from Start; the scene builder below receives "Ground", so only the last
	/// path part reaches it.
	/// </summary>
	public class SceneFramework : CLHSFrameworkBase
	{
		public int m_Loaded, m_Updates;
		protected override void Start() { LoadScene("SCENE/Ground"); }
		/// <summary>
		/// Calls the base first so its own handling still runs, then counts the notification.
		/// </summary>
		public override void SceneIsLoaded() { base.SceneIsLoaded(); m_Loaded++; }
		public override bool UpdateFramework() { m_Updates++; return true; }
	}

	/// <summary>
	/// Hooks the test into the engine frame: Update starts the pending framework and updates all
	/// frameworks in the same frame, and OnLevelWasLoaded forwards the level load to the framework
	/// layer. Static fields carry data between the test and this component.
	/// </summary>
	public class LevelRelay : UnityEngine.MonoBehaviour
	{
		public static SceneFramework s_Starting;
		/// <summary>
		/// Starts at -1 so a frame in which Update never ran can be told apart from a framework
		/// that got zero updates.
		/// </summary>
		public static int s_UpdatesWhileLoading = -1;
		public void Update()
		{
			if (s_Starting == null) return;
			s_Starting.StartFramework();
			CLHSFrameworkBase.UpdateAllFrameworks();
			s_UpdatesWhileLoading = s_Starting.m_Updates;
			// Cleared so only the first frame starts the framework; later frames return at the
			// null check.
			s_Starting = null;
		}
		public void OnLevelWasLoaded(int level) { CLHSFrameworkBase.LevelWasLoaded(); }
	}

	[Fact]
	public void LoadSceneLoadsTheLevelAndEndsInSceneIsLoaded()
	{
		GameBoot.End();
		string built = null;
		// Records the requested scene name and builds a camera tagged MainCamera, which the loaded
		// framework is expected to pick up as m_MainCamera.
		UnityEngine.EngineHost.SceneBuilder = delegate (string name)
		{
			built = name;
			UnityEngine.GameObject cam = new UnityEngine.GameObject("Main Camera");
			cam.tag = "MainCamera";
			cam.AddComponent<UnityEngine.Camera>();
		};
		UnityEngine.GameObject master = new UnityEngine.GameObject("Game");
		master.AddComponent<LevelRelay>();
		// Keeps the relay alive across the level load so its OnLevelWasLoaded is still called.
		UnityEngine.Object.DontDestroyOnLoad(master);
		try
		{
			SceneFramework fw = new SceneFramework();
			LevelRelay.s_Starting = fw;

			UnityEngine.EngineHost.RunFrame();	// started in the frame, loaded at its end

			// UpdateAllFrameworks ran right after StartFramework, yet m_Updates stayed 0: a
			// framework is not updated while its scene is still loading.
			Assert.Equal(0, LevelRelay.s_UpdatesWhileLoading);	// not updated while its scene loads
			Assert.Equal("Ground", built);
			Assert.Equal(1, fw.m_Loaded);
			Assert.NotNull(fw.m_MainCamera);
			Assert.Null(CLHSFrameworkBase.s_CurrentLoadSceneFramework);
			// Once loading has finished and s_CurrentLoadSceneFramework is null, a normal update
			// reaches the framework.
			CLHSFrameworkBase.UpdateAllFrameworks();
			Assert.Equal(1, fw.m_Updates);
		}
		finally
		{
			GameBoot.End();
		}
	}

	[Fact]
	public void EventQueueRunsQueuedCallsInOrderOnUpdateAndClearAllDropsThem()
	{
		List<string> calls = new List<string>();
		CLHSEventFuncQueue queue = new CLHSEventFuncQueue();
		CLHSEventFuncQueue other = new CLHSEventFuncQueue();
		// This call queues another one while Update is running; the three-entry result shows that
		// "next" does not run in the same Update.
		queue.Add(delegate () { calls.Add("void"); queue.Add(delegate () { calls.Add("next"); }); });
		queue.Add(delegate (object o) { calls.Add("obj " + o); }, "x");
		queue.Add(delegate (int n) { calls.Add("int " + n); }, 10);
		other.Add(delegate () { calls.Add("other"); });
		Assert.Empty(calls);

		queue.Update();
		Assert.Equal(new[] { "void", "obj x", "int 10" }, calls);
		// ClearAllQueues drops both the late "next" in queue and the untouched call in other, so
		// the count stays at 3.
		CLHSEventFuncQueue.ClearAllQueues();
		queue.Update();
		other.Update();
		Assert.Equal(3, calls.Count);
	}

	/// <summary>
	/// Daily-resetting achievement with target score 3, reached by code 1. _GiveAllAwards adds the
	/// current remaining award count to m_Given.
	/// </summary>
	class DailyAchievement : CLHSAchievementBase
	{
		public int m_Given;
		public DailyAchievement(CLHSAchievementManager man, bool immediate) : base(man, "daily", "arch_daily")
		{
			m_ResetReachedType = EResetReachedType.TYPE_DAY;
			m_ImmediatlyAward = immediate;
			m_TargetScore = 3;
		}
		public override bool CheckAchievement(int code, List<object> parameters) { return code == 1 && (int)parameters[0] >= m_TargetScore; }
		protected override void _GiveAllAwards() { m_Given += m_CurrentData.m_RemainedAwardCount; }
	}

	[Fact]
	public void DailyAchievementIsReachedOnceADayAndKeepsItsAwardsUntilClaimed()
	{
		CLHSAchievementManager man = new CLHSAchievementManager("User");
		DailyAchievement ach = new DailyAchievement(man, false);
		man.AddAchievement(ach);

		// Score 2 is below the target of 3, so nothing is reached. Score 3 reaches it, and score 5
		// on the same day adds nothing, leaving one remaining award.
		man.CheckAchievement(1, 2);
		Assert.Equal(0, ach.m_CurrentData.m_TargetReachedCount);
		man.CheckAchievement(1, 3);
		man.CheckAchievement(1, 5);	// already reached today
		Assert.Equal(1, ach.m_CurrentData.m_RemainedAwardCount);
		Assert.False(ach.IsTargetReachable());

		ach.CheckResetReached();	// same day: stays reached
		Assert.False(ach.IsTargetReachable());
		// Moving the last reached time back one day lets CheckResetReached reopen it. The next 3
		// raises the remaining awards to 2, while m_OldData still holds 1 and nothing is given.
		ach.m_CurrentData.m_LastReachedTime = CLHSTime.GetCurrentDateTime().AddDays(-1);
		ach.CheckResetReached();
		man.CheckAchievement(1, 3);
		Assert.Equal(2, ach.m_CurrentData.m_RemainedAwardCount);
		Assert.Equal(1, ach.m_OldData.m_RemainedAwardCount);
		Assert.Equal(0, ach.m_Given);

		// saved and loaded as 5 ints
		int[] data = new int[5];
		// Exports into five ints and imports them at offset 0 into a fresh achievement. Its
		// current data then differs from its old data, so CheckChanged sets m_Changed and
		// ApplyChanges carries the 2 over into m_OldData.
		ach.ExportToIntArray(data);
		DailyAchievement loaded = new DailyAchievement(man, false);
		loaded.ImportFromIntArray(data, 0);
		loaded.CheckChanged();
		Assert.True(loaded.m_Changed);
		loaded.ApplyChanges();
		Assert.False(loaded.IsTargetReachable());
		Assert.Equal(2, loaded.m_OldData.m_RemainedAwardCount);
	}

	[Fact]
	public void ImmediateAchievementGivesItsAwardAtOnce()
	{
		CLHSAchievementManager man = new CLHSAchievementManager("User");
		// With immediate award set, reaching the target gives the one award at once and leaves
		// nothing remaining.
		DailyAchievement ach = new DailyAchievement(man, true);
		man.AddAchievement(ach);
		man.CheckAchievement(1, 3);
		Assert.Equal(1, ach.m_Given);
		Assert.Equal(0, ach.m_CurrentData.m_RemainedAwardCount);
	}

	[Fact]
	public void MailsAreSavedAndLoaded()
	{
		// A unique temp folder stands in for the user data folder, with "/" appended to it; the
		// previous value is restored in finally.
		string dir = Path.Combine(Path.GetTempPath(), "fwtest-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		string userdir = CLHSSerializerBase.s_UserDataDir;
		CLHSSerializerBase.s_UserDataDir = dir + "/";
		try
		{
			CLHSMail.s_Mails.Clear();
			CLHSMail global = new CLHSMail();
			global.m_MailID = 7;
			global.m_Message = "globalmsg_versionevent";
			global.m_Parameters = new[] { "1.1" };
			global.m_Date = new DateTime(2026, 12, 1, 10, 20, 30);
			CLHSMail.AddMail(global);
			// Adding the same instance again leaves the count unchanged. The personal mail shares
			// ID 7 but is still added, giving 2, and GetMail(7) later returns the first one.
			CLHSMail.AddMail(global);	// the same mail again is not added
			CLHSMail personal = new CLHSMail();
			personal.m_MailID = 7;
			personal.m_SenderUserIndex = 42;
			personal.m_SenderNickname = "kim";
			CLHSMail.AddMail(personal);
			Assert.Equal(2, CLHSMail.s_Mails.Count);
			Assert.True(CLHSMail.CLoadSaver.Save("MailTest.dat"));

			CLHSMail.s_Mails.Clear();
			Assert.True(CLHSMail.CLoadSaver.Load("MailTest.dat"));

			Assert.Equal(2, CLHSMail.s_Mails.Count);
			CLHSMail loaded = CLHSMail.GetMail(7);
			Assert.Equal("1.1", loaded.m_Parameters[0]);
			Assert.Equal(global.m_Date, loaded.m_Date);
			// A mail saved with null parameters comes back with null parameters, not an empty
			// array.
			Assert.Null(CLHSMail.s_Mails[1].m_Parameters);
			Assert.Equal("kim", CLHSMail.s_Mails[1].m_SenderNickname);

			// Loading a missing file returns false and leaves the mail list empty.
			Assert.False(CLHSMail.CLoadSaver.Load("NoMail.dat"));
			Assert.Empty(CLHSMail.s_Mails);
		}
		finally
		{
			CLHSMail.s_Mails.Clear();
			CLHSSerializerBase.s_UserDataDir = userdir;
			Directory.Delete(dir, true);
		}
	}

	/// <summary>
	/// Minimal concrete network player manager with no-op overrides, used only to call WWWPost.
	/// </summary>
	class TestStore : CLHSNetworkPlayerManagerBase
	{
		protected override void SelectRoom() { }
		protected override void SendMyData(PhotonPlayer player) { }
		protected override void AutoOnOffReceived(CLHSNetworkPlayerBase otherplayer, bool onoff) { }
	}

	/// <summary>
	/// Steps a coroutine by hand. When it yields a WWW, it polls every 10 ms until the request is
	/// done; all waits share one 20 s deadline.
	/// </summary>
	static void Run(IEnumerator coroutine)
	{
		DateTime end = DateTime.Now.AddSeconds(20);
		while (coroutine.MoveNext())
		{
			UnityEngine.WWW www = coroutine.Current as UnityEngine.WWW;
			while (www != null && !www.isDone && DateTime.Now < end)
				Thread.Sleep(10);
		}
	}

	[Fact]
	public void WWWPostSendsTheFormToTheServerSettingAndReturnsTheReply()
	{
		int port = GameBoot.FreePort();
		string received = null;
		using (HttpListener listener = new HttpListener())
		{
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			// Answers exactly one request: it records the method, path and URL-decoded body, then
			// replies with a small JSON body.
			listener.BeginGetContext(delegate (IAsyncResult ar)
			{
				HttpListenerContext ctx = listener.EndGetContext(ar);
				using (StreamReader r = new StreamReader(ctx.Request.InputStream))
					received = ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath + " " + WebUtility.UrlDecode(r.ReadToEnd());
				byte[] reply = Encoding.UTF8.GetBytes("{\"result\":0}");
				ctx.Response.OutputStream.Write(reply, 0, reply.Length);
				ctx.Response.Close();
			}, null);

			// Points the post at the listener; the path of the given URL is expected to reach it
			// unchanged while the host is replaced.
			Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + port);
			try
			{
				TestStore store = new TestStore();
				CLHSNetwork.CWWWPostResult result = new CLHSNetwork.CWWWPostResult();
				// EscapeURL keeps "+" and the space from being read as separators, so the server's
				// UrlDecode yields "a+b c" again.
				Run(store.WWWPost(result, "http://store-cn.example/single/checkuserdata.php", "userID=u1&encData=" + UnityEngine.WWW.EscapeURL("a+b c")));

				Assert.Equal("{\"result\":0}", result.m_ResultStr);
				Assert.StartsWith("POST /single/checkuserdata.php ", received);
				Assert.Contains("userID=u1", received);
				Assert.Contains("encData=a+b c", received);
				// The pending WWW call counter is back at 0 once the post has finished.
				Assert.Equal(0, CLHSNetwork.s_NumWWWCalls);

				// nothing listens any more: the result is empty, not null
				listener.Stop();
				CLHSNetwork.CWWWPostResult failed = new CLHSNetwork.CWWWPostResult();
				Run(store.WWWPost(failed, "http://store-cn.example/single/checkuserdata.php", "userID=u1"));
				Assert.Equal(string.Empty, failed.m_ResultStr);
				Assert.Equal(0, CLHSNetwork.s_NumWWWCalls);
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAME_SERVER", null);
				// Clears the network manager singleton so later tests start without it.
				CLHSNetworkPlayerManagerBase.s_Singleton.Reset();
			}
		}
	}
}
