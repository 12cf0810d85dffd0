/*
 * Tests the framework's audio controller, remote background music, serializers, locale controller
 * and text components in a simulated scene whose time is advanced by Engine.Run and Engine.Step.
 * xUnit builds a new instance for each test, so the constructor calls SceneKit's Begin before
 * every test, and Music calls it again for each scene it builds. The tests reach shared
 * controllers through Ac, Gc and NLocaleController.instance, and they write their files under one
 * temporary folder made once for the class. N flattens deserialized values into strings, so arrays
 * and Score objects can be compared by content.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static SceneKit;
using Snd = NAudioController.SoundStreamType;

public class FrameworkDataTests
{
	public FrameworkDataTests() { Begin(); }

	/// <summary>
	/// A serializable test object: Deserialize reads points, then who, the order in which Serialize
	/// writes them after the base call.
	/// </summary>
	public class Score : NSerializable
	{
		public int points;
		public string who;
		public override void Serialize(NSerialization s) { base.Serialize(s); s.Serialize(points); s.Serialize(who); }
		public override void Deserialize(NSerialization s) { points = (int)s.Deserialize(); who = (string)s.Deserialize(); }
	}

	/// <summary>
	/// Made once, when the class is first used; the GUID in the name keeps each run's folder apart
	/// from others in the temp path.
	/// </summary>
	static readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "fw-" + Guid.NewGuid().ToString("N"))).FullName;

	/// <summary>
	/// One channel at 1000 samples a second, so the clip lasts the given number of seconds:
	/// Clip("music", 60) has 60000 samples, the 60 that the length check in F3 expects.
	/// </summary>
	static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000); }

	static AudioSource[] Sources() { return Ac.GetSoundCenter().GetComponents<AudioSource>(); }

	/// <summary>
	/// A Score becomes "Score:" plus its points and name, so points 3 and "ann" give "Score:3ann".
	/// An array becomes its items run through N, comma-joined in brackets, and null becomes "null".
	/// Anything else becomes its type name and value, so 7 gives "Int32:7". Equal strings then
	/// stand for equal content where Equals would compare arrays and Score objects by reference.
	/// </summary>
	static string N(object o)
	{
		Score s = o as Score;
		return s != null ? "Score:" + s.points + s.who : o is Array ? "[" + string.Join(",", ((Array)o).Cast<object>().Select(N)) + "]"
			: o == null ? "null" : o.GetType().Name + ":" + o;
	}

	// A RIFF/WAVE file of 16-bit mono silence.
	static byte[] Wav(int samples)
	{
		MemoryStream m = new MemoryStream();
		BinaryWriter w = new BinaryWriter(m);
		// The RIFF size is the 36 header bytes after it plus 2 data bytes a sample; ToCharArray
		// writes each ASCII tag as one byte a character.
		w.Write("RIFF".ToCharArray()); w.Write(36 + samples * 2); w.Write("WAVEfmt ".ToCharArray());
		// Format chunk: 16 bytes long, PCM (1), one channel, 8000 samples a second, 16000 bytes a
		// second (8000 × 2), 2 bytes a frame and 16 bits a sample, so Wav(32000) lasts 4 s.
		w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
		// The data chunk holds samples × 2 zero bytes, which is silence in 16-bit PCM.
		w.Write("data".ToCharArray()); w.Write(samples * 2); w.Write(new byte[samples * 2]);
		return m.ToArray();
	}

	[Fact]
	public void F3_AudioController_MusicEffectsEmitters_VolumesMuteFadesAndLength()
	{
		NBaseScene scene = Scene();
		scene.backgroundMusic = Clip("music", 60);
		MessageProbe ear = Add<MessageProbe>(Obj("Ear", scene.transform));
		NAudioEmitter fx = Add<NAudioEmitter>(Obj("Fx", scene.transform));
		fx.sounds = new[] { Clip("beep", 5) };
		NAudioEmitter hum = Add<NAudioEmitter>(Obj("Hum", scene.transform));
		hum.sounds = new[] { Clip("hum", 5) };
		hum.detachedSource = hum.start = hum.looping = true;
		// Lets the scene start its background music, and the hum emitter start because its start
		// flag is set, before anything is checked.
		Engine.Run(0.1f);
		Assert.True(Ac.IsPlaying(scene.GetBgmIndex(), Snd.Bgm));
		Assert.Equal(60, Ac.GetPlayingClipLength(scene.GetBgmIndex(), Snd.Bgm));
		Assert.True(hum.IsPlaying());
		fx.StartMusic();
		Assert.True(fx.IsPlaying());

		// The Fx sub-volume set here is expected on sounds started afterwards, such as the hum.
		Ac.SetSubVolume(0.2f, Snd.Fx);
		hum.StartMusic();
		Assert.Equal(0.2f, hum.internalSource.volume);
		Ac.PlayOneShot(Clip("click", 0.5f));
		Assert.Contains(Sources(), s => s.oneShotClips.Length > 0);
		AudioClip loop = Clip("loop", 9);
		int idx = Ac.PlayAudio(loop, Snd.Fx, true);
		// The looping sound is expected to still be playing 0.2 s into the fade and to have
		// stopped by 0.6 s, its source left at the Fx sub-volume of 0.2.
		Ac.FadeAudio(idx, Snd.Fx);
		Engine.Run(0.2f);
		Assert.True(Ac.IsPlaying(idx, Snd.Fx));
		Engine.Run(0.4f);
		Assert.False(Ac.IsPlaying(idx, Snd.Fx));
		Assert.Equal(0.2f, Sources().First(s => s.clip == loop).volume);
		Ac.SetSubVolume(0.5f, Snd.Fx);

		// The hum's state is taken right after muting and asserted at the end; while muted,
		// PlayAudio is expected to refuse with -1, and the probe is expected to have heard
		// OnMuteAudio.
		Ac.Mute(true);
		bool humMuted = !hum.IsPlaying();
		Assert.False(Ac.IsPlaying(0, Snd.Bgm) || fx.IsPlaying());
		Assert.Equal(-1, Ac.PlayAudio(loop, Snd.Fx, false));
		Assert.Contains("OnMuteAudio", ear.log);
		// Unmuting is expected to resume the background music and to send OnPlayAudio.
		Ac.Mute(false);
		Assert.True(Ac.IsPlaying(0, Snd.Bgm));
		Assert.Contains("OnPlayAudio", ear.log);
		Assert.True(humMuted);
	}

	[Fact]
	public void AudioController_NewSoundTakesChannelsInTurn_FirstFreeWhenBusy_ZeroWhenAllBusy()
	{
		AudioClip c = Clip("long", 60);
		Func<Snd, int> play = t => Ac.PlayAudio(c, t, true);
		// Five looping effects fill the channels, so the sixth is expected to get 0, the value for
		// all busy.
		for (int i = 0; i < 5; i++) play(Snd.Fx);
		Assert.Equal(0, play(Snd.Fx));
		// Freeing channel 3 makes it the first free one for the next sound.
		Ac.StopAudio(3, Snd.Fx);
		Assert.Equal(3, play(Snd.Fx));
		// After all effects stop, new sounds are expected to go on in turn from the channel after
		// the last one given (3): first 4, then round to 0 and 1.
		Ac.StopAllEffects(true);
		Assert.Equal(new[] { 4, 0, 1 }, new[] { play(Snd.Fx), play(Snd.Fx), play(Snd.Fx) });
		// Both background plays are expected to return 0.
		Assert.Equal(new[] { 0, 0 }, new[] { play(Snd.Bgm), play(Snd.Bgm) });
	}

	/// <summary>
	/// Resets with Begin and builds a scene that plays music from url with the given local-prefix
	/// and cache settings, plus a 30 s fallback clip named clip. It then runs 0.2 s and returns the
	/// name of the first playing source's clip, or null if none plays.
	/// </summary>
	static string Music(string url, bool local, bool cache, string clip)
	{
		Begin();
		NBaseScene s = Scene();
		s.useRemoteBgm = true;
		s.remoteBgmUrl = url;
		s.useLocalDirPrefixBgm = local;
		s.autoCacheBgm = cache;
		s.backgroundMusic = Clip(clip, 30);
		Engine.Run(0.2f);
		AudioSource bgm = Sources().FirstOrDefault(a => a.isPlaying);
		return bgm == null ? null : bgm.clip.name;
	}

	[Fact]
	public void F4_BackgroundMusic_FromUrlCachedOrLocal_FallsBackToTheScenesClip()
	{
		string tune = "tune" + Guid.NewGuid().ToString("N");
		string source = Path.Combine(Dir, tune + ".wav");
		// Four seconds of mono silence at 8000 samples a second, named with a GUID so that no
		// earlier cached file matches it.
		File.WriteAllBytes(source, Wav(32000));
		// Without caching, nothing is expected to be playing 0.2 s after the first load from the
		// file URL.
		Assert.Null(Music("file://" + source, false, false, "clip"));
		// With the remote track cleared and caching on, the tune is expected to play, and a copy
		// is expected at the serializer's path for its file name.
		Ac.ClearRemoteTrack();
		Assert.Equal(tune, Music("file://" + source, false, true, "clip"));
		Assert.True(File.Exists(Gc.GetSerializer().CreateRealPathNP(tune + ".wav", false)));
		// With the source file gone, the same URL is still expected to play the tune.
		File.Delete(source);
		Assert.Equal(tune, Music("file://" + source, false, false, "clip"));
		// A missing file falls back to the scene's own clip, here named first. With the local
		// prefix, a bare file name finds the cached tune, and a missing one falls back to second.
		Assert.Equal("first", Music("file://" + Dir + "/none.wav", false, true, "first"));
		Assert.Equal(tune, Music(tune + ".wav", true, false, "clip"));
		Assert.Equal("second", Music("none.wav", true, false, "second"));
	}

	[Fact]
	public void F5_Serialization_ValuesArraysAndObjectsThroughTheGameSerializer()
	{
		// OpenWriteStream and OpenReadStream open a file by name, and DetatchSerializer hands out
		// the NSerialization that then writes or reads it.
		Serializer files = Gc.GetSerializer();
		Assert.True(files.OpenWriteStream("f5.sav", false));
		NSerialization w = files.DetatchSerializer();
		w.Serialize(7);
		w.Serialize(new[] { "a", "b" });
		w.Serialize(new[] { true, false });
		w.Serialize(new[] { new Score { points = 3, who = "ann" }, new Score { points = 9, who = "bo" } });
		w.CloseStream(true);

		// A file that is not there is expected to give false on open.
		Assert.False(files.OpenReadStream("missing.sav", false));
		Assert.True(files.OpenReadStream("f5.sav", false));
		NSerialization r = files.DetatchSerializer();
		Assert.Equal(7, r.Deserialize());
		Assert.Equal(new[] { "a", "b" }, r.Deserialize());
		// The bool array is checked only by its length.
		Assert.Equal(2, ((Array)r.Deserialize()).Length);
		Assert.Equal("[Score:3ann,Score:9bo]", N(r.Deserialize()));
		r.CloseStream(false);
		// Rewriting with true as the second argument is expected to leave an 8-byte file for the
		// single int 7.
		Assert.True(files.OpenWriteStream("f5.sav", true));
		w = files.DetatchSerializer();
		w.Serialize(7);
		w.CloseStream(true);
		Assert.Equal(8, new FileInfo(files.CreateRealPathNP("f5.sav", false)).Length);
	}

	[Fact]
	public void Serialization_RoundTripsValuesArraysAndObjects_InBothWriteModes()
	{
		// One value of each kind the serializer is expected to handle: integers and floats of
		// several sizes, a non-ASCII string, Unity vectors and colours, arrays (empty and nested
		// ones included) and Score objects.
		object[] values = { 5, (short)-2, 1L << 40, ulong.MaxValue, 1.5f, 2.25, "héllo", new Vector2(1, 2),
			new Vector3(1, 2, 3), new Vector4(1, 2, 3, 4), new Quaternion(0, 0, 0.6f, 0.8f), new Color(1, 0.5f, 0, 1),
			new[] { 1, 2, 3 }, new[] { 0.5, 1.5 }, new[] { "x", "" }, new[] { Vector3.one, Vector3.up },
			new[] { new Score { points = 1, who = "a" } }, new Score { points = 2, who = "b" }, new[] { new[] { 1 }, new int[0] } };
		string want = "", got = "";
		// A file is written in each mode, and each file is read back both ways, so every write
		// mode meets every read mode.
		foreach (bool memoryResident in new[] { false, true })
		{
			string path = Path.Combine(Dir, "values" + memoryResident);
			NSerialization w = new NSerialization();
			Assert.True(w.OpenWrite(path, memoryResident));
			foreach (object v in values) Assert.True(w.Serialize(v));
			w.CloseStream(true);
			NSerialization r = new NSerialization();
			Assert.True(r.OpenRead(path, false));
			// A second OpenRead on a serializer that is already open is expected to fail.
			Assert.False(r.OpenRead(path, false));
			want += string.Join("|", values.Select(N)) + "\n";
			// Select ignores each v and calls Deserialize once a value, so the reads happen in the
			// written order as string.Join walks the list.
			got += string.Join("|", values.Select(v => N(r.Deserialize()))) + "\n";
			r.CloseStream(false);
			Assert.True(r.OpenRead(path, true));
			want += string.Join("|", values.Select(N)) + "\n";
			got += string.Join("|", values.Select(v => N(r.Deserialize()))) + "\n";
			r.CloseStream(false);
		}
		// An unopened serializer is expected to give false on opening a missing file, false from
		// Serialize and null from Deserialize.
		NSerialization closed = new NSerialization();
		Assert.False(closed.OpenRead(Path.Combine(Dir, "none"), false));
		Assert.False(closed.Serialize(1));
		Assert.Null(closed.Deserialize());
		// All four read-backs are gathered into one string, so a single failure shows every
		// mismatch together.
		Assert.Equal(want, got);
	}

	[Fact]
	public void F6_Localization_StringsFilesAndDynamicAssets()
	{
		NLocaleController loc = NLocaleController.instance;
		// The shipped strings are expected to be loaded already on the shared instance.
		Assert.StartsWith("Roll all ten dice", loc.GetString("TENZI"));
		TextAsset menu = new TextAsset("title = \"Dice\";\nplay = 'Play now'");
		// Registered under LocalizedAssets/current, the asset is expected to be found by the name
		// /f6menu, both here and by LoadDynamicAsset below.
		Resources.Register("LocalizedAssets/current/f6menu", menu);
		Hashtable table = new Hashtable();
		loc.LoadQuotedStrings("/f6menu", table);
		loc.LoadStrings(new[] { "coins=Coins", "shop=Shop" }, table);
		// Both loaders fill one table, two quoted entries and two key=value lines; the values are
		// compared sorted, since Hashtable order is not fixed.
		Assert.Equal(new[] { "Coins", "Dice", "Play now", "Shop" }, table.Values.Cast<string>().OrderBy(v => v));

		// The overload without a pack returns at once: the registered asset, or null for a missing
		// file URL.
		Assert.Same(menu, loc.LoadDynamicAsset("/f6menu", 1));
		Assert.Null(loc.LoadDynamicAsset("file://" + Dir + "/none.txt", 1));
		string file = Path.Combine(Dir, "level" + Guid.NewGuid().ToString("N") + ".txt");
		File.WriteAllText(file, "LEVEL");
		MessageProbe host = Add<MessageProbe>(Obj("Host"));
		DynamicObjectPack pack = new DynamicObjectPack(), again = new DynamicObjectPack();
		object handed = null;
		// The coroutine overload fills the pack and hands the same object to the callback; it
		// needs a MonoBehaviour host and frames to run.
		host.StartCoroutine(loc.LoadDynamicAsset("file://" + file, 1, pack, o => handed = o));
		Engine.Run(0.1f);
		Assert.True(pack.isLoaded);
		Assert.Null(pack.error);
		Assert.Equal("LEVEL", ((TextAsset)pack.gameObject).text);
		Assert.Same(pack.gameObject, handed);
		File.Delete(file);
		// With the file deleted, a second load of the same URL into a new pack is expected to give
		// the same object as the first load.
		host.StartCoroutine(loc.LoadDynamicAsset("file://" + file, 1, again, null));
		Engine.Run(0.1f);
		Assert.Same(pack.gameObject, again.gameObject);
	}

	[Fact]
	public void F6_DynamicAsset_FailedUrl_ReportsItsErrorOnce()
	{
		DynamicObjectPack pack = new DynamicObjectPack();
		int calls = 0;
		Add<MessageProbe>(Obj("Host")).StartCoroutine(
			NLocaleController.instance.LoadDynamicAsset("file://" + Dir + "/gone.txt", 1, pack, o => calls++));
		Engine.Run(0.1f);
		// A failed load is still expected to mark the pack loaded, leave its object null, name the
		// file in the error and call the callback once.
		Assert.True(pack.isLoaded);
		Assert.Null(pack.gameObject);
		Assert.Contains("gone.txt", pack.error);
		Assert.Equal(1, calls);
	}

	[Fact]
	public void Locale_FileFormats_StringsQuotedStringsAndKeyValueLines()
	{
		NLocaleController loc = new NLocaleController();
		// A new controller loads its default strings here, not the shared instance; lookups go by
		// key, so the text itself finds nothing.
		loc.LoadStrings();
		Assert.StartsWith("Place a bet", loc.GetString("TIMED_TENZI"));
		Assert.Contains("pays: 11 times", loc.GetString("TIMED_TENZI"));
		Assert.Null(loc.GetString("Place a bet"));

		// Only the first two lines have a quoted value; the spaces around delimiters are dropped,
		// and the colon inside quotes is kept. The line with unquoted values and the line with no
		// '=' are expected to add nothing.
		Resources.Register("LocalizedAssets/current/f6quoted",
			new TextAsset("\"greeting\" = 'Hello';\n  say = \"a: b\" ;\nsum = 1 = 1\nno delimiter\n"));
		Hashtable quoted = new Hashtable();
		loc.LoadQuotedStrings("/f6quoted", quoted);
		Assert.Equal(2, quoted.Count);
		Assert.Equal("Hello", quoted["greeting"]);
		Assert.Equal("a: b", quoted["say"]);

		Hashtable pairs = new Hashtable();
		// Lines split at the first '=': "url=a=b" keeps a=b, "empty=" gives an empty string, and
		// "plain" has no '=' and is skipped.
		loc.LoadStrings(new[] { "url=a=b", "plain", "empty=" }, pairs);
		Assert.Equal(2, pairs.Count);
		Assert.Equal("a=b", pairs["url"]);
		Assert.Equal("", pairs["empty"]);
	}

	[Fact]
	public void F8_Text_WrapLineLimitLocalizedFlowingColour_AndFlowText()
	{
		Material font = new Material(Shader.Find("Text"));
		NText wrap = Add<NText>(Obj("Wrap"));
		wrap.textValue = "one two three four five";
		wrap.lineLength = 9;
		// At 9 characters a line, "one two" (7) fits, but adding " three" would make 13. "three
		// four" would make 10, so the lines are "one two" and "three", and the two-line limit
		// drops the rest.
		wrap.maxLines = 2;
		wrap.fontMaterial = font;
		wrap.overrideColor = true;
		wrap.color = new Color(1, 0, 0, 1);
		NText rules = Add<NText>(Obj("Rules"));
		rules.useLocalizedText = true;
		rules.localizedText = "TARGET_TENZI";
		rules.fontMaterial = font;
		GameObject line = Obj("Line");
		TextMesh mesh = line.AddComponent<TextMesh>();
		mesh.text = "Hi there";
		NFlowText flow = Add<NFlowText>(line);
		flow.flowSpeed = 0.2f;
		flow.startOnInit = true;
		// One frame lets the components set their text before it is read.
		Engine.Step();
		Assert.Equal("one two\nthree", wrap.Text);
		Assert.Equal(new Color(1, 0, 0, 1), wrap.TextColor);
		wrap.SetColor(Color.clear);
		Assert.Equal(Color.clear, wrap.TextColor);
		Assert.Equal(NLocaleController.instance.GetString("TARGET_TENZI"), rules.Text);
		Assert.StartsWith("A target number", rules.Text);

		// A flowing text shows its first letter at once and is expected to be whole within 0.2 s;
		// EndFlow shows all of it at once.
		wrap.SetFlowingText("abc");
		Assert.Equal("a", wrap.Text);
		Engine.Run(0.2f);
		Assert.Equal("abc", wrap.Text);
		Assert.False(wrap.IsRunning());
		wrap.SetFlowingText("xyz");
		wrap.EndFlow();
		Assert.Equal("xyz", wrap.Text);

		// After 0.4 s, the TextMesh's text is expected to be a non-empty prefix of "Hi there" that
		// is shorter than the whole.
		Engine.Run(0.4f);
		Assert.InRange(mesh.text.Length, 1, 7);
		Assert.StartsWith(mesh.text, "Hi there");
		flow.EndFlow();
		Assert.Equal("Hi there", mesh.text);
		// SetText flows the new text in and is expected to finish within 1 s.
		flow.SetText("Bye");
		Engine.Run(1f);
		Assert.Equal("Bye", mesh.text);
		Assert.False(flow.IsRunning());
	}
}
