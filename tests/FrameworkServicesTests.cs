/*
 * Checks the controller's services, each test starting from a fresh level: spectrum analysis and
 * its visualiser, sprite and material effects, level resource loading and purging, downloads, push
 * notifications, market receipts, hashing, identity and device settings. Most tests call Level to
 * reset the scene and get the controller, configure components, advance the engine clock, and
 * assert on what changed. F18 and F19 never call Level and use only the market and hash types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class FrameworkServicesTests
{
	/// <summary>
	/// Done is reached by method name through message dispatch and counts how many completion
	/// callbacks arrived.
	/// </summary>
	public class Receiver : MonoBehaviour
	{
		public int calls;
		void Done() { calls++; }
	}

	static NGameController Level() => TestScene.Fresh();

	/// <summary>
	/// A new GUID in front of name keeps files from different tests apart; name acts as a suffix
	/// such as ".txt".
	/// </summary>
	static string TempFile(string name, string text)
	{
		string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + name);
		File.WriteAllText(path, text);
		return path;
	}

	/// <summary>
	/// Creates a new GameObject on each call, so every component gets an object of its own.
	/// </summary>
	static T Add<T>(string name) where T : Component { return new GameObject(name).AddComponent<T>(); }

	[Fact]
	public void F13_SpectrumAnalysis_BeatsAndVisualizerBands()
	{
		Level();
		NSpectrumAnalysis sa = Add<NSpectrumAnalysis>("Spectrum");
		sa.channelCount = 8;
		// The ranges are percentages of the 8 channels: 25% gives 2 and 2, and the last band takes
		// the remaining 4, as the first step shows.
		sa.bandRanges = new float[] { 25, 25, 25 };
		sa.externalSampling = true; // the listener gives silence; the analyser reads its own samples
		sa.beatDetect = true;
		List<float> beats = new List<float>();
		// Packs band and delta into one number, band*10+delta, so a beat in band 0 with delta 0.4
		// reads as 0.4.
		sa.SetBeatDetectionFn((band, delta) => beats.Add(band * 10 + delta));
		Engine.Step();
		Assert.Equal(new float[] { 2, 2, 4 }, sa.bandRanges);
		// Band 0's samples go 0.1, 0.5, 0.1 over two steps each; only the rise to 0.5 is reported,
		// with delta 0.5-0.1=0.4.
		foreach (float v in new[] { 0.1f, 0.5f, 0.1f })
		{
			sa.samples[0] = sa.samples[1] = v;
			Engine.Step();
			Engine.Step();
		}
		Assert.Equal(new[] { 0.4f }, beats.ConvertAll(b => (float)Math.Round(b, 3)));

		Visualizer viz = Add<Visualizer>("Viz");
		viz.analyzer = sa;
		viz.bandPrefab = Add<PackedSprite>("Band");
		// Two vu ranges give two band children under the visualiser, and the prefab itself is
		// hidden once Build has copied it.
		viz.vuRanges = new[] { 2, 1 };
		viz.Build();
		float[] s = { 0.5f, 0.5f, 0.25f, 0.25f, 1, 1, 1, 1 };
		Array.Copy(s, sa.samples, 8);
		Engine.Step();
		viz.UpdateVisuals();
		Assert.Equal(2, viz.transform.childCount);
		Assert.Equal(0.6f, viz.transform.GetChild(0).localScale.y, 3);
		Assert.Equal(0.8f, viz.transform.GetChild(1).localScale.y, 3);
		Assert.False(viz.bandPrefab.gameObject.active);
		// Ejecting the first analyser leaves the next step to the second one alone.
		sa.Eject();
		NSpectrumAnalysis ex = Add<NSpectrumAnalysis>("Explicit");
		ex.channelCount = 8;
		// As plain channel counts, the first band gets 2, and the last band takes the rest of the
		// 8 channels, 6, instead of the 3 given.
		ex.isPercentage = false;
		ex.bandRanges = new float[] { 2, 3 };
		Engine.Step();
		ex.Eject();
		Assert.Equal(new float[] { 2, 6 }, ex.bandRanges);
	}

	[Fact]
	public void F14_Effects_PulseRotatorAndRenderQueue()
	{
		Level();
		Material shared = new Material(Shader.Find("Diffuse"));
		PackedSprite sprite = Add<PackedSprite>("Glow");
		Receiver rec = Add<Receiver>("Receiver");
		SpritePulse pulse = sprite.gameObject.AddComponent<SpritePulse>();
		pulse.startOnInit = true;
		// With two pulses and pulseDownExit the sprite ends fully faded, so alpha is at most 0
		// once it completes.
		pulse.pulseCount = 2;
		pulse.pulseDownExit = true;
		pulse.onCompleteScript = rec.gameObject;
		pulse.onCompleteMethodName = "Done";
		Receiver rec2 = Add<Receiver>("Receiver2");
		SpritePulse rise = Add<PackedSprite>("Rise").gameObject.AddComponent<SpritePulse>();
		rise.startOnInit = true;
		rise.pulseCount = 2; // ends on the rising half
		rise.onCompleteScript = rec2.gameObject;
		rise.onCompleteMethodName = "Done";
		MeshRenderer wheel = Add<MeshRenderer>("Wheel");
		wheel.sharedMaterial = shared;
		UVRotator rot = wheel.gameObject.AddComponent<UVRotator>();
		rot.scrollSpeed = 0.5f;
		MeshRenderer glass = Add<MeshRenderer>("Glass");
		glass.sharedMaterial = shared;
		glass.gameObject.AddComponent<NRenderQueue>().renderQueue = 3100;
		Engine.Run(0.4f);
		Assert.InRange(sprite.color.a, 0.2f, 0.5f);
		// The offset is checked against the previous frame's time, t*0.25 wrapped into [0,1).
		float t = Time.time - Time.deltaTime;
		Assert.Equal(t * 0.25f % 1, wheel.material.GetTextureOffset("_MainTex").x, 3);
		// Reading renderer.material gives that renderer its own copy. The shared material keeps a
		// zero offset and the default queue of 2000, while the glass copy gets 3100.
		Assert.Equal(Vector2.zero, shared.GetTextureOffset("_MainTex"));
		Assert.Equal(3100, glass.material.renderQueue);
		Assert.Equal(2000, shared.renderQueue);
		Engine.Run(1.5f);
		Assert.Equal(1, rec.calls);
		Assert.Equal(1, rec2.calls);
		Assert.True(sprite.color.a <= 0f);
		// Once the rotator is stopped, a further step leaves the offset unchanged.
		rot.StopRotator();
		Vector2 stopped = wheel.material.GetTextureOffset("_MainTex");
		Engine.Step();
		Assert.Equal(stopped, wheel.material.GetTextureOffset("_MainTex"));
	}

	[Fact]
	public void F15_LevelResources_LoadInstanceSurfacesBundlesPurge()
	{
		NGameController gc = Level();
		// The level makes one object named like the level and one tagged Scaffold; the tag list
		// passed to LoadResourcesFromLevels keeps the tagged object out of the scene.
		Engine.RegisterLevel("F15Props", () => { new GameObject("F15Props"); new GameObject("Scaffold").tag = "Scaffold"; });
		bool done = false;
		gc.StartCoroutine(gc.LoadResourcesFromLevels(new[] { "F15Props" }, new[] { "Scaffold" }, () => done = true));
		Engine.Run(0.5f);
		Assert.True(done);
		done = false;
		// Loading the same level a second time must still call the completion callback.
		gc.StartCoroutine(gc.LoadResourcesFromLevels(new[] { "F15Props" }, new[] { "Scaffold" }, () => done = true));
		Engine.Run(0.5f);
		Assert.True(done);
		Assert.Equal("Load Complete", gc.LoadingText);
		GameObject props = gc.GetResource("F15Props");
		Assert.NotNull(props);
		Assert.Null(GameObject.Find("/Scaffold"));

		GameObject copy = gc.InstantiateResource(props, new Vector3(1, 2, 3), Quaternion.identity);
		Assert.Equal(new Vector3(1, 2, 3), copy.transform.position);
		gc.DestroyResource(copy);
		// The same name returns the same surface whatever the other two arguments are; it is on
		// layer 8 and carries a GUITexture.
		GameObject hud = gc.GetGlobalSurface("HUD", 5, 0);
		Assert.Same(hud, gc.GetGlobalSurface("HUD", 1, 3));
		Assert.Equal(8, hud.layer);
		Assert.NotNull(hud.GetComponent<GUITexture>());
		gc.AddGlobalInstance("score", "42");
		Assert.Equal("42", gc.GetGlobalInstance("score"));
		gc.RemoveGlobalInstance("score");
		Assert.Null(gc.GetGlobalInstance("score"));

		AssetBundle bundle = new WWW("file://" + TempFile(".txt", "pack")).assetBundle;
		bundle.name = "pack";
		Assert.NotNull(bundle.mainAsset);
		gc.AddExpiredBundle(bundle);
		Assert.Same(bundle, gc.FindExpiredBundle("pack"));
		gc.ClearExpiredBundles();
		Assert.Null(gc.FindExpiredBundle("pack"));
		// Clearing expired bundles also unloads them, so the bundle's main asset is gone.
		Assert.Null(bundle.mainAsset);

		// PurgeLevel removes copies, resources and surfaces; the step lets deferred destruction
		// happen before the checks.
		gc.PurgeLevel();
		Engine.Step();
		Assert.False(copy);
		Assert.False(props);
		Assert.False(hud);
		Assert.Null(gc.GetResource("F15Props"));
	}

	[Fact]
	public void F16_DownloadAsset_FetchesSavesAndReports()
	{
		NGameController gc = Level();
		string src = TempFile(".txt", "level data");
		List<float> progress = new List<float>();
		string status = "none";
		bool failed = false;
		// Passes the URL, progress, status and failure callbacks, and a save path relative to the
		// serializer's storage.
		gc.DownloadAsset("file://" + src, progress.Add, s => status = s, () => failed = true, "dl/level.txt");
		Engine.Step();
		// A null status means success; progress ends at 1, and the file is both saved and held as
		// the downloader's bundle.
		Assert.Null(status);
		Assert.False(failed);
		Assert.Equal(1f, progress[progress.Count - 1]);
		Assert.Equal("level data", File.ReadAllText(gc.GetSerializer().CreateRealPathNP("dl/level.txt", false)));
		Assert.Equal("level data", ((TextAsset)gc.GetComponent<RemoteDownload>().bundle.mainAsset).text);

		// Progress may be null; a missing source calls the failure callback and leaves a non-empty
		// status.
		gc.DownloadAsset("file://" + src + ".missing", null, s => status = s, () => failed = true, "dl/x.txt");
		Engine.Step();
		Assert.True(failed);
		Assert.NotEmpty(status);
	}

	[Fact]
	public async Task F17_PushNotifications_RegisterHandleAndSend()
	{
		NGameController gc = Level();
		gc.RegisterForRemoteNotifications();
		Assert.Equal("push-" + SystemInfo.deviceUniqueIdentifier, AndroidPushHelper.deviceToken);
		List<string> got = new List<string>();
		gc.RegisterNotificationHandler(got.Add);
		// The message is handed to the registered handler within 0.3 s; passing null afterwards
		// unregisters it.
		gc.gameObject.SendMessage("OnNotification", "coins waiting");
		Engine.Run(0.3f);
		Assert.Equal(new[] { "coins waiting" }, got);
		gc.RegisterNotificationHandler(null);

		// Binding port 0 picks a free loopback port, which is then released for the HTTP listener
		// to use.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		using HttpListener http = new HttpListener();
		http.Prefixes.Add("http://127.0.0.1:" + port + "/push/");
		http.Start();
		// Waits for one request on a background thread and returns its method and body.
		Task<string> posted = Task.Run(() =>
		{
			HttpListenerContext ctx = http.GetContext();
			string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
			ctx.Response.Close();
			return ctx.Request.HttpMethod + " " + body;
		});
		string log = TestScene.Capture(() =>
		{
			gc.SendNotification("http://127.0.0.1:" + port + "/push/", "friend-1", "your turn");
			Engine.Run(0.2f);
		});
		// The body is form-encoded, with the space sent as '+'; the wait is capped at 10 s so the
		// test cannot hang.
		Assert.Equal("POST dd=friend-1&msg=your+turn", await posted.WaitAsync(TimeSpan.FromSeconds(10)));
		Assert.Contains("Push notification sent!", log);
	}

	[Fact]
	public void F18_Markets_ReceiptsUnpaidStoreAndNoAppleStore()
	{
		// Deleting the receipt key makes the product start out unbought, and Validate reports "0".
		PlayerPrefs.DeleteKey("receipt-gem");
		GenericMarket generic = new GenericMarket();
		Assert.Equal("0", generic.Validate("gem"));
		Assert.True(generic.Purchase("gem", "dev"));
		Assert.Equal("gem", generic.Validate("gem"));
		Assert.Equal(GenericMarket.StatusType.StSuccess, generic.CheckStatus());

		// Here the factory returns an AndroidMarket, whose purchase is accepted but whose status
		// then shows failure.
		GenericMarket android = GenericMarket.CreateMarket("product");
		Assert.IsType<AndroidMarket>(android);
		Assert.True(android.Purchase("coins-100", "dev"));
		Assert.Equal(GenericMarket.StatusType.StFailed, android.CheckStatus());
		Assert.Equal("0", android.Validate("coins-100"));
		// A new level name each run keeps an earlier run's receipt from affecting the result.
		string level = "level-" + Guid.NewGuid().ToString("N");
		Assert.Equal("0", android.Validate(level));
		((AndroidMarket)android).SetAsAvailable(level);
		string key = android.Validate(level);
		Assert.NotEqual("0", key);
		// Overwriting the stored value with a hash of another string makes Validate fall back to
		// "0".
		PlayerPrefs.SetString(key, SimpleHash.ComputeHash("forged", "SHA256", null));
		Assert.Equal("0", android.Validate(level));

		PlayerPrefs.DeleteKey("receipt-ruby");
		// The Apple market refuses both the product id and the purchase and stays idle.
		AppleMarket apple = new AppleMarket();
		Assert.False(apple.SetProductIdent("product"));
		Assert.False(apple.Purchase("ruby", "dev"));
		Assert.Equal(GenericMarket.StatusType.StIdle, apple.CheckStatus());
		Assert.Equal("0", apple.Validate("ruby"));
	}

	[Fact]
	public void F19_SimpleHash_ComputesVerifiesAndRefusesTampering()
	{
		string hash = SimpleHash.ComputeHash("full-version", "SHA256", null);
		Assert.True(SimpleHash.VerifyHash("full-version", "SHA256", hash));
		Assert.False(SimpleHash.VerifyHash("free-version", "SHA256", hash));
		// Changes only the first character, so the tampered hash has the same length but differs.
		string tampered = (hash[0] == 'A' ? 'B' : 'A') + hash.Substring(1);
		Assert.False(SimpleHash.VerifyHash("full-version", "SHA256", tampered));
		byte[] salt = { 1, 2, 3, 4 };
		// With the same salt the hash is deterministic.
		Assert.Equal(SimpleHash.ComputeHash("x", "MD5", salt), SimpleHash.ComputeHash("x", "MD5", salt));
	}

	[Fact]
	public void F20_IdentityAndDevice()
	{
		NGameController gc = Level();
		// The current id is kept and written back at the end, so deleting _guid here does not
		// change the id for later tests.
		string kept = NGameController.GetCustomIdent();
		PlayerPrefs.DeleteKey("_guid");
		string id = NGameController.GetCustomIdent();
		Assert.Matches("^[0-9a-fA-F]{32}$", id);
		Assert.NotEqual(kept, id);
		// Once created, the new id is stored and returned again.
		Assert.Equal(id, NGameController.GetCustomIdent());
		PlayerPrefs.SetString("_guid", kept);
		Assert.NotEmpty(NGameController.GetUniqueIdent());
		Assert.Equal(NGameController.GetUniqueIdent(), NGameController.GetUniqueIdent());
		Assert.Equal(1.5f, gc.GetAspectRatio());

		gc.FreeOrientation();
		Assert.True(Screen.autorotateToLandscapeLeft);
		gc.LockOrientation();
		Assert.False(Screen.autorotateToLandscapeLeft || Screen.autorotateToPortrait || TouchScreenKeyboard.autorotateToPortrait);
		// With portrait rotation allowed, a device turned upside down changes the screen
		// orientation on the next step.
		gc.allowPortraitRotation = true;
		Input.SetDeviceOrientation(DeviceOrientation.PortraitUpsideDown);
		Engine.Step();
		Assert.Equal(ScreenOrientation.PortraitUpsideDown, Screen.orientation);
		// LockOrientationTo overrides the device's orientation; the device orientation and the
		// flag are reset afterwards.
		gc.LockOrientationTo(ScreenOrientation.Portrait);
		Engine.Step();
		Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
		Input.SetDeviceOrientation(DeviceOrientation.Portrait);
		gc.allowPortraitRotation = true;

		Assert.False(GameCenter.InitializeGameCenter());
		Assert.False(GameCenter.IsAuthenticated());
		bool? recorded = null;
		// With game services unavailable, PublishScore returns -1; the callback is then invoked
		// directly to check that it is wired.
		Assert.Equal(-1, GameCenter.PublishScore(100, "tenzi", ok => recorded = ok));
		GameCenter.OnScoreRecorded(false);
		Assert.False(recorded);

		iPhoneSettings.screenCanDarken = true;
		// The static version values are saved here and restored at the end, because the
		// GameVersion component overwrites both.
		GameVersion.GameVersionType was = GameVersion.gameVersion, wasOriginal = GameVersion.originalVersion;
		string log = TestScene.Capture(() =>
		{
			Add<Sleepless>("Sleepless");
			Add<DetectLeaks>("Leaks");
			Add<GameVersion>("Version")._gameVersion = GameVersion.GameVersionType.FullVersion;
			Engine.Step();
		});
		Assert.False(iPhoneSettings.screenCanDarken);
		Assert.Contains("Meshes in Memory:0", log);
		Assert.Equal(GameVersion.GameVersionType.FullVersion, GameVersion.gameVersion);
		Assert.Equal(GameVersion.GameVersionType.FullVersion, GameVersion.originalVersion);
		GameVersion.gameVersion = was;
		GameVersion.originalVersion = wasOriginal;
		iPhoneSettings.screenCanDarken = true;
	}
}
