/*
 * Tests audio playback in a game scene built afresh for each test, since xUnit creates one test
 * class instance per test and the scene is built in a field initializer. The assertions read
 * process-wide state, namely the static audio managers, the event manager's active events and the
 * engine's object and coroutine lists, and the console text that Output captures by swapping
 * Console.Out. Because that state is shared, the assembly attribute turns off parallel test runs.
 * Level changes go through SceneManager.LoadScene, which raises sceneLoaded listeners before it
 * returns, so their effects can be asserted on the very next line.
 */
using System;
using System.IO;
using System.Linq;
using Fabric;
using TorvoLor.Adventure;
using TorvoLor.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The scene the start builds serves as the fixture; each test builds it anew.
public abstract class SceneTests
{
	protected readonly GameScene scene = GameScene.Build();

	/// <summary>
	/// Matches the asset name exactly; First throws when no asset has the name, and the cast throws
	/// when the asset has another type, so a renamed or retyped asset fails at lookup.
	/// </summary>
	protected T Asset<T>(string name) where T : UnityEngine.Object { return (T)scene.assets.First(a => a.name == name); }
	protected GameObject Camera { get { return BasePlayerView.firstPlayerView.camera; } }
	protected GameObject AudioCenter { get { return BasePlayerView.firstPlayerView.audioStandardCenter.gameObject; } }

	protected static bool Active(string eventName, GameObject target) { return EventManager.Instance.IsEventActive(eventName, target); }

	// What the action prints.
	protected static string Output(Action action)
	{
		var previous = Console.Out;
		var writer = new StringWriter();
		Console.SetOut(writer);
		// The finally puts the previous writer back even when the action throws, so later output
		// does not keep going into this buffer.
		try { action(); }
		finally { Console.SetOut(previous); }
		return writer.ToString();
	}

	/// <summary>
	/// Counts non-overlapping occurrences: "PlaySound A PlaySound B" split on "PlaySound" gives
	/// three pieces, so 2; text without the part gives one piece, so 0.
	/// </summary>
	protected static int Count(string text, string part) { return text.Split(part).Length - 1; }
}

public class AudioTests : SceneTests
{
	[Fact]
	public void StartSetsUpMainWithItsAudioManagerAndGamepad()
	{
		Assert.Same(scene.main, AdventureMain.Instance);
		Assert.Same(scene.main.GetComponentInChildren<AudioManager>(), Main.AudioManager);
		Assert.Same(Main.AudioManager, MainBase.BaseAudioManager);
		Assert.IsType<InControlAdapter>(scene.main.gamepadInput);
		// Time.time only grows through Engine.Step, so a positive value shows that building the
		// scene ran at least one frame.
		Assert.True(Time.time > 0);
	}

	[Fact]
	public void PlayOnObjectPostsFabricLoopsAndClassicAssets()
	{
		var takume = scene.takume.gameObject;
		var footstep = Main.AudioManager.Play(Asset<FabricAudioAsset>("footstep"), takume);
		Assert.True(footstep.isPlaying && !footstep.isLoop && Active("SFX/footstep", takume));
		Assert.True(Main.AudioManager.Play(Asset<FabricAudioAsset>("rain"), takume).isLoop);
		Assert.True(Active("Rain", takume));
		Assert.Matches("Playing clip step[123] at volume 1", Output(() => Main.AudioManager.Play(Asset<ClassicAudioAsset>("steps"), takume)));
		Assert.Null(Main.AudioManager.Play(Asset<FabricAudioAsset>("silent"), takume));
	}

	[Fact]
	public void PlayWithoutObjectPostsOnTheAudioCentre()
	{
		Main.AudioManager.Play(Asset<FabricAudioAsset>("footstep"), new Vector2(5, 5));
		Assert.True(Active("SFX/footstep", AudioCenter));
		MainBase.BaseAudioManager.Play(Asset<FabricAudioAsset>("stop"));
		Assert.True(Active("SFX/stop", AudioCenter));
		// The cast sends the null to the Play overload that takes an ITarget2D.
		Assert.Null(Main.AudioManager.Play(Asset<FabricAudioAsset>("silent"), (ITarget2D)null));
	}

	[Fact]
	public void StoppedSoundPostsStopOnceFinishesAndIsDropped()
	{
		var manager = new FabricPlaybackManager();
		var sound = manager.Play(Asset<FabricAudioAsset>("rain"));
		var finished = 0;
		sound.soundFinished += s => finished++;
		manager.Update();
		Assert.Equal(0, finished);
		// Two Stop calls must print the stop line only once.
		Assert.Equal(1, Count(Output(() => { sound.Stop(); sound.Stop(); }), "StopSound Rain"));
		Assert.False(sound.isPlaying);
		// After the stop, two updates must raise soundFinished exactly once, not once per update.
		manager.Update();
		manager.Update();
		Assert.Equal(1, finished);
	}

