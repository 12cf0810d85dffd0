// Stand-in for the game's main scene file: the controllers, the scene with its states, the dice and the UI, blank art and silent sounds.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Register hands Build to Engine under LevelName, and Load then passes the same name to
/// Application.LoadLevel. CameraFor is the one public helper the command player also uses, to turn
/// an object's position into a screen point and to decide what counts as on screen.
/// </summary>
public static class MainLevel
{
	/// <summary>
	/// The same name is given to the scene as sceneName, so the registered level and the scene that
	/// Build makes carry one name.
	/// </summary>
	public const string LevelName = "Main";
	// The dice's own layer, apart from LayerDefinitions' TargetBoard (11) and DirectionPanel (12).
	public const int DiceLayer = 10;
	// Sets whose id starts with "default" are owned from the start; the others cost this many coins.
	public const int SetPrice = 50;
	/// <summary>
	/// Each id becomes a hidden prefab in Register, a shelf button in Build, and a material named
	/// after it through Mat. The same array is handed to the main menu. Price gives "default.black"
	/// 0 coins and "cube.red" 50.
	/// </summary>
	public static readonly string[] CubeSets = { "default.black", "default.white", "cube.red" };
	public static readonly string[] PipSets = { "default.pips.white", "default.pips.black", "pips.gold" };
	// NBaseScene.extraSounds by index: buttons 0, pages 1, error 4, dice roll 5 (Dice.lastSoundTypeId), hold 7, refused 8.
	static readonly string[] soundNames = { "click", "page", "sound2", "sound3", "error", "roll", "sound6", "hold", "refused" };

	/// <summary>
	/// These are static, so they outlive every level load within a run. That is how Register's work
	/// is done only once.
	/// </summary>
	static bool registered;
	static AudioClip music;
	static AudioClip[] sounds;
	/// <summary>
	/// Mat caches by name. A shelf button's buyMaterial and the prefab's background for the same
	/// id, such as "pips.gold", are therefore the same Material object.
	/// </summary>
	static Dictionary<string, Material> materials = new Dictionary<string, Material>();

	// What the project's build settings and Resources folder hold: the level and the dice-set prefabs, once a run.
	public static void Register()
	{
		// Load calls Register every time it runs. Because of this guard, later calls neither
		// re-register the level nor create new clips or prefabs.
		if (registered)
			return;
		registered = true;
		Engine.RegisterLevel(LevelName, Build);
		// At 22050 samples a second, the 60 s music clip is 1,323,000 samples of silence.
		music = Silence("music", 60f);
		sounds = new AudioClip[soundNames.Length];
		for (int i = 0; i < sounds.Length; i++)
			sounds[i] = Silence(soundNames[i], i == 5 ? 0.6f : 0.2f);
		// Cube sets go under the "Cubes" folder and pip sets under "Pips". That folder is the
		// middle part of the Resources path DiceSetPrefab registers.
		foreach (string id in CubeSets)
			DiceSetPrefab("Cubes", id, StoreDiceSet.StoreType.Cube);
		foreach (string id in PipSets)
			DiceSetPrefab("Pips", id, StoreDiceSet.StoreType.Pips);
	}

	// Loads the main level and lets it start; a level already running is left the way NSceneController leaves one.
	public static void Load()
	{
		Register();
		NGameController gc = UnityEngine.Object.FindObjectOfType(typeof(NGameController)) as NGameController;
		// A running scene is taken down before the new load: the sound center is ejected first,
		// and the level is purged after.
		if (gc != null && gc.currentScene != null)
		{
			gc.GetAudioController().EjectSoundCenter();
			gc.PurgeLevel();
		}
		Application.LoadLevel(LevelName);
		// After the load, one second of engine time lets the new level start, which is well over
		// the 0.2 s slides that Move builds.
		Engine.Run(1f);
	}

	// The camera a person sees an object through: the dice camera for the dice layer, else the main camera.
	public static Camera CameraFor(GameObject g)
	{
		// Dice sit on their own layer and are seen from above, so their screen position has to
		// come from the dice camera rather than the UI camera.
		if (g.layer == DiceLayer)
		{
			// The leading slash matches only a root object, which is where Build places
			// DiceCamera. When it is missing, null comes back, and the command player then treats
			// the object as off screen.
			GameObject cam = GameObject.Find("/DiceCamera");
			return cam != null ? cam.camera : null;
		}
		// Camera.main is the camera tagged MainCamera, which Build sets on UICamera.
		return Camera.main;
	}

