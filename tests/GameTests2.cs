/*
 * Runs the game's menus end to end through text commands, with one xUnit test per feature: time
 * bonus tables, username editing, local and world rankings, the dice shop, coin packs, invites,
 * sound, the website link and the invite screen. Each test reloads the main level through Start,
 * then sends "tap", "type" and "wait" commands through the statically imported Do and checks the
 * returned screen dump, whose first line names the current state. Some tests use reflection to
 * reach a private member (the client Session, a failure handler) to force offline or failed cases,
 * and restore what they change in finally blocks. The world ranking tests share a static flag, so
 * their scores are submitted only once per run.
 */
using System;
using System.Linq;
using System.Reflection;
using Scoreloop.CoreSocial.API;
using UnityEngine;
using Xunit;
using static TestScene;

public class GameTests2
{
	/// <summary>
	/// Reloads the main level so the test begins at the main menu, then writes the coin total and
	/// saves it, so the stored value agrees with the in-memory one before any screen reads it.
	/// </summary>
	static Commands Start(int coins = 0)
	{
		MainLevel.Load();
		GameSettings.instance.pointTotal = coins;
		GameSettings.instance.Save();
		return new Commands();
	}

	/// <summary>
	/// The dump's first line is the state line, for example "state: Profile"; the texts, fields and
	/// sprites follow it.
	/// </summary>
	static string State(string screen) { return screen.Split('\n')[0]; }

	/// <summary>
	/// Reads the current session user's login from the leaderboard client; Row expects every
	/// submitted score to carry this name.
	/// </summary>
	static string Login { get { return ScoreLoopMarshal.getClient().Session.User.Login; } }

	[Fact]
	public void G10_TimeBonus_ShowsRegularOrTimedTable()
	{
		// The finally block deletes this key and sets the version back to FreeVersion, so later
		// tests don't inherit the setting.
		string full = NGameController.GetCustomIdent() + "full";
		PlayerPrefs.SetString(full, "1");
		try
		{
			Commands c = Start();
			string s = Do(c, "tap Play", "tap Tenzi", "tap TimeBonus");
			Assert.Equal("state: TimeBonus", State(s));
			Assert.Contains("text Bonus1: Under 10 s: 40 coins", s);
			// The regular Tenzi table lists fixed coin amounts and has no bet multipliers.
			Assert.DoesNotContain("x bet", s);
			// The two Returns back out of TimeBonus and the Tenzi screen, so TimedTenzi can be
			// chosen; its table lists multiples of the bet instead of coins.
			s = Do(c, "tap Return", "tap Return", "tap TimedTenzi", "tap TimeBonus");
			Assert.Contains("text Bonus1: Under 10 s: 11 x bet", s);
			Assert.DoesNotContain("40 coins", s);
			Assert.Equal("state: PreGame", State(Do(c, "tap Return")));
		}
		finally
		{
			PlayerPrefs.DeleteKey(full);
			GameVersion.gameVersion = GameVersion.GameVersionType.FreeVersion;
		}
	}

	[Fact]
	public void G11_Username_SavedThroughLeaderboard_EmptyRefused_NoSession()
	{
		// Starts with 12 coins so the Profile screen's Coins line can be checked.
		Commands c = Start(12);
		string s = Do(c, "tap Statistics", "tap PersonalStats");
		Assert.Equal("state: Profile", State(s));
		Assert.Contains("field UsernameField: " + GameSettings.instance.username, s);
		Assert.Contains("text Coins: 12", s);
		string before = GameSettings.instance.username;
		// The trailing space types an empty name; Save refuses it, stays on Profile and keeps the
		// old username.
		s = Do(c, "type UsernameField ", "tap Save");
		Assert.Equal("state: Profile", State(s));
		Assert.Contains("text InfoText: Username is unavailable", s);
		Assert.Equal(before, GameSettings.instance.username);

		ScoreloopClient client = ScoreLoopMarshal.getClient();
		// Session is read and written through reflection; setting it to null gives the no-session
		// case, and the finally block puts the saved value back for the steps and tests that
		// follow.
		PropertyInfo session = typeof(ScoreloopClient).GetProperty("Session");
		object saved = session.GetValue(client);
		session.SetValue(client, null);
		try
		{
			s = Do(c, "type UsernameField Nobody", "tap Save");
			Assert.Contains("text InfoText: Not connected to network!", s);
			Assert.Equal(before, GameSettings.instance.username);
		}
		finally { session.SetValue(client, saved); }

		string name = "Tester2";
		// With the session back, Save succeeds and leaves Profile for StatisticsType; the name
		// then appears in the settings, in PlayerPrefs "username" and as the session login.
		s = Do(c, "type UsernameField " + name, "tap Save");
		Assert.Equal("state: StatisticsType", State(s));
		Assert.Contains("text InfoText: New username saved!", s);
		Assert.Equal(name, GameSettings.instance.username);
		Assert.Equal(name, PlayerPrefs.GetString("username"));
		Assert.Equal(name, Login);
		// The main menu's Username button opens the same field, now showing the saved name.
		s = Do(c, "tap Return", "tap Username");
		Assert.Contains("field UsernameField: " + name, s);
		Assert.Equal("state: MainMenu", State(Do(c, "tap Return")));
	}