	[Fact]
	public void SoundMarkedStopAtLevelEndStopsWhenTheNextLevelLoads()
	{
		var sound = Main.AudioManager.Play(Asset<FabricAudioAsset>("birds"), scene.takume.gameObject);
		SceneManager.LoadScene("Forest");
		Assert.False(sound.isPlaying);
		Assert.False(Active("Ambience/birds", scene.takume.gameObject));
	}

	[Fact]
	public void LevelMusicPlaysOnTheCameraAndIsReplacedAndStopped()
	{
		var fader = UnityEngine.Object.FindObjectsOfType<FabricSoundFader>().Single();
		Assert.True(fader.IsPlaying && Active("Music/level", Camera));
		BaseLevelControllerWithCharacters.Instance.music = Asset<FabricAudioAsset>("wind");
		var output = Output(() => SceneManager.LoadScene("Forest"));
		Assert.Contains("PlaySound Music/sting", output);
		Assert.Equal(1, Count(output, "StopSound Music/level"));
		// The implicit bool of a destroyed Object is false, so this shows the load destroyed the
		// old fader.
		Assert.False(fader);
		var next = UnityEngine.Object.FindObjectsOfType<FabricSoundFader>().Single();
		Assert.True(Active("Ambience/wind", Camera));
		// SetActive(false) sends OnDisable through the object and its active children, which must
		// stop the music.
		next.gameObject.SetActive(false);
		Assert.False(next.IsPlaying || Active("Ambience/wind", Camera));
		// Stopping a second time after the disable must post nothing more.
		Assert.DoesNotContain("Fabric", Output(() => next.Stop()));
	}

	[Fact]
	public void AdvanceMusicPostsTheMusicAgainOnlyForFabricMusic()
	{
		Assert.Contains("PlaySound Music/level on Camera", Output(() => scene.Command("AdvanceMusic")));
		BaseLevelControllerWithCharacters.Instance.music = Asset<ClassicAudioAsset>("steps");
		SceneManager.LoadScene("Forest");
		Assert.DoesNotContain("PlaySound", Output(() => scene.Command("AdvanceMusic")));
	}

	[Fact]
	public void FabricEventBecomesAListenerOnlyWithAnAsset()
	{
		var wind = scene.Find("WindEvent");
		Assert.Null(wind.GetComponent<FabricEvent>());
		Assert.Equal("Ambience/wind", wind.GetComponent<EventListener>()._eventName);
		Assert.NotNull(scene.Find("EmptyEvent").GetComponent<FabricEvent>());
	}

	[Fact]
	public void EmitterPlaysHidesShowsAndSavesItsAsset()
	{
		var emitter = scene.Find("Emitter");
		Assert.True(Active("Ambience/wind", emitter));
		scene.Call("Emitter", "Hide", null);
		Assert.False(Active("Ambience/wind", emitter));
		Assert.Equal("{\"audioAssetId\":\"wind\"}", scene.Call("Emitter", "GetCustomLevelEditorData", null));
		scene.Call("Emitter", "ApplyCustomLevelEditorData", "{\"audioAssetId\":\"birds\"}");
		scene.Call("Emitter", "Show", null);
		Assert.True(Active("Ambience/birds", emitter));
		scene.Call("Emitter", "Hide", null);
		// An asset id of none must make the next Show post nothing.
		scene.Call("Emitter", "ApplyCustomLevelEditorData", "{\"audioAssetId\":\"none\"}");
		Assert.DoesNotContain("Fabric", Output(() => scene.Call("Emitter", "Show", null)));
	}

	[Fact]
	public void WalkingCharactersPlayFootstepsAndTheStoppedSound()
	{
		var output = Output(() =>
		{
			scene.Command("TakumeWalkToAndWait asset=wp1");
			scene.Command("WalkTo asset=npc second=wp2");
			scene.Run(1);
		});
		Assert.True(Count(output, "PlaySound SFX/footstep on Takume") >= 3);
		Assert.Equal(1, Count(output, "PlaySound SFX/stop on Takume"));
		Assert.Matches("Playing clip step[123]", output);
	}

	[Fact]
	public void MouseClickPostsTheMenuEvent()
	{
		// The press must post the menu event on the TestingFabric object.
		scene.Press("mouse");
		Assert.True(Active("SFX/menu/nav", scene.Find("TestingFabric")));
	}
}