	static void Build()
	{
		// A controller is added only when none exists yet, so loading the level again never
		// produces a second one.
		if (UnityEngine.Object.FindObjectOfType(typeof(NGameController)) == null)
			Add<NGameController>(new GameObject("GameController"));

		GameObject uiCamera = new GameObject("UICamera");
		// This tag makes UICamera what CameraFor returns for every object outside the dice layer.
		uiCamera.tag = "MainCamera";
		uiCamera.transform.position = new Vector3(0, 0, -100);
		uiCamera.AddComponent<Camera>().orthographicSize = 240;
		uiCamera.AddComponent<AudioListener>();

		GameObject diceCamera = new GameObject("DiceCamera");
		diceCamera.transform.position = new Vector3(0, 50, 0);
		// The camera is 50 units up and turned 90 degrees about x, so it looks straight down. Dice
		// near y 0 are then about 50 deep, inside the 100 far clip that OnScreen checks.
		diceCamera.transform.rotation = Quaternion.Euler(90, 0, 0);
		Camera diceCam = diceCamera.AddComponent<Camera>();
		diceCam.orthographicSize = 8;
		diceCam.farClipPlane = 100;

		// The objects whose Start sets a static instance come before the scene's own.
		GameObject audioObj = new GameObject("AudioControl");
		// Tapping the icon calls OnAudioClick on the AudioControl. Its sprite has the animations
		// "on" and "off" and starts on "on".
		AudioControl audio = Add<AudioControl>(audioObj);
		NUIButton audioIcon = Button(audioObj.transform, "AudioIcon", 130, 210, audio, "OnAudioClick");
		audio.audioSprite = Anims(Add<PackedSprite>(audioIcon.gameObject), "on", "off");
		// IconIn slides the icon down from y 300 to its place at y 210, and IconOut slides it back
		// up to 300.
		audio.audioClickIn = Move(audioObj.transform, "IconIn", audioIcon.gameObject, NSimpleAnimation.AnimationDirection.From, new Vector3(130, 300, 0));
		audio.audioClickOut = Move(audioObj.transform, "IconOut", audioIcon.gameObject, NSimpleAnimation.AnimationDirection.To, new Vector3(130, 300, 0));

		GameObject infoObj = new GameObject("InfoBox");
		InfoBox info = Add<InfoBox>(infoObj);
		// Both icons sit at the same spot, left of the info text.
		info.successIcon = Image(infoObj.transform, "SuccessIcon", -120, 0);
		info.errorIcon = Image(infoObj.transform, "ErrorIcon", -120, 0);
		info.infoText = Text(infoObj.transform, "InfoText", 0, 0, "");

		Add<ScoreLoopMarshal>(new GameObject("ScoreLoop"));
		// The version type is fixed to the free one. The full and free content built below is what
		// depends on it.
		Add<GameVersion>(new GameObject("GameVersion"))._gameVersion = GameVersion.GameVersionType.FreeVersion;

		GameObject sceneObj = new GameObject("Scene");
		NBaseScene scene = Add<NBaseScene>(sceneObj);
		// This must match the stateName given to the MainMenu state below, or the scene has no
		// state to start in.
		scene.firstState = "MainMenu";
		scene.sceneName = LevelName;
		scene.cameraObject = uiCamera;
		scene.backgroundMusic = music;
		scene.extraSounds = sounds;

		GameObject rulesObj = Child(sceneObj.transform, "Rules", 0, 0);
		// All five rule sets share one object. Each is handed to the mode choice as its own field
		// further down.
		RuleSet tenzi = Add<TenziRules>(rulesObj);
		RuleSet splitzi = Add<SplitziRules>(rulesObj);
		RuleSet addzi = Add<AddziRules>(rulesObj);
		RuleSet targetTenzi = Add<TargetTenziRules>(rulesObj);
		RuleSet timedTenzi = Add<TimedTenziRules>(rulesObj);

		// Main menu.
		MainMenuState menu = State<MainMenuState>(scene, "MainMenu", false);
		Transform t = menu.transform;
		Text(t, "Title", 0, 200, "TENZI");
		Button(t, "Play", 0, 140, menu, "OnSelectMode");
		Button(t, "Statistics", 0, 100, menu, "OnStatisticsType");
		Button(t, "Rankings", 0, 60, menu, "OnRankings");
		Button(t, "Help", 0, 20, menu, "OnHelp");
		Button(t, "Customize", 0, -20, menu, "OnSelectDice");
		Button(t, "InviteFriends", 0, -60, menu, "OnInviteFriends");
		Button(t, "Website", 0, -100, menu, "OnOpenURL");
		Button(t, "Username", 0, -140, menu, "OnSelectUsername");
		NUIButton sound = Button(t, "Sound", -130, 210, menu, "OnAudioClick");
		// The menu's own sound toggle at x -130 mirrors the AudioIcon at x 130, with the same two
		// animations.
		menu.audioSprite = Anims(Add<PackedSprite>(sound.gameObject), "on", "off");
		menu.cubeSetNames = CubeSets;
		menu.pipSetNames = PipSets;

		// Mode choice, full or free content.
		SelectModeState select = State<SelectModeState>(scene, "SelectMode", false);
		t = select.transform;
		// Both contents are built with the same button names. A name such as "Tenzi" therefore
		// reaches whichever copy is switched on.
		select.fullVersionContent = Child(t, "FullVersion", 0, 0);
		select.freeVersionContent = Child(t, "FreeVersion", 0, 0);
		Text(select.fullVersionContent.transform, "Edition", 0, 200, "FULL VERSION");
		Text(select.freeVersionContent.transform, "Edition", 0, 200, "FREE VERSION");
		foreach (GameObject content in new GameObject[] { select.fullVersionContent, select.freeVersionContent })
		{
			Button(content.transform, "Tenzi", 0, 140, select, "OnPlayTenzi");
			Button(content.transform, "Splitzi", 0, 100, select, "OnPlaySplitzi");
			Button(content.transform, "TargetTenzi", 0, 60, select, "OnPlayTargetTenzi");
			Button(content.transform, "Addzi", 0, 20, select, "OnPlayAddzi");
			Button(content.transform, "TimedTenzi", 0, -20, select, "OnPlayTimedTenzi");
		}
		Button(t, "Return", 0, -200, select, "OnReturn");
		select.tenziRules = tenzi;
		select.splitziRules = splitzi;
		select.addziRules = addzi;
		select.targetTenziRules = targetTenzi;
		select.timedTenziRules = timedTenzi;

		// Before a round.
		PreGameState preGame = State<PreGameState>(scene, "PreGame", false);
		t = preGame.transform;
		preGame.titleText = Text(t, "Title", 0, 200, "");
		preGame.fullVersionContent = Child(t, "FullVersion", 0, 0);
		preGame.freeVersionContent = Child(t, "FreeVersion", 0, 0);
		Button(preGame.fullVersionContent.transform, "Start", 0, 100, preGame, "OnStartGame");
		Button(preGame.fullVersionContent.transform, "TimeBonus", 0, 60, preGame, "OnTimeBonus");
		Text(preGame.freeVersionContent.transform, "Notice", 0, 100, "FULL VERSION ONLY");
		Button(preGame.freeVersionContent.transform, "Store", 0, 60, preGame, "OnOpenStore");
		Button(t, "Help", 0, 20, preGame, "OnHelp");
		Button(t, "Return", 0, -200, preGame, "OnReturn");

		// The bet for Timed Tenzi.
		SelectGambleState gamble = State<SelectGambleState>(scene, "SelectGamble", false);
		t = gamble.transform;
		gamble.availableCoins = Text(t, "Coins", 0, 160, "");
		gamble.currentBet = Text(t, "Bet", 0, 120, "");
		gamble.raiseButton = Button<NUIButton>(t, "Raise", 60, 60);
		// Raise and Lower answer PRESS and RELEASE instead of TAP. A "hold" command presses, waits
		// the given seconds, then releases, and the TAP it sends afterwards has no handler on
		// these buttons.
		On(gamble.raiseButton, POINTER_INFO.INPUT_EVENT.PRESS, gamble, "OnPressIncrease");
		On(gamble.raiseButton, POINTER_INFO.INPUT_EVENT.RELEASE, gamble, "OnReleaseIncrease");
		gamble.lowerButton = Button<NUIButton>(t, "Lower", -60, 60);
		On(gamble.lowerButton, POINTER_INFO.INPUT_EVENT.PRESS, gamble, "OnPressReduce");
		On(gamble.lowerButton, POINTER_INFO.INPUT_EVENT.RELEASE, gamble, "OnReleaseReduce");
		Button(t, "Start", 0, 0, gamble, "OnStartGame");
		Button(t, "Return", 0, -200, gamble, "OnReturn");

		// The round: timer, roll button, the dice seen from above by the dice camera.
		GameplayState play = State<GameplayState>(scene, "Gameplay", false);
		t = play.transform;
		play.publicTimer = Text(t, "Timer", 0, 210, "");
		play.tenziMarker = Text(t, "TenziMarker", 0, 180, "TENZI!").gameObject;
		play.warningPulse = Add<SpritePulse>(Child(t, "Warning", 0, 0));
		Button(t, "Roll", 0, -210, play, "OnRoll");
		play.diceCamera = diceCam;
		// This is a layer mask, not a layer number: 1 << 10 is 1024.
		play.diceLayer = 1 << DiceLayer;
		select.gameplayState = play;

		DiceSet diceSet = Add<DiceSet>(Child(t, "DiceSet", 0, 0));
		play.diceSet = diceSet;
		// The gameplay state and the dice set each point to the other.
		diceSet.gameplayState = play;
		diceSet.rdts = Text(t, "ModeName", 0, 150, "");
		// Dice.GetCurrentNumber reads faces 1-6 on up, forward, down, back, left and right.
		diceSet.numberRotations = new Vector3[] {
			new Vector3(0, 0, 0), new Vector3(270, 0, 0), new Vector3(180, 0, 0),
			new Vector3(90, 0, 0), new Vector3(0, 0, 270), new Vector3(0, 0, 90) };
		diceSet.holdingTankPositions = new Transform[10];
		for (int i = 0; i < 10; i++)
		{
			GameObject slot = Child(diceSet.transform, "Slot" + i, 0, 0);
			// The ten slots run from x -4.5 to 4.5 in steps of 1, at z -5. That is past the Bottom
			// wall's inner face at z -3.5, so held dice sit outside the tray.
			slot.transform.localPosition = new Vector3(-4.5f + i, 0, -5);
			diceSet.holdingTankPositions[i] = slot.transform;

			GameObject d = Child(diceSet.transform, "Dice" + i, 0, 0);
			// The dice form two rows of five. i % 5 gives x -3, -1.5, 0, 1.5 or 3, and the first
			// five lie at z 2.5, the rest at 0.5. For example, Dice7 lands at x 0, z 0.5.
			d.transform.localPosition = new Vector3(-3f + 1.5f * (i % 5), 0, i < 5 ? 2.5f : 0.5f);
			d.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
			// The dice layer makes CameraFor pick the dice camera and makes the dice match
			// play.diceLayer.
			d.layer = DiceLayer;
			d.AddComponent<MeshRenderer>();
			d.AddComponent<BoxCollider>();
			Rigidbody body = d.AddComponent<Rigidbody>();
			// High drag brings a spin to rest. The dice are described as "still" only once their
			// angular velocity is exactly zero.
			body.drag = 10f;
			body.angularDrag = 10f;
			diceSet.activeDice.Add(Add<Dice>(d));
		}

		// The tray the dice lie in, on the default layer: floor, four walls inside the dice camera's view, and a lid in
		// place of gravity, which the physics stand-in lacks.
		Transform tray = Child(diceSet.transform, "Tray", 0, 0).transform;
		// Floor and lid leave a gap from y -0.5 to 1.5, walls at x ±4.5 and z -3.5 to 5.5. A
		// 0.9-unit die at y 0 and at z 0.5 or 2.5 fits inside.
		Box(tray, "Floor", new Vector3(0, -0.75f, 1), new Vector3(10, 0.5f, 10));
		Box(tray, "Lid", new Vector3(0, 1.75f, 1), new Vector3(10, 0.5f, 10));
		Box(tray, "Left", new Vector3(-4.75f, 0.5f, 1), new Vector3(0.5f, 3, 10));
		Box(tray, "Right", new Vector3(4.75f, 0.5f, 1), new Vector3(0.5f, 3, 10));
		Box(tray, "Top", new Vector3(0, 0.5f, 5.75f), new Vector3(10, 3, 0.5f));
		Box(tray, "Bottom", new Vector3(0, 0.5f, -3.75f), new Vector3(10, 3, 0.5f));

		DiceTarget target = Add<DiceTarget>(Child(t, "DiceTarget", 0, 0));
		play.diceTarget = target;
		target.materials = new Material[6];
		// Material i is named "face" + (i + 1), so face number n sits at index n - 1.
		for (int i = 0; i < 6; i++)
			target.materials[i] = Mat("face" + (i + 1));
		target.targetTenziInfo = Child(t, "TargetInfo", 0, 0);
		Text(target.targetTenziInfo.transform, "TargetLabel", -60, 120, "TARGET");
		target.targetRenderer = Image(target.targetTenziInfo.transform, "TargetFace", 0, 120);
		target.addziInfo = Child(t, "AddziInfo", 0, 0);
		target.addziCurrentText = Text(target.addziInfo.transform, "AddziCurrent", -60, 120, "");
		target.addziTargetText = Text(target.addziInfo.transform, "AddziTarget", 60, 120, "");

		// The result of a round: a child state of Gameplay.
		VictoryState victory = State<VictoryState>(scene, "Victory", true);
		t = victory.transform;
		victory.gameplayState = play;
		play.victoryState = victory;
		victory.timeText = Text(t, "Time", 0, 100, "");
		victory.pointText = Text(t, "Points", 0, 70, "");
		victory.rankText = Text(t, "Rank", 0, 40, "");
		// The rank background sits at the same height as the rank text, y 40.
		victory.rankBackground = Add<PackedSprite>(Child(t, "RankBackground", 0, 40));
		Button(t, "BestTimes", 0, 0, victory, "OnBestTimes");
		Button(t, "Profile", 0, -40, victory, "OnProfile");
		Button(t, "Replay", 0, -80, victory, "OnReplay");
		Button(t, "Challenge", 0, -120, victory, "OnChallenge");
		Button(t, "Quit", 0, -160, victory, "OnQuit");

		// Rules of the mode, and the full version for sale.
		HelpState help = State<HelpState>(scene, "Help", false);
		t = help.transform;
		help.titleText = Text(t, "Title", 0, 200, "");
		help.textInfo = Add<NText>(Text(t, "Rules", 0, 150, "").gameObject);
		// Add fills only empty strings, arrays and lists, not component references, so the
		// TextMesh link is set by hand.
		help.textInfo.textMesh = help.textInfo.GetComponent<TextMesh>();
		help.freeVersionContent = Child(t, "FreeVersion", 0, 0);
		Button(help.freeVersionContent.transform, "BuyFullVersion", 0, -150, help, "OnOpenStore");
		help.loadingSpinner = Add<PackedSprite>(Child(t, "Spinner", 0, 0));
		Button(t, "Return", 0, -200, help, "OnReturn");

		// The points a finish time gives (RuleSet.GetFinalScore, TimedTenziRules.GetFinalScore).
		TimeBonusState bonus = State<TimeBonusState>(scene, "TimeBonus", false);
		t = bonus.transform;
		bonus.titleText = Text(t, "Title", 0, 200, "TIME BONUS");
		// Lines stacks its texts as Bonus1 to Bonus6 at y 150, 120, 90, 60, 30 and 0.
		bonus.regularBonus = Lines(t, "RegularBonus", "Under 10 s: 40 coins", "Under 20 s: 20 coins", "Under 30 s: 10 coins",
			"Under 40 s: 5 coins", "Under 60 s: 3 coins", "60 s or more: 1 coin");
		bonus.timedBonus = Lines(t, "TimedBonus", "Under 10 s: 11 x bet", "Under 20 s: 3 x bet", "Under 30 s: 2 x bet",
			"Under 40 s: 1 x bet", "Under 60 s: half the bet", "60 s: bet lost");
		Button(t, "Return", 0, -200, bonus, "OnReturn");

		// Personal statistics and the username.
		ProfileState profile = State<ProfileState>(scene, "Profile", false);
		t = profile.transform;
		profile.usernameField = Add<UITextField>(Child(t, "UsernameField", 0, 200));
		profile.pointTotal = Text(t, "Coins", 0, 160, "");
		profile.fastestTime = Text(t, "FastestTime", 0, 130, "");
		profile.averageTime = Text(t, "AverageTime", 0, 100, "");
		profile.fewestRolls = Text(t, "FewestRolls", 0, 70, "");
		profile.averageRolls = Text(t, "AverageRolls", 0, 40, "");
		profile.loadingSpinner = Add<PackedSprite>(Child(t, "Spinner", 0, 0));
		Button(t, "Save", 0, -160, profile, "OnSave");
		Button(t, "Return", 0, -200, profile, "OnReturn");

		// Local best times per mode.
		RankingState rankings = State<RankingState>(scene, "Rankings", false);
		t = rankings.transform;
		rankings.title = Text(t, "Title", 0, 200, "");
		for (int i = 0; i < 5; i++)
		{
			// This indexing relies on RankingState creating rankings and rankingDates with at
			// least five slots. Serialized replaces a null array only with an empty one.
			rankings.rankings[i] = Text(t, "Rank" + (i + 1), -60, 150 - 30 * i, "");
			rankings.rankingDates[i] = Text(t, "Date" + (i + 1), 60, 150 - 30 * i, "");
		}
		Button(t, "Prev", -60, -160, rankings, "OnPrevLeaderboard");
		Button(t, "Next", 60, -160, rankings, "OnNextLeaderboard");
		Button(t, "Return", 0, -200, rankings, "OnReturn");

		// World rankings from the leaderboard.
		WorldRankingState world = State<WorldRankingState>(scene, "WorldRankings", false);
		t = world.transform;
		world.currentRankTable = WorldRankingState.RankTable.TenziRank;
		world.currentBoardName = Text(t, "Board", 0, 200, "");
		for (int i = 0; i < 5; i++)
		{
			// Like the local rankings, rankName and rankScore need five slots before these
			// assignments.
			world.rankName[i] = Text(t, "Name" + (i + 1), -60, 150 - 30 * i, "");
			world.rankScore[i] = Text(t, "Score" + (i + 1), 60, 150 - 30 * i, "");
		}
		world.loadingSpinner = Add<PackedSprite>(Child(t, "Spinner", 0, 0));
		Button(t, "ScrollUp", 100, 100, world, "OnScrollUp");
		Button(t, "ScrollDown", 100, 0, world, "OnScrollDown");
		Button(t, "Prev", -60, -160, world, "OnPrevLeaderboard");
		Button(t, "Next", 60, -160, world, "OnNextLeaderboard");
		Button(t, "Return", 0, -200, world, "OnReturn");

		StatisticsTypeState stats = State<StatisticsTypeState>(scene, "StatisticsType", false);
		t = stats.transform;
		Button(t, "PersonalStats", 0, 100, stats, "OnPersonalStats");
		Button(t, "LocalRankings", 0, 60, stats, "OnLocalRankings");
		Button(t, "WorldRankings", 0, 20, stats, "OnWorldRankings");
		Button(t, "Return", 0, -200, stats, "OnReturn");

		// The dice shop: cubes, pips, coin packs, and the confirmation shared by both shelves.
		SelectCustomizationState shop = State<SelectCustomizationState>(scene, "PreCustomize", false);
		t = shop.transform;
		shop.loadingSpinner = Add<PackedSprite>(Child(t, "Spinner", 0, 0));
		Button(t, "CustomizeCube", 0, 100, shop, "OnCustomizeCube");
		Button(t, "CustomizePips", 0, 60, shop, "OnCustomizePips");
		Button(t, "Buy50Credits", 0, 20, shop, "OnBuy50Credits");
		Button(t, "Buy100Credits", 0, -20, shop, "OnBuy100Credits");
		Button(t, "Return", 0, -200, shop, "OnReturn");

		// A child state, so it stays out of scene.states. Both shelves reach it through their
		// buyConfirmState field.
		BuyConfirmState confirm = State<BuyConfirmState>(scene, "BuyConfirm", true);
		t = confirm.transform;
		confirm.creditText = Text(t, "Price", 0, 100, "");
		confirm.pointsAvailable = Text(t, "CoinsAvailable", 0, 70, "");
		confirm.diceIcon = Add<PackedSprite>(Child(t, "DiceIcon", -80, 160));
		confirm.preview = Image(t, "Preview", 0, 160);
		confirm.previewBorder = Image(t, "PreviewBorder", 0, 160).gameObject;
		Button(t, "BuyWithCoins", 0, 0, confirm, "OnBuyCredits");
		confirm.disabledCredits = Add<PackedSprite>(Child(t, "NotEnoughCoins", 0, 0));
		Button(t, "Cancel", 0, -40, confirm, "OnCancel");

		CustomizeDiceState cubes = State<CustomizeDiceState>(scene, "SelectDice", false);
		cubes.buyConfirmState = confirm;
		cubes.diceButtons = Shelf(cubes.transform, CubeSets, StoreDiceSet.StoreType.Cube);
		cubes.highlighter = Add<PackedSprite>(Child(cubes.transform, "Highlighter", 0, 0)).transform;
		Button(cubes.transform, "Return", 0, -200, cubes, "OnReturn");

		CustomizePipsState pips = State<CustomizePipsState>(scene, "SelectPips", false);
		pips.buyConfirmState = confirm;
		pips.diceButtons = Shelf(pips.transform, PipSets, StoreDiceSet.StoreType.Pips);
		pips.highlighter = Add<PackedSprite>(Child(pips.transform, "Highlighter", 0, 0)).transform;
		Button(pips.transform, "Return", 0, -200, pips, "OnReturn");

		// No game code names this state: the main menu reaches it through a button of the scene's own.
		InviteFriendsState invite = State<InviteFriendsState>(scene, "InviteFriends", false);
		t = invite.transform;
		Button(t, "FacebookInvite", 0, 60, invite, "OnFacebookInvite");
		Button(t, "OpenfeintInvite", 0, 20, invite, "OnOpenfeintInvite");
		Button(t, "Return", 0, -200, invite, "OnReturn");
		// The link sits on a button named FriendsScreen at y -180. Its TAP calls the link's
		// OnClick, which knows the state to leave and the name of the one to open.
		StateLink link = Add<StateLink>(Button<NUIButton>(menu.transform, "FriendsScreen", 0, -180).gameObject);
		link.from = menu;
		link.to = "InviteFriends";
		On(link.GetComponent<NUIButton>(), POINTER_INFO.INPUT_EVENT.TAP, link, "OnClick");

		// Child states start switched off.
		victory.gameObject.SetActiveRecursively(false);
		confirm.gameObject.SetActiveRecursively(false);
	}

