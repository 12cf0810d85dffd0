/*
 * Plays the main level through the command driver as a player would: it taps, waits and holds,
 * then reads back the shown state, texts, dice and sounds. Begin seeds the random generator, sets
 * or clears the full-version key, loads the level and saves known coins, records and an empty
 * Tenzi table, so each test starts from the same save. Hold forces die faces before tapping. Win
 * chains start, roll and hold into a victory. Text pulls one named text out of a show dump, and
 * Board reads scores back from the leaderboard client.
 */
using System.Linq;
using System.Text.RegularExpressions;
using com.brimetra;
using com.unity3d.player;
using Scoreloop.CoreSocial.API;
using Scoreloop.CoreSocial.API.Model;
using UnityEngine;
using Xunit;

// G1-G9 through the player: the main level, tapped and read back as a person would.
public class GameTests1
{
	/// <summary>
	/// One command driver per test instance, since xUnit creates a new instance for each test.
	/// </summary>
	readonly Commands c = new Commands();

	/// <summary>
	/// The full-version flag is stored under a key built from the device's custom id.
	/// </summary>
	static string FullKey { get { return NGameController.GetCustomIdent() + "full"; } }

	// Loads the main level (full version or not) with known coins, records and an empty Tenzi table.
	static GameSettings Begin(bool full = false, int coins = 100)
	{
		// A fixed seed makes rolls and targets repeat from run to run.
		Random.seed = 7;
		if (full)
			PlayerPrefs.SetString(FullKey, "enabled");
		else
			PlayerPrefs.DeleteKey(FullKey);
		MainLevel.Load();
		GameSettings gs = GameSettings.instance;
		gs.pointTotal = coins;
		gs.fastestTime = 999f;
		gs.totalPlayed = 4;
		gs.tenziScoreLines.Clear();
		gs.Save();
		return gs;
	}

	string Do(params string[] lines)
	{
		return TestScene.Do(c, lines);
	}

	// Turns each free die to its face in faces (digit per die, '-' leaves it) as the game reads it, then taps it.
	string Hold(string faces)
	{
		string s = "";
		for (int i = 0; i < 10; i++)
		{
			if (faces[i] == '-')
				continue;
			Dice d = Object.FindObjectsOfType(typeof(Dice)).Cast<Dice>().Single(x => x.name == "Dice" + i);
			// Faces '1' to '6' map to numberRotations[0] to [5], so "5" uses the set's fifth
			// rotation.
			d.transform.localEulerAngles = d.parentSet.numberRotations[faces[i] - '1'];
			// Only the output of the last tap is returned.
			s = Do("tap Dice" + i);
		}
		return s;
	}

	static string Text(string show, string name)
	{
		// Captures the rest of the line after "text Name: ".
		Match m = Regex.Match(show, "\ntext " + name + ": (.*)");
		Assert.True(m.Success, name + " not shown in:\n" + show);
		return m.Groups[1].Value;
	}

	static Score[] Board(int mode)
	{
		IScoresController sc = ScoreLoopMarshal.getClient().CreateScoresController();
		// Loads up to 1000 all-time scores for the mode; the two steps give the load time to
		// return them.
		sc.LoadScores(sc.CreateScoreSearchList(ScoreSearchListTimeScope.AllTime), new Range(0, 1000), mode);
		Engine.Step();
		Engine.Step();
		return sc.Scores;
	}

	// Played from PreGame: roll, let the dice settle, hold ten dice on the faces given.
	string Win(string faces)
	{
		// The 6 s wait lets the dice settle before they are held.
		Do("tap Start", "tap Roll", "wait 6");
		string s = Hold(faces);
		Assert.Contains("child state: Victory", s);
		return s;
	}