	// A second notice stays for the full showTime.
	[Fact]
	public void G11_RefusedTwice_SecondNoticeStaysItsFullTime()
	{
		Commands c = Start();
		// The second Save comes 1 s into the first notice, so the final check falls 2 s after the
		// second refusal and 3 s after the first.
		string s = Do(c, "tap Username", "type UsernameField ", "tap Save", "wait 1", "tap Save", "wait 2");
		Assert.Contains("text InfoText: Username is unavailable", s);
	}

	[Fact]
	public void G12_LocalRankings_BestTimesPerMode_PageThroughModes()
	{
		Commands c = Start();
		GameSettings gs = GameSettings.instance;
		// Clears every mode's list so that only the records added below appear.
		foreach (var l in new[] { gs.tenziScoreLines, gs.splitziScoreLines, gs.addziScoreLines, gs.timedTenziScoreLines, gs.targetTenziScoreLines })
			l.Clear();
		gs.Save();
		// The times are added out of order; the page sorts them ascending: 12.5, 20, 30 as ranks 1
		// to 3.
		foreach (float t in new[] { 30f, 12.5f, 20f })
			Record(GameSettings.GameplayMode.GM_TENZI, t);
		Record(GameSettings.GameplayMode.GM_SPLITZI, 9f);
		// Rows show the record's short date, so the expected date is taken right after recording.
		string date = DateTime.Now.ToShortDateString();
		string s = Do(c, "tap Statistics", "tap LocalRankings");
		Assert.Equal("state: Rankings", State(s));
		Assert.Contains("text Title: TENZI", s);
		Assert.Contains("text Rank1: 1. 12.500\ntext Date1: " + date + "\ntext Rank2: 2. 20.000\ntext Date2: " + date + "\ntext Rank3: 3. 30.000", s);
		// Ranks with no record show "--" for both time and date.
		Assert.Contains("text Rank4: 4. --\ntext Date4: --", s);
		s = Do(c, "tap Next");
		Assert.Contains("text Title: TIMED TENZI", s);
		Assert.Contains("text Rank1: 1. --", s);
		s = Do(c, "tap Next");
		Assert.Contains("text Title: SPLITZI", s);
		Assert.Contains("text Rank1: 1. 9.000", s);
		// From SPLITZI, three Prev taps pass TIMED TENZI and TENZI and wrap to TARGET TENZI; Next
		// from there wraps back to TENZI.
		Assert.Contains("text Title: TARGET TENZI", Do(c, "tap Prev", "tap Prev", "tap Prev"));
		Assert.Contains("text Title: TENZI", Do(c, "tap Next"));
		// The newline makes the title match exactly TENZI and not a longer title that begins with
		// it.
		Assert.Contains("text Title: TENZI\n", Do(c, "tap Return", "tap Return", "tap Rankings"));
	}

	/// <summary>
	/// The mode is set first because AddNewRecord files the record under the current mode; each
	/// record counts 10 points and 5 rolls.
	/// </summary>
	static void Record(GameSettings.GameplayMode mode, float time)
	{
		GameSettings.instance.gameplayMode = mode;
		GameSettings.instance.AddNewRecord(10, time, 5);
	}

	// The leaderboard stand-in keeps scores for the run: each board gets its own, faster than any a round gives.
	static readonly float[] TenziTimes = { 0.21f, 0.22f, 0.23f, 0.24f, 0.25f, 0.26f, 0.27f };
	/// <summary>
	/// Boards in the order Next shows them, starting from TENZI; the index is the theory's board
	/// argument.
	/// </summary>
	static readonly string[] Boards = { "TENZI", "SPLITZI", "TARGET TENZI", "ADDZI", "TIMED TENZI" };
	/// <summary>
	/// Static, so it survives level reloads; only the first WorldRankings call in a run submits
	/// scores.
	/// </summary>
	static bool filled;