	// A state slides in from below and out at the top. Most states put themselves in place when activated, so they slide
	// in from below to there; the others (Victory, InviteFriends) slide to the middle from wherever they were left.
	static T State<T>(NBaseScene scene, string stateName, bool child) where T : NBaseState
	{
		// The state's object is named stateName + "State", so "MainMenu" lives on an object called
		// "MainMenuState". Commands find states by that object name, not by stateName.
		GameObject g = Child(scene.transform, stateName + "State", 0, 0);
		T state = Add<T>(g);
		state.stateName = stateName;
		bool placesItself = !(state is VictoryState || state is InviteFriendsState);
		// 480 is twice the UI camera's orthographic size. A state placing itself comes up from y
		// -480, the others move to the origin, and every state leaves toward y 480.
		state.animateIn = new NSimpleAnimation[] { placesItself
			? Move(g.transform, "AnimateIn", g, NSimpleAnimation.AnimationDirection.From, new Vector3(0, -480, 0))
			: Move(g.transform, "AnimateIn", g, NSimpleAnimation.AnimationDirection.To, Vector3.zero) };
		state.animateOut = new NSimpleAnimation[] { Move(g.transform, "AnimateOut", g, NSimpleAnimation.AnimationDirection.To, new Vector3(0, 480, 0)) };
		// Only top-level states go in scene.states. Child states are reached through the fields of
		// the states that own them.
		if (!child)
			scene.states.Add(state);
		return state;
	}