	[Fact]
	public void G1_Launch_ShowsMainMenuWithMusicFreeVersionAndSavesLeaderboardLogin()
	{
		MainLevel.Register();
		PlayerPrefs.DeleteKey(FullKey);
		PlayerPrefs.SetString("username", "someone");
		// Captures the load's log so the test can check that no exception was printed.
		string log = TestScene.Capture(() => MainLevel.Load());
		string s = c.Run("show");
		Assert.StartsWith("state: MainMenu", s);
		Assert.Contains("text Title: TENZI", s);
		Assert.Contains("button Play", s);
		Assert.Contains("sound: music (loop)", s);
		Assert.DoesNotContain("Exception", log);
		Assert.NotNull(NGameController.instance);
		Assert.Equal(GameVersion.GameVersionType.FreeVersion, GameVersion.gameVersion);
		string login = ScoreLoopMarshal.getClient().Session.User.Login;
		Assert.Equal(login, GameSettings.instance.username);
		Assert.Equal(login, PlayerPrefs.GetString("username"));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void G2_ChooseMode_PreGameTitleAndContentByVersion(bool full)
	{
		Begin(full);
		Assert.Contains("text Edition: " + (full ? "FULL VERSION" : "FREE VERSION"), Do("tap Play"));
		foreach (var (mode, title, paid) in new[] { ("Tenzi", "TENZI", false), ("Splitzi", "SPLITZI", false),
			("TargetTenzi", "TARGET TENZI", false), ("Addzi", "ADDZI", true), ("TimedTenzi", "TIMED TENZI", true) })
		{
			string s = Do("tap " + mode);
			Assert.StartsWith("state: PreGame", s);
			Assert.Contains("text Title: " + title + "\n", s);
			// A mode is locked only when it is paid and the full version is missing; then Store
			// replaces Start.
			bool locked = paid && !full;
			Assert.Equal(locked, s.Contains("text Notice: FULL VERSION ONLY"));
			Assert.Equal(locked, s.Contains("button Store"));
			Assert.Equal(!locked, s.Contains("button Start"));
			Assert.StartsWith("state: SelectMode", Do("tap Return"));
		}
	}

	[Fact]
	public void G3_Tenzi_TenMatchingHeldDiceWin_VictoryShowsTimeAndPoints_RecordKept()
	{
		GameSettings gs = Begin(coins: 100);
		string s = Do("tap Play", "tap Tenzi", "tap Start", "wait 2");
		Assert.Contains("text Timer: 0.000", s);
		Assert.DoesNotContain("\ndice ", s);
		Do("tap Roll", "wait 6");
		// Nine 5s and a 3 do not win; tapping Dice9 again releases it to roll.
		s = Hold("5555555553");
		Assert.Matches("dice Dice9: . held", s);
		Assert.DoesNotContain("Victory", s);
		Assert.Matches("dice Dice9: . rolling", Do("tap Dice9"));
		Do("wait 6");
		s = Hold("---------5");
		Assert.Contains("child state: Victory", s);
		string time = Text(s, "Time");
		Assert.InRange(float.Parse(time), 10f, 20f);
		// A Tenzi win pays 20 points: coins go from 100 to 120, and games played from 4 to 5.
		Assert.Equal("20", Text(s, "Points"));
		Assert.Equal("New personal best time!", Text(s, "InfoText"));
		Assert.Equal(time, gs.fastestTime.ToString("0.000"));
		Assert.Equal(5, gs.totalPlayed);
		Assert.Equal(120, gs.pointTotal);
		Assert.Equal(120, PlayerPrefs.GetInt("pointTotal"));
		Assert.Equal(time, gs.tenziScoreLines.Single().finishTime.ToString("0.000"));
		Assert.Contains(Board(10), x => x.MinorResult.ToString("0.000") == time);
	}

	// Every roll pushes the dice the same way: the tray keeps all ten in the dice camera's view, and they still hold.
	[Fact]
	public void G3_Tenzi_LongRoundKeepsDiceInTray()
	{
		Begin();
		Do("tap Play", "tap Tenzi", "tap Start");
		// 150 rolls of 3 s each, without holding, before the dice are checked.
		Do(Enumerable.Repeat(new[] { "tap Roll", "wait 3" }, 150).SelectMany(x => x).ToArray());
		Assert.Equal(10, Regex.Matches(Do("wait 6"), "\ndice Dice.: . still").Count);
		Assert.Matches("dice Dice9: . held", Do("tap Dice9"));
	}

	[Fact]
	public void G4_Splitzi_TwoFacesOfFiveWin()
	{
		Begin();
		Do("tap Play", "tap Splitzi", "tap Start", "shake", "wait 6");
		// Six 2s and four 5s are not yet a split; releasing Dice5 and setting it to 5 makes five
		// of each.
		string s = Hold("2222225555");
		Assert.DoesNotContain("Victory", s);
		Do("tap Dice5", "wait 6");
		Assert.Contains("child state: Victory", Hold("-----5----"));
	}

	[Fact]
	public void G5_Addzi_HeldDiceSummingToTargetWin()
	{
		Begin(full: true);
		string s = Do("tap Play", "tap Addzi", "tap Start");
		int target = int.Parse(Text(s, "AddziTarget").Replace("Target: ", ""));
		Assert.InRange(target, 10, 60);
		// Spreads the target over ten dice: for 34, the first four dice show 4 and the rest 3,
		// giving 4*4+6*3=34.
		string faces = new string(Enumerable.Range(0, 10).Select(i => (char)('0' + target / 10 + (i < target % 10 ? 1 : 0))).ToArray());
		Do("tap Roll", "wait 6");
		s = Hold(faces.Substring(0, 9) + "-");
		// With the tenth die still free, the current sum is the target minus that die's face.
		Assert.Equal("Current: " + (target - (faces[9] - '0')), Text(s, "AddziCurrent"));
		Assert.DoesNotContain("Victory", s);
		Assert.Contains("child state: Victory", Hold("---------" + faces[9]));
	}

	[Fact]
	public void G6_TargetTenzi_TenHeldOnShownFaceWin()
	{
		Begin();
		string s = Do("tap Play", "tap TargetTenzi", "tap Start");
		char face = Regex.Match(s, "image TargetFace: face(.)").Groups[1].Value[0];
		Do("tap Roll", "wait 6");
		Assert.Contains("child state: Victory", Hold(new string(face, 10)));
	}

	[Fact]
	public void G7_TimedTenzi_BetTakesStake_PaysByTime_FailsAt60s()
	{
		GameSettings gs = Begin(full: true);
		Do("tap Play", "tap Tenzi");
		Win("1111111111");
		Do("tap Quit");
		// Sets the coins to 40 before the timed bet.
		gs.pointTotal = 40;
		gs.Save();
		string s = Do("tap Play", "tap TimedTenzi", "tap Start");
		Assert.Equal("Coins Available: 40", Text(s, "Coins"));
		Assert.StartsWith("state: SelectGamble", Do("tap Start"));
		Assert.Equal("Bet: 1", Text(Do("tap Raise"), "Bet"));
		// The 1-coin bet is taken at once; at 61 s the round fails, leaving 39 coins and -1
		// points.
		s = Do("tap Start", "tap Roll", "wait 61");
		Assert.Equal(39, gs.pointTotal);
		Assert.Equal("N/A", Text(s, "Time"));
		Assert.Equal("-1", Text(s, "Points"));
		Assert.Equal("Failure", Text(s, "Rank"));
		Assert.Equal("Coins Available: 39", Text(Do("tap Replay"), "Coins"));
		Assert.InRange(int.Parse(Text(Do("hold Raise 2"), "Bet").Substring(5)), 5, 38);
		// Holding Raise drives the bet to 38, one below the 39 coins, and Lower takes it back to
		// 38, leaving 1 coin.
		s = Do("hold Raise 5", "tap Lower");
		Assert.Equal("Bet: 38", Text(s, "Bet"));
		Assert.Equal("Coins Available: 1", Text(s, "Coins"));
		s = Win("4444444444");
		// A win returns the stake three times: 1+3*38=115 coins, shown as 2*38=76 points.
		Assert.Equal(1 + 3 * 38, gs.pointTotal);
		Assert.InRange(float.Parse(Text(s, "Time")), 10f, 20f);
		Assert.Equal("" + 2 * 38, Text(s, "Points"));
		Assert.Equal("Rank: Dice Dragon", Text(s, "Rank"));
	}

	[Theory]
	[InlineData("BestTimes", "Rankings", "Rank1: 1. ")]
	[InlineData("Profile", "Profile", "FastestTime: ")]
	[InlineData("Replay", "Gameplay", "Timer: 0.000")]
	[InlineData("Quit", "MainMenu", "Title: TENZI")]
	public void G8_VictoryButtons_ChallengeFriendsThenLeave(string button, string state, string text)
	{
		Begin();
		Do("tap Play", "tap Tenzi");
		string time = Text(Win("6666666666"), "Time");
		Assert.Contains("child state: Victory", Do("tap Challenge"));
		// The shared message carries the victory time, with a double space before it.
		Assert.Contains("I just got a time of  " + time + " seconds!", FBMarshal.getMarshal().getResults());
		string s = Do("tap " + button);
		Assert.StartsWith("state: " + state, s);
		Assert.DoesNotContain("Victory", s);
		// BestTimes and Profile both show the victory time after their fixed text.
		Assert.Contains("text " + text + (button == "BestTimes" || button == "Profile" ? time : ""), s);
		Assert.Equal(button == "Replay", s.Contains("button Roll"));
		Assert.DoesNotContain("\ndice ", s);
	}

	[Theory]
	[InlineData("Tenzi", "TENZI", "Roll all ten dice")]
	[InlineData("Splitzi", "SPLITZI", "Split the ten dice")]
	[InlineData("TargetTenzi", "TARGET TENZI", "A target number is shown")]
	[InlineData("Addzi", "ADDZI", "A target from 10 to 60")]
	[InlineData("TimedTenzi", "TIMED TENZI", "Place a bet")]
	public void G9_Help_ShowsModeRules_BuyingFullVersionUnpaidStaysFree(string mode, string title, string rules)
	{
		Begin();
		string s = Do("tap Play", "tap " + mode, "tap Help");
		Assert.StartsWith("state: Help", s);
		Assert.Equal(title + " RULES", Text(s, "Title"));
		Assert.StartsWith(rules, Text(s, "Rules"));
		bool paid = mode == "Addzi" || mode == "TimedTenzi";
		Assert.Equal(paid, s.Contains("button BuyFullVersion"));
		if (!paid)
			return;
		try
		{
			// The store answers RUN only for this tap, so a spinner shows; finally restores FAIL,
			// so the purchase ends unpaid.
			UnityPlayerActivity.storeAnswer = "RUN";
			string log = TestScene.Capture(() => s = Do("tap BuyFullVersion"));
			Assert.Contains("Billing: purchase request " + GameSettings.BUY_FULL_VERSION, log);
			Assert.Contains("sprite Spinner", s);
		}
		finally { UnityPlayerActivity.storeAnswer = "FAIL"; }
		// After 0.5 s the spinner is gone and the game is still the free version with no full key.
		s = Do("wait 0.5");
		Assert.StartsWith("state: Help", s);
		Assert.DoesNotContain("sprite Spinner", s);
		Assert.Equal(GameVersion.GameVersionType.FreeVersion, GameVersion.gameVersion);
		Assert.False(PlayerPrefs.HasKey(FullKey));
		Assert.Contains("text Notice: FULL VERSION ONLY", Do("tap Return"));
	}
}