	static Commands WorldRankings()
	{
		Commands c = Start();
		if (!filled)
		{
			filled = true;
			// Seven Tenzi times fill more than one page of five, so ranks 6 and 7 land on page
			// two.
			Submit(GameSettings.GameplayMode.GM_TENZI, TenziTimes);
			Submit(GameSettings.GameplayMode.GM_SPLITZI, 0.31f);
			Submit(GameSettings.GameplayMode.GM_TARGETTENZI, 0.32f);
			Submit(GameSettings.GameplayMode.GM_ADDZI, 0.33f);
			Submit(GameSettings.GameplayMode.GM_TIMEDTENZI, 0.34f);
			// Advances the engine 0.2 s so the submissions are processed before the screen asks
			// for scores.
			Engine.Run(0.2f);
		}
		Assert.Equal("state: WorldRankings", State(Do(c, "tap Statistics", "tap WorldRankings")));
		return c;
	}

	static void Submit(GameSettings.GameplayMode mode, params float[] times)
	{
		GameSettings.instance.gameplayMode = mode;
		foreach (float t in times)
			GameSettings.instance.SaveRecords(0, t);
	}

	/// <summary>
	/// n is the row slot on the page (1 to 5) and rank is the absolute rank; for example Row(1, 6,
	/// 0.26f) gives "text Name1: 6. &lt;login&gt;" and "text Score1: 0.26".
	/// </summary>
	static string Row(int n, int rank, float time)
	{
		return "text Name" + n + ": " + rank + ". " + Login + "\ntext Score" + n + ": " + time.ToString("F2");
	}

	[Fact]
	public void G13_WorldRankings_BoardsPagesAndScrolling()
	{
		Commands c = WorldRankings();
		// "show" only dumps the screen and sends no input.
		string s = c.Run("show");
		Assert.Contains("text Board: TENZI", s);
		for (int i = 0; i < 5; i++)
			Assert.Contains(Row(i + 1, i + 1, TenziTimes[i]), s);
		// No spinner means the first board finished loading.
		Assert.DoesNotContain("sprite Spinner", s);
		// Page two puts ranks 6 and 7 in slots 1 and 2.
		s = Do(c, "tap ScrollDown");
		Assert.Contains(Row(1, 6, 0.26f), s);
		Assert.Contains(Row(2, 7, 0.27f), s);
		Assert.Contains(Row(1, 1, 0.21f), Do(c, "tap ScrollUp"));
		s = Do(c, "tap Next");
		Assert.Contains("text Board: SPLITZI", s);
		Assert.Contains(Row(1, 1, 0.31f), s);
		Assert.Contains("text Board: TENZI", Do(c, "tap Prev"));
		Assert.Equal("state: StatisticsType", State(Do(c, "tap Return")));
	}

	// Boards 10-14 in turn, wrapping both ways; each board shows its own mode's scores.
	[Theory]
	[InlineData("Next", 1, 1)]
	[InlineData("Next", 4, 4)]
	[InlineData("Next", 5, 0)]
	[InlineData("Prev", 1, 4)]
	[InlineData("Prev", 4, 1)]
	[InlineData("Prev", 5, 0)]
	public void G13_WorldRankings_BoardsWrapBothWays(string button, int taps, int board)
	{
		Commands c = WorldRankings();
		string s = Do(c, Enumerable.Repeat("tap " + button, taps).ToArray());
		Assert.Contains("text Board: " + Boards[board] + "\n", s);
		// Board 0 (TENZI) expects its best time of 0.21; the others expect 0.30 + 0.01 × board, so
		// SPLITZI expects 0.31 and TIMED TENZI (board 4) expects 0.34, matching the Submit calls.
		Assert.Contains(Row(1, 1, board == 0 ? 0.21f : 0.30f + 0.01f * board), s);
	}

	// Pages of five: scrolling stops at the first page and at the tenth (entries 46-50), and a new board opens on page one.
	[Fact]
	public void G13_WorldRankings_PagesOfFive_Bounds_NewBoardOnPageOne()
	{
		Commands c = WorldRankings();
		// ScrollUp on the first page stays on ranks 1 to 5.
		string s = Do(c, "tap ScrollUp");
		Assert.Contains(Row(1, 1, 0.21f), s);
		// Eleven taps would pass page ten, but scrolling stops there, on the empty ranks 46 to 50.
		s = Do(c, Enumerable.Repeat("tap ScrollDown", 11).ToArray());
		Assert.Contains("text Name1: 46. --\ntext Score1: --", s);
		Assert.Contains("text Name5: 50. --", s);
		// One step up from the last page lands on page nine, which shows that paging stopped at
		// ten.
		s = Do(c, "tap ScrollUp");
		Assert.Contains("text Name1: 41. --", s);
		// TENZI is left on page one and SPLITZI is scrolled to page two; coming back, TENZI opens
		// on page one again (rank 5 in slot 5).
		s = Do(c, "tap Next", "tap ScrollDown", "tap Prev");
		Assert.Contains("text Board: TENZI", s);
		Assert.Contains(Row(5, 5, 0.25f), s);
	}