	// A slide of target in its parent's space, to or from position, in a fifth of a second. Each animation has an object
	// of its own: iTween's "OnAnimationComplete" goes to every animation on the object it names.
	static NSimpleAnimation Move(Transform parent, string name, GameObject target, NSimpleAnimation.AnimationDirection direction, Vector3 position)
	{
		// The animation object is a child of parent. For a state, parent is the state's own
		// transform, so the slide object moves along with what it slides.
		NMoveAnimation move = Add<NMoveAnimation>(Child(parent, name, 0, 0));
		move.targetObject = target;
		move.animationDirection = direction;
		move.position = position;
		// Self space means the positions are local to the target's parent, so the same numbers
		// work for every state under the scene.
		move.space = Space.Self;
		move.time = 0.2f;
		move.easeType = iTween.EaseType.linear;
		return move;
	}

	static StoreDiceButton[] Shelf(Transform parent, string[] ids, StoreDiceSet.StoreType type)
	{
		StoreDiceButton[] buttons = new StoreDiceButton[ids.Length];
		for (int i = 0; i < ids.Length; i++)
		{
			// Buttons are spaced 100 apart from x -100. Three ids land at -100, 0 and 100, all at
			// y 100.
			StoreDiceButton b = Button<StoreDiceButton>(parent, ids[i], -100 + 100 * i, 100);
			// The button's TAP goes to its own OnClick, which has diceId, type and price to work
			// with.
			On(b, POINTER_INFO.INPUT_EVENT.TAP, b, "OnClick");
			b.diceId = ids[i];
			b.type = type;
			b.purchaseCredits = Price(ids[i]);
			b.buyMaterial = Mat(ids[i]);
			// Only priced sets get a buy icon: "cube.red" (50) gets one, "default.black" (0) does
			// not.
			if (b.purchaseCredits > 0)
				b.buyIcon = Add<PackedSprite>(Child(b.transform, "BuyIcon", 0, -30));
			buttons[i] = b;
		}
		return buttons;
	}

