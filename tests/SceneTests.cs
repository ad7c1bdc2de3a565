/*
 * Weather, gamepad and scene-action tests that run on the shared scene fixture. The rain tests
 * start and stop rain with an optional fade length and sample the result partway through. At those
 * points they read an audio global parameter, a vignette image alpha, spawn rates and the pooled
 * drop sprites. The spawn area tests set spawn rates directly and count pooled drops. The gamepad
 * tests wrap a test device in an adapter and a manager and check button edges, attach and detach
 * events, and that stick input moves Takume. The remaining tests cover an exit's fade-then-load
 * and the values that scene actions report.
 */
using System.Linq;
using Fabric;
using InControl;
using TorvoLor.Adventure;
using TorvoLor.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class WeatherTests : SceneTests
{
	float RainParameter { get { return EventManager.Instance.globalParameters["Rain"]; } }
	float VignetteAlpha { get { return scene.weather.GetComponentInChildren<Image>().color.a; } }
	/// <summary>
	/// Covers every sprite renderer under the object pool container, so both drops and splashes are
	/// counted.
	/// </summary>
	SpriteRenderer[] Drops { get { return AdventureMain.Level.objectPoolContainer.GetComponentsInChildren<SpriteRenderer>(); } }

	[Fact]
	public void RainFadesInAndOutWithItsSoundAreaAndParameter()
	{
		scene.Command("StartRaining content=2");
		// One second into a 2 s fade, everything is near half: parameter about 0.5, vignette about
		// 0.3, and spawn target about 100 of 200.
		scene.Run(1);
		Assert.True(Active("Rain", AudioCenter));
		Assert.InRange(RainParameter, 0.45f, 0.55f);
		Assert.InRange(VignetteAlpha, 0.27f, 0.33f);
		Assert.InRange(scene.rain.spawnPerSecondTo, 90, 110);
		// At 2.1 s the fade is complete, with the start rate at 200 and the target alpha at 1.
		scene.Run(1.1f);
		Assert.Equal(200, scene.rain.spawnPerSecondFrom);
		Assert.Equal(1, scene.rain.alphaTo);
		Assert.NotEmpty(Drops);
		// Count finds exactly one stop sound in the captured output over the whole 1 s fade-out.
		Assert.Equal(1, Count(Output(() =>
		{
			scene.Command("StopRaining content=1");
			scene.Run(1.1f);
		}), "StopSound Rain"));
		Assert.False(scene.weather.hasWeather);
		Assert.Equal(0, scene.rain.spawnPerSecondTo);
		Assert.Equal(0, VignetteAlpha);
	}

	[Fact]
	public void RainWithoutFadeStartsAtOnceAndASceneLoadStopsIt()
	{
		scene.Command("StartRaining");
		// With no fade length, a single frame is enough to reach the full rate.
		scene.Run(GameScene.FrameTime);
		Assert.Equal(200, scene.rain.spawnPerSecondTo);
		// Loading another scene clears the weather and its sound.
		SceneManager.LoadScene("Forest");
		Assert.False(scene.weather.hasWeather || Active("Rain", AudioCenter));
		Assert.Equal(0, scene.rain.spawnPerSecondTo);
	}

	[Fact]
	public void SpawnAreaSpawnsFadesByHeightDestroysAndSpawnsDelayed()
	{
		// At 300 drops per second, 0.6 s yields about 180 drops, hence the range of 170 to 190.
		scene.rain.spawnPerSecondFrom = scene.rain.spawnPerSecondTo = 300;
		// A start alpha of 0 leaves drops near the bottom almost transparent, which is checked
		// below y = 1.
		scene.rain.alphaFrom = 0;
		scene.Run(0.6f);
		var drops = Drops.Where(d => d.name == "Drop(Clone)").ToList();
		Assert.InRange(drops.Count, 170, 190);
		Assert.All(drops, d => Assert.InRange(d.transform.position.y, 0, 6));
		Assert.True(drops.Where(d => d.transform.position.y < 1).All(d => d.color.a < 0.2f));
		Assert.Contains(Drops, d => d.name == "Splash(Clone)");
		scene.rain.spawnPerSecondFrom = scene.rain.spawnPerSecondTo = 0;
		// With spawning at zero, 5 s is long enough for every drop and splash to be removed.
		scene.Run(5);
		Assert.Empty(Drops);
	}

	[Fact]
	public void SpawnAreaWithCollisionCheckSpawnsOnlyInsideItsColliders()
	{
		var area = new GameObject("Puddles").AddComponent<SpawnArea>();
		// Two default-size colliders are centred at x = -4 and x = 4. With a box width of 1,
		// spawned drops must land 3.5 to 4.5 away from zero in x.
		area.gameObject.AddComponent<BoxCollider2D>().offset = new Vector2(-4, 0);
		area.gameObject.AddComponent<BoxCollider2D>().offset = new Vector2(4, 0);
		area.prefabs.Add(scene.rain.prefabs[0]);
		area.spawnPerSecondFrom = area.spawnPerSecondTo = 600;
		// checkForCollision is non-public, so it is set through reflection.
		typeof(SpawnArea).GetField("checkForCollision", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(area, true);
		scene.Run(0.5f);
		Assert.NotEmpty(Drops);
		Assert.All(Drops, d => Assert.InRange(System.Math.Abs(d.transform.position.x), 3.5f, 4.5f));
	}

	[Fact]
	public void SpawnAreaLevelEditorDataRoundTrips()
	{
		var json = (string)scene.Call("Rain", "GetCustomLevelEditorData", null);
		Assert.Equal("{\"collider2D\":{\"offset\":{\"x\":0,\"y\":0},\"size\":{\"x\":8,\"y\":6}},\"randomFrom\":0,\"randomTo\":0}", json);
		// Changing the width to 2 and randomTo to 5 shows that the height of 6 is kept and
		// randomTo sets spawnPerSecondTo.
		scene.Call("Rain", "ApplyCustomLevelEditorData", json.Replace("\"x\":8", "\"x\":2").Replace("\"randomTo\":0", "\"randomTo\":5"));
		Assert.Equal(new Vector2(2, 6), scene.rain.GetComponent<BoxCollider2D>().size);
		Assert.Equal(5, scene.rain.spawnPerSecondTo);
	}
}

public class GamepadAndSceneActionTests : SceneTests
{
	[Fact]
	public void AdapterReadsTheDevicesControls()
	{
		var adapter = new InControlAdapter(scene.device);
		scene.device.GetControl(InputControlType.DPadUp).UpdateWithState(true);
		scene.device.LeftBumper.UpdateWithState(true);
		scene.device.RightStick.UpdateWithAxes(0, -1);
		// Commit applies the staged states. DPad up also counts as the up direction, with vertical
		// equal to 1.
		scene.device.Commit();
		Assert.True(adapter.dpadUpWasPressed && adapter.upWasPressed && adapter.hasDirection && adapter.vertical == 1);
		Assert.True(adapter.leftBumperIsPressed && adapter.leftBumperWasPressed && adapter.anyButtonWasPressed && !adapter.rightTriggerIsPressed);
		Assert.Equal(new Vector2(0, -1), adapter.rightStickDirection);
		// The button is still held on this second update, so it reads as pressed but not newly
		// pressed.
		scene.device.LeftBumper.UpdateWithState(true);
		Assert.True(adapter.leftBumperIsPressed && !adapter.leftBumperWasPressed);
		scene.device.vibration = 1;
		adapter.StopVibration();
		Assert.Equal(0, scene.device.vibration);
		Assert.True(adapter.isAttached);
		InputManager.DetachDevice(scene.device);
		// An adapter built without a device is never attached.
		Assert.False(adapter.isAttached || new InControlAdapter(null).isAttached);
	}

	[Fact]
	public void ManagerReportsDevicesAndTheAttachedOneBecomesTheInput()
	{
		var manager = new InControlAdapterManager();
		manager.Init();
		IGamepadDevice attached = null, detached = null;
		manager.OnDeviceAttached += d => attached = d;
		manager.OnDeviceDetached += d => detached = d;
		// The detach and re-attach raise both events, and the detached wrapper carries the scene's
		// device.
		scene.Command("detach");
		scene.Command("attach");
		Assert.Same(scene.device, ((InControlAdapterManager.InControlAdapterDevice)detached).device);
		Assert.NotNull(manager.GetGamepadInput(attached));
		Assert.Null(manager.GetGamepadInput(null));
		// Stick input to the right moves Takume about 3 units in one second.
		scene.Command("stick 1 0");
		scene.Run(1);
		Assert.InRange(scene.takume.transform.position.x, 2.5f, 3.5f);
	}

	[Fact]
	public void ExitFadesOutThenLoadsTheNextPlaceOnce()
	{
		var loads = 0;
		SceneManager.sceneLoaded += (s, m) => loads++;
		// While the exit is disabled, standing at the door for 4 s loads nothing.
		scene.Find("Exit").GetComponent<UseAreaExit>().EnableOrDisableAction(false);
		scene.Command("TakumeWalkTo asset=door");
		scene.Run(4);
		Assert.Equal(0, loads);
		scene.Find("Exit").GetComponent<UseAreaExit>().EnableOrDisableAction(true);
		// After the exit is re-enabled, the fader is partway at 0.2 s, and the load happens only
		// once the fade ends.
		scene.Run(0.2f);
		Assert.Equal(0, loads);
		Assert.InRange(BaseUIManager.Instance.sceneFader.amplitude, 0.5f, 0.9f);
		scene.Run(1);
		Assert.Equal(1, loads);
		Assert.Equal("Forest", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void SceneActionsGiveTheirOffsetsAndTheGroundItsAlpha()
	{
		// get_textOffset is the property getter, called by its name.
		Assert.Equal(70f, scene.Call("Exit", "get_textOffset", null));
		Assert.Equal(76.5f, scene.Call("Talk", "get_textOffset", null));
		var ground = scene.Find("Ground").GetComponent<SpriteRenderer>();
		// Sampling 60 frames catches the ground's alpha swinging between about 0.11 and 0.39.
		var alphas = Enumerable.Range(0, 60).Select(i => { scene.Run(GameScene.FrameTime); return ground.color.a; }).ToList();
		Assert.InRange(alphas.Min(), 0.1f, 0.12f);
		Assert.InRange(alphas.Max(), 0.38f, 0.4f);
	}

	[Fact]
	public void CreditsOpenTheWebsite()
	{
		// The captured output holds the message logged when the credits open the given address.
		Assert.Contains("Opening https://example.org", Output(() => scene.Call("Credits", "OpenWebsite", "https://example.org")));
	}
}