	// A failed load: spinner gone, rows left as placeholders, and the screen answers again.
	[Fact]
	public void G13_WorldRankings_LoadFailed_ScreenAnswersAgain()
	{
		Commands c = WorldRankings();
		// The state is fetched from the current scene by name so its methods can be called
		// directly.
		WorldRankingState world = (WorldRankingState)NGameController.instance.currentScene.FindStateByName("WorldRankings");
		// The private failure handler is found through reflection and later called with null for
		// both of its arguments.
		MethodInfo failed = typeof(WorldRankingState).GetMethod("HandleScoresControllerRequestFailed", BindingFlags.Instance | BindingFlags.NonPublic);
		// Starts a board load; the spinner shows while the request is pending.
		world.OnChangeRankTable();
		Assert.Contains("sprite Spinner", c.Run("show"));
		failed.Invoke(world, new object[] { null, null });
		string s = c.Run("show");
		Assert.DoesNotContain("sprite Spinner", s);
		Assert.Contains("text Name1: 1. --\ntext Score1: --", s);
		// SendMessage calls OnNextLeaderboard by name; reaching SplitziRank shows that the screen
		// still takes input after the failure.
		world.SendMessage("OnNextLeaderboard");
		Assert.Equal(WorldRankingState.RankTable.SplitziRank, world.currentRankTable);
	}

	[Fact]
	public void G14_DiceShop_Select_NotEnough_Cancel_Buy_UsedInPlay()
	{
		// Removing this key makes the red cube unowned, so it shows the BuyIcon.
		PlayerPrefs.DeleteKey("cube.red");
		Commands c = Start(40);
		// The loaded set outlives a level reload (tests only): choosing two others loads a fresh one.
		string s = Do(c, "tap Customize", "tap CustomizePips", "tap default.pips.black", "tap default.pips.white", "tap Return",
			"tap CustomizeCube", "tap default.white", "tap default.black");
		Assert.Contains("sprite Highlighter (on default.black)", s);
		Assert.Contains("sprite BuyIcon (on cube.red)", s);
		Assert.Equal("default.black", PlayerPrefs.GetString("currentCubeSet"));
		// The red cube costs 50 and only 40 coins are held, so the confirm shows NotEnoughCoins
		// and takes no coins.
		s = Do(c, "tap cube.red", "tap BuyWithCoins");
		Assert.Contains("child state: BuyConfirm", s);
		Assert.Contains("text Price: USE 50 COINS\ntext CoinsAvailable: 40 COINS AVAILABLE", s);
		Assert.Contains("sprite NotEnoughCoins", s);
		Assert.Equal(40, GameSettings.instance.pointTotal);
		s = Do(c, "tap Cancel");
		Assert.DoesNotContain("child state", s);
		Assert.Contains("sprite Highlighter (on default.black)", s);
		Assert.False(PlayerPrefs.HasKey("cube.red"));
		// The coins are raised in memory only; selecting the cube again shows no warning.
		GameSettings.instance.pointTotal = 60;
		s = Do(c, "tap cube.red");
		Assert.DoesNotContain("sprite NotEnoughCoins", s);
		// The purchase takes 60 − 50 = 10 coins, closes the confirm, equips the cube and stores
		// the new total.
		s = Do(c, "tap BuyWithCoins");
		Assert.DoesNotContain("child state", s);
		Assert.Contains("sprite Highlighter (on cube.red)", s);
		Assert.DoesNotContain("BuyIcon", s);
		Assert.Equal(10, PlayerPrefs.GetInt("pointTotal"));
		Assert.Equal("cube.red", PlayerPrefs.GetString("currentCubeSet"));
		s = Do(c, "tap Return", "tap Return", "tap Play", "tap Tenzi", "tap Start", "tap Roll");
		// A roll's ten dice should all use the bought cube with the white pips chosen earlier.
		Assert.Equal(10, s.Split('\n').Count(l => l.StartsWith("dice ") && l.EndsWith("(cube.red + default.pips.white)")));
	}