	static int Price(string id)
	{
		return id.StartsWith("default") ? 0 : SetPrice;
	}

	// A dice-set prefab as Resources/LocalizedAssets/current/<folder>/<id> holds it: kept out of the level, switched off.
	static void DiceSetPrefab(string folder, string id, StoreDiceSet.StoreType type)
	{
		GameObject g = new GameObject(id);
		StoreDiceSet set = Add<StoreDiceSet>(g);
		set.diceId = id;
		set.type = type;
		set.background = Mat(id);
		set.purchaseCredits = Price(id);
		// The prefab is kept switched off and is not destroyed on load, so it stays out of every
		// level and survives Load.
		g.active = false;
		UnityEngine.Object.DontDestroyOnLoad(g);
		// For example, "cube.red" is registered at "LocalizedAssets/current/Cubes/cube.red".
		Resources.Register("LocalizedAssets/current/" + folder + "/" + id, g);
	}

	static GameObject Lines(Transform parent, string name, params string[] lines)
	{
		GameObject g = Child(parent, name, 0, 0);
		for (int i = 0; i < lines.Length; i++)
			Text(g.transform, "Bonus" + (i + 1), 0, 150 - 30 * i, lines[i]);
		return g;
	}

	static GameObject Child(Transform parent, string name, float x, float y)
	{
		GameObject g = new GameObject(name);
		// The parent is set before localPosition, so x and y are taken relative to the parent, not
		// the world.
		g.transform.parent = parent;
		g.transform.localPosition = new Vector3(x, y, 0);
		return g;
	}

