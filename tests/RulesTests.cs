/*
 * Tests the five game modes' rules without loading a level: Round builds a GameplayState with a
 * timer, a dice target, ten dice and the mode's RuleSet on new GameObjects, then resets them the
 * way a new round does. A test rolls through OnRoll, advances Engine time and then moves dice
 * showing chosen faces into savedDice (Hold) before calling CheckRules. The checks cover win
 * detection, the round clock, the targets a new round draws, points by finish time, the victory
 * screen's coin payout, record keeping in AddNewRecord and the buy-with-coins confirm.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class RulesTests
{
	// Die rotations showing faces 1-6 (Dice.GetCurrentNumber: up, forward, down, back, left, right).
	static readonly Vector3[] Faces = { new Vector3(0, 0, 0), new Vector3(270, 0, 0), new Vector3(180, 0, 0),
		new Vector3(90, 0, 0), new Vector3(0, 0, 270), new Vector3(0, 0, 90) };

	/// <summary>
	/// Maps a test's mode name to its rules component type and its settings mode; Round uses both.
	/// </summary>
	static readonly Dictionary<string, (Type rules, GameSettings.GameplayMode mode)> Modes = new Dictionary<string, (Type, GameSettings.GameplayMode)> {
		{ "Tenzi", (typeof(TenziRules), GameSettings.GameplayMode.GM_TENZI) },
		{ "Splitzi", (typeof(SplitziRules), GameSettings.GameplayMode.GM_SPLITZI) },
		{ "Addzi", (typeof(AddziRules), GameSettings.GameplayMode.GM_ADDZI) },
		{ "Target", (typeof(TargetTenziRules), GameSettings.GameplayMode.GM_TARGETTENZI) },
		{ "Timed", (typeof(TimedTenziRules), GameSettings.GameplayMode.GM_TIMEDTENZI) } };

	/// <summary>
	/// Creates a named GameObject with a renderer and a TextMesh, for the text fields that states
	/// write to.
	/// </summary>
	static TextMesh Text(string name)
	{
		GameObject g = new GameObject(name);
		g.AddComponent<MeshRenderer>();
		return g.AddComponent<TextMesh>();
	}

	/// <summary>
	/// Empty activator and animation arrays leave the state with no objects to toggle and no
	/// animations to play when it is entered or exited.
	/// </summary>
	static T State<T>(string name) where T : NBaseState
	{
		T s = new GameObject(name).AddComponent<T>();
		s.entranceActivators = s.exitDeactivators = new GameObject[0];
		s.animateIn = s.animateOut = new NSimpleAnimation[0];
		return s;
	}

	// GameplayState with its timer, pulse, marker, target panel, ten dice and the mode's rules, reset as NewRound does.
	static GameplayState Round(string mode, int bet = 0)
	{
		TestScene.Fresh();
		GameSettings.instance.gameplayMode = Modes[mode].mode;
		GameSettings.instance.gamble = bet;
		GameplayState play = State<GameplayState>("Gameplay");
		play.publicTimer = Text("Timer");
		play.warningPulse = new GameObject("Warning").AddComponent<SpritePulse>();
		play.tenziMarker = new GameObject("Marker");
		DiceTarget target = play.diceTarget = new GameObject("Target").AddComponent<DiceTarget>();
		// Six materials named face1 to face6, indexed by the 0-based targetNumber.
		target.materials = Enumerable.Range(1, 6).Select(i => new Material(Shader.Find("Diffuse")) { name = "face" + i }).ToArray();
		target.targetRenderer = new GameObject("Face").AddComponent<MeshRenderer>();
		target.targetTenziInfo = new GameObject("TargetInfo");
		target.addziInfo = new GameObject("AddziInfo");
		target.addziCurrentText = Text("Current");
		target.addziTargetText = Text("AddziTarget");
		DiceSet set = play.diceSet = new GameObject("DiceSet").AddComponent<DiceSet>();
		set.gameplayState = play;
		// Dice rolls land on these rotations, so GetCurrentNumber reads them back as faces 1 to 6.
		set.numberRotations = Faces;
		for (int i = 0; i < 10; i++)
		{
			GameObject d = new GameObject("Dice" + i);
			d.AddComponent<MeshRenderer>();
			d.AddComponent<Rigidbody>();
			set.activeDice.Add(d.AddComponent<Dice>());
		}
		// AddComponent(Type) returns a Component, so it is cast to RuleSet.
		play.rules = (RuleSet)new GameObject("Rules").AddComponent(Modes[mode].rules);
		// Same order as a new round: reset and hide the dice, then reset and start the rules.
		set.Reset();
		set.HideDice();
		play.rules.ResetRules(play);
		play.rules.StartWithRules();
		return play;
	}

	static void Roll(GameplayState play) { play.SendMessage("OnRoll"); }

	// Holds dice showing these faces, the way DiceSet.OnDiceClick reads and moves them.
	static void Hold(GameplayState play, IEnumerable<int> faces)
	{
		DiceSet set = play.diceSet;
		foreach (int f in faces)
		{
			// Always takes the first active die and sets its rotation; the Assert checks that the
			// face reads back before the die moves to savedDice.
			Dice d = set.activeDice[0];
			d.transform.localEulerAngles = Faces[f - 1];
			Assert.Equal(f, d.GetCurrentNumber());
			set.activeDice.Remove(d);
			set.savedDice.Add(d);
		}
	}

	/// <summary>
	/// For example, "5555522222" gives five 5s and five 2s.
	/// </summary>
	static int[] Digits(string s) { return s.Select(c => c - '0').ToArray(); }

	static float Timer(GameplayState play) { return float.Parse(play.publicTimer.text, CultureInfo.InvariantCulture); }

	// Faces for a win in the mode (Addzi's target set to 35; Target's face read from the shown target).
	static int[] Winning(GameplayState play, string mode)
	{
		// 5 × 5 + 5 × 2 = 35, matching the target set here.
		if (mode == "Addzi") { ((AddziRules)play.rules).targetScore = 35; return Digits("5555522222"); }
		// targetNumber counts from 0 and faces from 1, hence the +1.
		if (mode == "Target") return Enumerable.Repeat(play.diceTarget.targetNumber + 1, 10).ToArray();
		if (mode == "Splitzi") return Digits("2222266666");
		return Digits("3333333333");
	}

	[Theory]
	[InlineData("Tenzi", "4444444444", true)]
	[InlineData("Tenzi", "4444444445", false)]
	[InlineData("Tenzi", "444444444", false)]
	[InlineData("Tenzi", "_444444444", false)]
	[InlineData("Splitzi", "2222266666", true)]
	[InlineData("Splitzi", "2222226666", false)]
	[InlineData("Splitzi", "2222266663", false)]
	[InlineData("Splitzi", "5555555555", false)]
	[InlineData("Addzi", "5555522222", true)]
	[InlineData("Addzi", "5555522221", false)]
	[InlineData("Addzi", "555555221", false)]
	[InlineData("Target", "TTTTTTTTTT", true)]
	[InlineData("Target", "TTTTTTTTTo", false)]
	[InlineData("Target", "oooooooooo", false)]
	[InlineData("Timed", "3333333333", true)]
	[InlineData("Timed", "3333333336", false)]
	[InlineData("Timed", "333333333", false)]
	[InlineData("Timed", "_333333333", false)]
	public void G3_G7_CheckRules_WinsExactlyWhenHeldDiceFit(string mode, string held, bool win)
	{
		GameplayState play = Round(mode, 10);
		if (mode == "Addzi")
			((AddziRules)play.rules).targetScore = 35;
		int t = play.diceTarget.targetNumber + 1;
		// For Target, 'T' is the target face and 'o' is the next face, wrapping 6 to 1 (t % 6 +
		// 1); the other modes drop a leading '_' before reading the digits.
		int[] faces = mode == "Target" ? held.Select(c => c == 'T' ? t : t % 6 + 1).ToArray() : Digits(held.TrimStart('_'));
		Roll(play);
		// One second lets the roll settle before the dice are held.
		Engine.Run(1f);
		Hold(play, faces);
		if (held[0] == '_') // a held die that is gone first
			play.diceSet.savedDice.Insert(0, null);
		Assert.Equal(win, play.rules.CheckRules(play, play.diceSet));
		if (mode == "Addzi")
			Assert.Equal("Current: " + faces.Sum(), play.diceTarget.addziCurrentText.text);
		if (mode == "Splitzi" || mode == "Target")
			Assert.Equal(win, play.tenziMarker.active);
		if (mode == "Timed")
			Assert.Equal(win, play.rules.DidSucceed());
	}

	[Theory]
	[InlineData("Tenzi")]
	[InlineData("Splitzi")]
	[InlineData("Addzi")]
	[InlineData("Target")]
	[InlineData("Timed")]
	public void G3_Clock_StartsAtFirstRoll_SkipsRecalibratedPause(string mode)
	{
		GameplayState play = Round(mode);
		// Time before the first roll doesn't count, so the timer still reads 0.000 after 5 s.
		Engine.Run(5f);
		Assert.False(play.rules.CheckRules(play, play.diceSet));
		Assert.Equal("0.000", play.publicTimer.text);
		Roll(play);
		Engine.Run(2f);
		Assert.False(play.rules.CheckRules(play, play.diceSet));
		Assert.Equal(2f, Timer(play), 2);
		Engine.Run(3f);
		play.rules.Recalibrate();
		Engine.Run(1f);
		Assert.False(play.rules.CheckRules(play, play.diceSet));
		// Of the 6 s since the roll, the 3 s run just before Recalibrate are not counted: 2 + 1 =
		// 3.
		Assert.Equal(3f, Timer(play), 2);
		Assert.Equal(3f, play.rules.GetFinalTime(), 2);
	}

	[Fact]
	public void G5_G6_NewRound_TargetsCoverEveryReachableValue()
	{
		GameplayState play = Round("Addzi");
		AddziRules addzi = (AddziRules)play.rules;
		HashSet<int> sums = new HashSet<int>();
		// Ten dice of 1 to 6 can sum to 10 through 60; 2000 resets must draw every one of those 51
		// values.
		for (int i = 0; i < 2000; i++) { addzi.ResetRules(play); sums.Add(addzi.targetScore); }
		Assert.Equal(Enumerable.Range(10, 51), sums.OrderBy(x => x));
		Assert.Equal("Target: " + addzi.targetScore, play.diceTarget.addziTargetText.text);

		play = Round("Target");
		HashSet<int> targets = new HashSet<int>();
		for (int i = 0; i < 300; i++)
		{
			play.rules.ResetRules(play);
			targets.Add(play.diceTarget.targetNumber);
			// After each reset, the shown material is the one for the drawn target.
			Assert.Same(play.diceTarget.materials[play.diceTarget.targetNumber], play.diceTarget.targetRenderer.sharedMaterial);
		}
		// All six target indexes 0 to 5 appear.
		Assert.Equal(Enumerable.Range(0, 6), targets.OrderBy(x => x));
	}

	// Regular points (RuleSet) and Timed payout with a bet of 10 (TimedTenziRules), as the time bonus screen lists them.
	[Theory]
	[InlineData("Tenzi", 5f, 40)]
	[InlineData("Tenzi", 15f, 20)]
	[InlineData("Tenzi", 25f, 10)]
	[InlineData("Tenzi", 35f, 5)]
	[InlineData("Tenzi", 45f, 3)]
	[InlineData("Tenzi", 65f, 1)]
	[InlineData("Timed", 5f, 110)]
	[InlineData("Timed", 15f, 30)]
	[InlineData("Timed", 25f, 20)]
	[InlineData("Timed", 35f, 10)]
	[InlineData("Timed", 45f, 5)]
	public void G3_G7_G10_Points_ByFinishTime(string mode, float seconds, int points)
	{
		GameplayState play = Round(mode, 10);
		Roll(play);
		Engine.Run(seconds);
		Hold(play, Winning(play, mode));
		Assert.True(play.rules.CheckRules(play, play.diceSet));
		// The final time matches the elapsed seconds to within 0.1.
		Assert.Equal(seconds, play.rules.GetFinalTime(), 1);
		// Regular points fall with time, from 40 at 5 s to 1 at 65 s; Timed pays multiples of the
		// bet of 10, so 5 s pays 110, the "11 x bet" row.
		Assert.Equal(points, play.rules.GetFinalScore());
	}

	[Fact]
	public void G7_TimedTenzi_SixtySecondsEndsAsFailure()
	{
		GameplayState play = Round("Timed", 10);
		Roll(play);
		Engine.Run(58f);
		Hold(play, Digits("333333333"));
		// At 58 s, nine threes are neither a win nor the end of the game.
		Assert.False(play.rules.CheckRules(play, play.diceSet));
		Assert.False(play.rules.IsGameOver());
		Engine.Run(3f);
		Hold(play, new[] { 3 });
		// At 61 s, the tenth three ends the round, but as a failure with a score of 0.
		Assert.True(play.rules.CheckRules(play, play.diceSet));
		Assert.False(play.rules.DidSucceed());
		Assert.True(play.rules.IsGameOver());
		Assert.Equal(0, play.rules.GetFinalScore());
	}

	// The controllers AddNewRecord reaches: the notice box and the leaderboard client.
	static InfoBox Controllers()
	{
		InfoBox info = new GameObject("InfoBox").AddComponent<InfoBox>();
		info.successIcon = new GameObject("Success").AddComponent<MeshRenderer>();
		info.errorIcon = new GameObject("Error").AddComponent<MeshRenderer>();
		info.infoText = Text("InfoText");
		new GameObject("ScoreLoop").AddComponent<ScoreLoopMarshal>();
		// One engine step lets the new components start before AddNewRecord uses them.
		Engine.Step();
		return info;
	}

	/// <summary>
	/// A fastest time of 1 s by default keeps the test rounds from setting a personal best.
	/// </summary>
	static GameSettings Settings(int coins, float fastest = 1f)
	{
		GameSettings gs = GameSettings.instance;
		gs.pointTotal = coins;
		gs.fastestTime = fastest;
		gs.Save();
		return gs;
	}

	// Victory through the round: points shown, coins after the stake (StartGamble) and the payout.
	[Theory]
	[InlineData("Tenzi", 15f, "20", 120, null)]
	[InlineData("Timed", 15f, "20", 120, "Rank: Dice Dragon")]
	[InlineData("Timed", 45f, "-5", 95, "Rank: Cubie Newbie")]
	[InlineData("Timed", 61f, "-10", 90, "Failure")]
	public void G3_G7_Victory_PointsAndCoins(string mode, float seconds, string shown, int coins, string rank)
	{
		// Worked cases from 100 coins: Tenzi at 15 s adds 20 (120). Timed first stakes 10 (90),
		// then 15 s pays 30 (120, shown as net +20), 45 s pays 5 (95, shown −5), and 61 s fails
		// and pays nothing (90, shown −10, time N/A).
		GameplayState play = Round(mode, 10);
		Controllers();
		GameSettings gs = Settings(100);
		if (mode == "Timed")
			gs.StartGamble();
		VictoryState victory = State<VictoryState>("Victory");
		victory.gameplayState = play;
		victory.timeText = Text("Time");
		victory.pointText = Text("Points");
		victory.rankText = Text("Rank");
		victory.rankBackground = new GameObject("RankBackground").AddComponent<PackedSprite>();
		Roll(play);
		Engine.Run(seconds);
		Hold(play, Winning(play, mode));
		Assert.True(play.rules.CheckRules(play, play.diceSet));
		// The log is captured so the test can check that opening the victory screen and running it
		// for 1 s throws nothing.
		string log = TestScene.Capture(() => { victory.ActivateChildState(null, play); Engine.Run(1f); });
		Assert.DoesNotContain("Exception", log);
		Assert.Equal(shown, victory.pointText.text);
		Assert.Equal(coins, gs.pointTotal);
		if (rank != null)
			Assert.Equal(rank, victory.rankText.text);
		Assert.Equal(rank == "Failure" ? "N/A" : string.Format("{0:0.000}", play.rules.GetFinalTime()), victory.timeText.text);
	}

	[Fact]
	public void G3_AddNewRecord_KeepsFiveFastest_Totals_Averages()
	{
		TestScene.Fresh();
		InfoBox info = Controllers();
		GameSettings gs = GameSettings.instance;
		gs.gameplayMode = GameSettings.GameplayMode.GM_SPLITZI;
		foreach (List<ScoreLine> l in new[] { gs.tenziScoreLines, gs.splitziScoreLines, gs.addziScoreLines, gs.timedTenziScoreLines, gs.targetTenziScoreLines })
			l.Clear();
		gs.totalPlayed = 3; gs.avgTime = 20f; gs.totalRolls = 10; gs.fewestRolls = 4; gs.bestScore = 0;
		Settings(0, 12f);
		// Tuples are (points, time, rolls); only 8 s beats the fastest time of 12, so only the
		// second game is a record.
		var games = new[] { (10, 30f, 5), (40, 8f, 2), (20, 15f, 6), (3, 50f, 7), (5, 35f, 3), (20, 14f, 9) };
		bool[] records = games.Select(g => gs.AddNewRecord(g.Item1, g.Item2, g.Item3)).ToArray();
		Assert.Equal(new[] { false, true, false, false, false, false }, records);
		Assert.Equal("New personal best time!", info.infoText.text);
		// Reloading from storage shows that the values were saved.
		gs.Reload();
		// Six times, but five are kept; the slowest, 50 s, is dropped.
		Assert.Equal(new[] { 8f, 14f, 15f, 30f, 35f }, gs.splitziScoreLines.Select(l => l.finishTime).OrderBy(x => x));
		Assert.Empty(gs.tenziScoreLines);
		Assert.Equal(9, gs.totalPlayed);
		// 10 + (5+2+6+7+3+9) = 42 rolls over 3 + 6 = 9 games, so the integer average is 4; times
		// total 3 × 20 + 152 = 212.
		Assert.Equal(42, gs.totalRolls);
		Assert.Equal(4, gs.avgRolls);
		Assert.Equal(212f / 9f, gs.avgTime, 3);
		Assert.Equal(2, gs.fewestRolls);
		Assert.Equal(8f, gs.fastestTime);
		Assert.Equal(40, gs.bestScore);
		// The coins are the sum of the six games' points: 10+40+20+3+5+20 = 98.
		Assert.Equal(98, gs.pointTotal);
	}

	// Coins below, at and above the price of 50, through the confirm screen.
	[Theory]
	[InlineData(49, false, 49)]
	[InlineData(50, true, 0)]
	[InlineData(51, true, 1)]
	public void G14_BuyWithCoins_BelowAtAbovePrice(int coins, bool bought, int left)
	{
		TestScene.Fresh();
		// The current set starts as default.black, so a refused purchase leaves it in place.
		GameSettings.instance.SetCurrentSet("default.black", StoreDiceSet.StoreType.Cube);
		GameSettings gs = Settings(coins);
		PlayerPrefs.DeleteKey("cube.test");
		NBaseScene scene = new GameObject("Scene").AddComponent<NBaseScene>();
		scene.extraSounds = new AudioClip[0];
		BuyConfirmState buy = State<BuyConfirmState>("BuyConfirm");
		buy.creditText = Text("Credits");
		buy.pointsAvailable = Text("Available");
		buy.diceIcon = new GameObject("Icon").AddComponent<PackedSprite>();
		buy.disabledCredits = new GameObject("Disabled").AddComponent<PackedSprite>();
		buy.preview = new GameObject("Preview").AddComponent<MeshRenderer>();
		buy.previewBorder = new GameObject("Border");
		StoreDiceButton button = buy.storeDice = new GameObject("cube.test").AddComponent<StoreDiceButton>();
		button.diceId = "cube.test";
		button.purchaseCredits = 50;
		try
		{
			buy.ActivateChildState(scene, State<NBaseState>("SelectDice"));
			// The disabled-credits sprite is hidden only when the coins cover the price.
			Assert.Equal(bought, buy.disabledCredits.IsHidden());
			buy.OnBuyCredits();
			// RunState returns true only in the cases where the purchase went through.
			Assert.Equal(bought, buy.RunState());
			Assert.Equal(bought, gs.HasDice("cube.test"));
			Assert.Equal(left, gs.pointTotal);
			Assert.Equal(bought ? "cube.test" : "default.black", PlayerPrefs.GetString("currentCubeSet"));
		}
		finally
		{
			// Puts default.black back as the current set so other tests start from it.
			gs.SetCurrentSet("default.black", StoreDiceSet.StoreType.Cube);
		}
	}
}