	[Fact]
	public void G15_CoinPacks_Unpaid_CoinsUnchanged()
	{
		// A failing store answer means neither coin pack is paid for.
		com.unity3d.player.UnityPlayerActivity.storeAnswer = "FAIL";
		Commands c = Start(7);
		// Capture collects the log written during the commands; "wait 1" gives both purchase
		// answers time to arrive.
		string log = TestScene.Capture(() => Assert.Equal("state: PreCustomize", State(Do(c, "tap Customize", "tap Buy50Credits", "tap Buy100Credits", "wait 1"))));
		Assert.Contains("Billing: purchase request tenzi.50credits/", log);
		Assert.Contains("Billing: purchase request tenzi.100credits/", log);
		Assert.Equal(7, GameSettings.instance.pointTotal);
		Assert.Equal(7, PlayerPrefs.GetInt("pointTotal"));
		// The spinner is gone after the failed purchases.
		Assert.DoesNotContain("sprite Spinner", c.Run("show"));
		Assert.Equal("state: MainMenu", State(Do(c, "tap Return")));
	}

	[Fact]
	public void G16_InviteFriends_LogsInThenInvites()
	{
		Commands c = Start();
		// Facebook starts with no user logged in.
		Facebook.Startup("FACEBOOK_APP_ID", null);
		Assert.False(Facebook.IsLoggedIn());
		string log = TestScene.Capture(() => Assert.Equal("state: MainMenu", State(Do(c, "tap InviteFriends"))));
		// The first invite logs in first, so the login response ("userId") must come before the
		// request response in the log.
		int login = log.IndexOf("Monitor complete --> {\"userId\"");
		Assert.True(login >= 0, log);
		Assert.True(log.IndexOf("Monitor complete --> {\"request\"", login) > login, log);
		Assert.True(Facebook.IsLoggedIn());
		// Once logged in, a second invite sends only the request.
		log = TestScene.Capture(() => Do(c, "tap InviteFriends"));
		Assert.Contains("Monitor complete --> {\"request\"", log);
		Assert.DoesNotContain("userId", log);
		Assert.Equal("state: SelectMode", State(Do(c, "tap Play")));
		string likes = null;
		// GetLikes reports that its request started; the callback fills likes only after the
		// engine runs.
		Assert.True(Facebook.GetLikes(r => likes = r));
		Engine.Run(0.1f);
		Assert.Contains("\"data\"", likes);
	}

	[Fact]
	public void G17_Sound_MenuAndIcon_MusicAndEffectsStopAndComeBack()
	{
		Commands c = Start();
		// Unmuting first makes each toggle below begin with sound on.
		NAudioController.instance.Mute(false);
		c.settleSeconds = 0f;
		// The InviteFriends tap serves as a click: with sound off, no sound lines appear in the
		// dump.
		string s = Do(c, "tap Sound", "tap InviteFriends");
		Assert.Contains("sprite Sound: off", s);
		Assert.DoesNotContain("sound:", s);
		s = Do(c, "tap Sound", "tap InviteFriends");
		Assert.Contains("sprite Sound: on", s);
		Assert.Contains("sound: music (loop)", s);
		Assert.Contains("sound: click", s);
		// The AudioIcon toggle has the same effect as the Sound menu item.
		s = Do(c, "tap AudioIcon", "tap InviteFriends");
		Assert.Contains("sprite AudioIcon: off", s);
		Assert.DoesNotContain("sound:", s);
		s = Do(c, "tap AudioIcon", "tap InviteFriends");
		Assert.Contains("sprite AudioIcon: on", s);
		Assert.Contains("sound: music (loop)", s);
		Assert.Contains("sound: click", s);
	}

	[Fact]
	public void G18_Website_Opens()
	{
		Commands c = Start();
		string log = TestScene.Capture(() => Assert.Equal("state: MainMenu", State(Do(c, "tap Website"))));
		Assert.Contains("OpenURL: " + GameSettings.TENZI_URL, log);
	}

	[Fact]
	public void G19_InviteScreen_ButtonsAndReturn()
	{
		Commands c = Start();
		string s = Do(c, "tap FriendsScreen");
		Assert.Equal("state: InviteFriends", State(s));
		// Both invite buttons are listed, in this order.
		Assert.Contains("button FacebookInvite\nbutton OpenfeintInvite", s);
		// Each invite button writes its own marker line to the log.
		string log = TestScene.Capture(() => Do(c, "tap FacebookInvite", "tap OpenfeintInvite"));
		Assert.Contains("*** FACEBOOK INVITE ****", log);
		Assert.Contains("*** OPENFEINT INVITE ****", log);
		s = Do(c, "tap Return");
		Assert.Equal("state: MainMenu", State(s));
		Assert.Contains("button Play", s);
	}
}