	static void Box(Transform parent, string name, Vector3 position, Vector3 size)
	{
		GameObject g = Child(parent, name, 0, 0);
		g.transform.localPosition = position;
		// Only a collider is added, with no renderer, so walls and lid never show up as images.
		g.AddComponent<BoxCollider>().size = size;
	}

	static TextMesh Text(Transform parent, string name, float x, float y, string text)
	{
		GameObject g = Child(parent, name, x, y);
		// Texts need a renderer. Show lists a text only when its renderer is enabled and its text
		// is not empty.
		g.AddComponent<MeshRenderer>();
		TextMesh mesh = g.AddComponent<TextMesh>();
		mesh.text = text;
		return mesh;
	}

	// A picture whose material the code sets, if any.
	static Renderer Image(Transform parent, string name, float x, float y)
	{
		// No material is set here. When none is given later, Show prints the image's name with no
		// material after it.
		return Child(parent, name, x, y).AddComponent<MeshRenderer>();
	}

	static NUIButton Button(Transform parent, string name, float x, float y, MonoBehaviour target, string handler)
	{
		NUIButton b = Button<NUIButton>(parent, name, x, y);
		On(b, POINTER_INFO.INPUT_EVENT.TAP, target, handler);
		return b;
	}

	static T Button<T>(Transform parent, string name, float x, float y) where T : NUIButton
	{
		return Add<T>(Child(parent, name, x, y));
	}

