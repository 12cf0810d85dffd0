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
	readonly Commands c = new Commands();

	static string FullKey { get { return NGameController.GetCustomIdent() + "full"; } }

	// Loads the main level (full version or not) with known coins, records and an empty Tenzi table.
	static GameSettings Begin(bool full = false, int coins = 100)
	{
		Random.seed = 7;
		MainLevel.Register();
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
		foreach (string l in lines)
			Assert.Equal("", c.Run(l));
		return c.Run("show");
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
			d.transform.localEulerAngles = d.parentSet.numberRotations[faces[i] - '1'];
			s = Do("tap Dice" + i);
		}
		return s;
	}

	static string Text(string show, string name)
	{
		Match m = Regex.Match(show, "\ntext " + name + ": (.*)");
		Assert.True(m.Success, name + " not shown in:\n" + show);
		return m.Groups[1].Value;
	}

	static Score[] Board(int mode)
	{
		IScoresController sc = ScoreLoopMarshal.getClient().CreateScoresController();
		sc.LoadScores(sc.CreateScoreSearchList(ScoreSearchListTimeScope.AllTime), new Range(0, 1000), mode);
		Engine.Step();
		Engine.Step();
		return sc.Scores;
	}

	// Played from PreGame: roll, let the dice settle, hold ten dice on the faces given.
	string Win(string faces)
	{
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
		s = Hold("5555555553");
		Assert.Matches("dice Dice9: 3 held", s);
		Assert.DoesNotContain("Victory", s);
		Assert.Matches("dice Dice9: . rolling", Do("tap Dice9"));
		Do("wait 6");
		s = Hold("---------5");
		Assert.Contains("child state: Victory", s);
		string time = Text(s, "Time");
		Assert.InRange(float.Parse(time), 10f, 20f);
		Assert.Equal("20", Text(s, "Points"));
		Assert.Equal("New personal best time!", Text(s, "InfoText"));
		Assert.Equal(time, gs.fastestTime.ToString("0.000"));
		Assert.Equal(5, gs.totalPlayed);
		Assert.Equal(120, gs.pointTotal);
		Assert.Equal(120, PlayerPrefs.GetInt("pointTotal"));
		Assert.Equal(time, gs.tenziScoreLines.Single().finishTime.ToString("0.000"));
		Assert.Contains(Board(10), x => x.MinorResult.ToString("0.000") == time);
	}
}