	static void On(NUIButton button, POINTER_INFO.INPUT_EVENT evt, MonoBehaviour target, string handler)
	{
		// Each call adds one more handler, so a button can carry several events, like Raise with
		// both PRESS and RELEASE.
		NUIButton.DetachedEvent e = new NUIButton.DetachedEvent();
		e.evt = evt;
		e.functionContext = target;
		e.functionName = handler;
		button.userEvents.Add(e);
	}

	// A sprite with one single-frame animation per name, showing the first.
	static PackedSprite Anims(PackedSprite sprite, params string[] names)
	{
		// Each name becomes a one-frame animation, and PlayAnim(0) starts the first, such as "on"
		// for the sound toggles.
		sprite.textureAnimations = new TextureAnim[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			sprite.textureAnimations[i] = new TextureAnim();
			sprite.textureAnimations[i].name = names[i];
			sprite.textureAnimations[i].spriteFrames = new CSpriteFrame[] { new CSpriteFrame() };
		}
		sprite.PlayAnim(0);
		return sprite;
	}

	static Material Mat(string name)
	{
		Material m;
		if (!materials.TryGetValue(name, out m))
		{
			// Every material uses the Diffuse shader and differs from the others only by name.
			m = new Material(Shader.Find("Diffuse"));
			m.name = name;
			materials[name] = m;
		}
		return m;
	}

	static AudioClip Silence(string name, float seconds)
	{
		// The length in samples is seconds × 22050, as one mono channel at 22050 Hz, neither 3D
		// nor streamed.
		return AudioClip.Create(name, (int)(seconds * 22050), 1, 22050, false, false);
	}

	static T Add<T>(GameObject g) where T : Component
	{
		T c = g.AddComponent<T>();
		// This fill happens before Build sets any field, so Build's own assignments always take
		// precedence.
		Serialized(c);
		return c;
	}

	// The engine's serializer gives a scene object's public and [SerializeField] strings, arrays and lists empty values, never null.
	static void Serialized(object c)
	{
		// The walk goes from the concrete type up to MonoBehaviour, not including it. For a
		// component that is not a MonoBehaviour, it goes to the top of the type chain.
		for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				// Fields are skipped when private without SerializeField, when marked
				// NonSerialized, or when already non-null. Field initializers therefore keep their
				// values.
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(NonSerializedAttribute), false) || f.GetValue(c) != null)
					continue;
				// Only strings, arrays and List<T> are filled. Other null fields, such as object
				// references, stay null.
				if (f.FieldType == typeof(string))
					f.SetValue(c, "");
				else if (f.FieldType.IsArray)
					f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
				else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
					f.SetValue(c, Activator.CreateInstance(f.FieldType));
			}
	}
}
