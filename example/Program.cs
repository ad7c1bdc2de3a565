// The start: does the host's part for the game scripts. It builds in code the scene that the game loads,
// runs its frames and plays the command file named on the command line, one command a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Fabric;
using InControl;
using TorvoLor.Adventure;
using TorvoLor.AdventureCore;
using TorvoLor.Framework;
using TorvoLor.StoryCrafter;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// Builds the scene once, then hands each line of the file named by the first argument to
// GameScene.Command, in file order, after echoing it with "> " in front. Lines are trimmed before
// they are filtered, so blank lines and lines starting with '#' are skipped even when indented.
// Time only moves through Engine.Step in fixed FrameTime steps, so each command sees the scene
// just as the one before it left it. Command words either drive the frames, the gamepad and
// reflection calls on components, or name a story action that is played to its end.
var scene = GameScene.Build();
foreach (var line in File.ReadLines(args[0]).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith('#')))
{
	Console.WriteLine("> " + line);
	scene.Command(line);
}

public class GameScene
{
	/// <summary>
	/// One frame is 1/30 s, about 0.0333; Build, Run, PlayNode and Press all step by exactly this.
	/// </summary>
	public const float FrameTime = 1 / 30f;

	public Main main;
	public Character takume, npc, guard;
	public Conversation conversation;
	public WeatherSimulation weather;
	public SpawnArea rain;
	public InputDevice device;
	/// <summary>
	/// Every ScriptableObject made by Asset, in order of creation; FindAsset searches it by name
	/// before the scene, and the AudioManager gets the audio ones from it.
	/// </summary>
	public readonly List<Object> assets = new List<Object>();
	/// <summary>
	/// The last scene built, kept so that the next Build can detach its gamepad.
	/// </summary>
	static GameScene _current;
	StoryPlayer _storyPlayer;
	Transform _root;

	// Builds the scene under an inactive root and then wakes it, as a scene load does, and runs its
	// first frame; the scene before it and its gamepad are gone.
	public static GameScene Build()
	{
		Engine.Reset();
		// InputManager keeps its devices in a static list, so the old scene's device is detached
		// before Create attaches the new one.
		if (_current != null)
			InputManager.DetachDevice(_current.device);
		var scene = _current = new GameScene();
		scene.Create();
		scene._root.gameObject.SetActive(true);
		Engine.Step(FrameTime);
		return scene;
	}

	void Create()
	{
		_root = new GameObject("Scene").transform;
		// Add puts every new object without a given parent under this root, so all the fields
		// below are set before Build activates it.
		_root.gameObject.SetActive(false);

		var music = Sound("music", "Music/level");
		// Set walks up the type's base classes, so the private field is found even when a base
		// class declares it.
		Set(music, "_postAudio", Sound("sting", "Music/sting"));
		var rainSound = Sound("rain", "Rain", true);
		var footstep = Sound("footstep", "SFX/footstep");
		var stop = Sound("stop", "SFX/stop");
		Sound("action", "SFX/action");
		var wind = Sound("wind", "Ambience/wind", true);
		var birds = Sound("birds", "Ambience/birds", true);
		Set(birds, "_stopAtLevelEnd", true);
		Sound("silent", "");
		// A ClassicAudioAsset with three clips and no Fabric event, given to the npc as its
		// footstep, unlike Takume's Fabric footstep.
		var steps = Asset<ClassicAudioAsset>("steps");
		steps.uniqueId = "steps";
		steps.clips.AddRange(new[] { "step1", "step2", "step3" }.Select(name => new AudioClip { name = name }));

		var fabric = Add<EventManager>("Fabric");
		// In the Fabric stub, a length above 0 keeps a posted event active until Time.time plus
		// that length, so a footstep posted at t lasts until t + 0.2. A length of 0 lasts until it
		// is stopped. "Ambience/wind" and "Ambience/birds" have no listener, so posting them
		// returns false and they never show as playing.
		foreach (var (eventName, length) in new[] { ("Music/level", 0f), ("Music/sting", 2), ("Rain", 0), ("SFX/footstep", 0.2f), ("SFX/stop", 0.3f), ("SFX/action", 0.5f), ("SFX/menu/nav", 0.2f) })
		{
			var listener = Add<EventListener>("Listener " + eventName, fabric.transform);
			listener._eventName = eventName;
			listener.length = length;
		}
		Add<FabricEvent>("WindEvent", fabric.transform).asset = wind;
		Add<FabricEvent>("BirdsEvent", fabric.transform).asset = birds;
		Add<FabricEvent>("EmptyEvent", fabric.transform);

		var view = Add<BasePlayerView>("PlayerView");
		view.cameraController = Add<CameraSmoothFollow2D>("Camera", view.transform);
		view.camera = view.cameraController.gameObject;
		view.audioStandardCenter = new GameObject("AudioCenter").transform;
		view.audioStandardCenter.parent = view.transform;
		weather = Add<WeatherSimulation>("Weather", view.transform);
		view.weather = weather;
		// The vignette is the Image under Weather that State reads back with
		// GetComponentInChildren<Image>.
		Set(weather, "_weatherVignette", Add<Image>("Vignette", weather.transform));
		Set(weather, "_maxWeatherColor", new Color(0.2f, 0.2f, 0.3f, 0.6f));
		Set(weather, "_rainSound", rainSound);

		var level = Add<BaseLevelControllerWithCharacters>("Level");
		// Walker2D.Spawn copies characters into this pool, and State counts the SpriteRenderers
		// under it as drops.
		level.objectPoolContainer = new GameObject("Pool").transform;
		level.objectPoolContainer.parent = level.transform;
		level.music = music;
		Add<BaseUIManager>("UI");
		conversation = Add<Conversation>("Conversation");
		_storyPlayer = new StoryPlayer { parentBehaviour = conversation };

		// Each event's name must parse as a Framework.AnimationEvent value. The looping 0.5 s walk
		// clip passes StepSound twice a cycle, at 0.1 and at 0.35.
		var walk = Clip("walk", 0.5f, (0.1f, "StepSound"), (0.35f, "StepSound"));
		var wave = Clip("wave", 1, (0.5f, "ActionSound"));
		takume = AddCharacter("Takume", "takume", new Vector2(0, 0), walk, wave);
		takume.footstepSound = footstep;
		takume.stoppedWalkingSound = stop;
		npc = AddCharacter("Npc", "npc", new Vector2(4, 2), walk, wave);
		npc.footstepSound = steps;
		// Walker2D.Update returns at once while isFrozen, so a walk target given to the npc waits
		// until UnFreeze.
		npc.GetComponent<Walker2D>().isFrozen = true;
		// No object is named "Talk" yet, so it is made under the npc, where Call on "Npc" finds it
		// through GetComponentsInChildren.
		Add<UseSceneActionExtended>("Talk", npc.transform);
		guard = AddCharacter("Guard", "guard", new Vector2(0, 0), walk, wave);
		// Find and State include inactive objects, so the guard can still be reached by name or by
		// "guard".
		guard.gameObject.SetActive(false);
		Asset<Speaker>("NpcSpeaker");
		foreach (var (id, x, y) in new[] { ("wp1", 3f, 0f), ("wp2", -2, 1), ("door", 10, 0) })
		{
			var waypoint = Add<Waypoint>(id);
			// The id equals the object's name, so Find and FindAsset resolve a waypoint either
			// way.
			waypoint.uniqueId = id;
			waypoint.transform.position = new Vector2(x, y);
		}

		rain = Add<SpawnArea>("Rain");
		rain.transform.position = new Vector2(0, 3);
		// Add looks objects up by name, so this collider goes onto the SpawnArea's own "Rain"
		// object instead of a new one; "Exit" and "Ground" below work the same way.
		Add<BoxCollider2D>("Rain").size = new Vector2(8, 6);
		rain.prefabs.Add(new GameObject("Drop"));
		rain.delayedSpawn.Add(new GameObject("Splash"));
		rain.prefabs[0].AddComponent<SpriteRenderer>();
		rain.delayedSpawn[0].AddComponent<SpriteRenderer>();
		rain.spawnPerSecondFrom = rain.spawnPerSecondTo = 0;

		Set(Add<AudioEmitter>("Emitter"), "_audioAsset", wind);
		var exit = Add<UseAreaExit>("Exit");
		exit.otherPlace = "Forest";
		exit.transform.position = new Vector2(10, 0);
		// BaseUseAreaExit checks each frame whether the player's position lies inside this
		// collider. The "door" waypoint sits at the same x of 10.
		Add<BoxCollider2D>("Exit").size = new Vector2(1, 4);
		Add<UsableFocusGroundAreas>("Ground");
		Add<SpriteRenderer>("Ground");
		Add<Credits>("Credits");
		Add<TestingFabric>("TestingFabric");

		device = new InputDevice();
		// The device is attached before Main exists. InputManager.ActiveDevice gives the device
		// attached last.
		InputManager.AttachDevice(device);
		main = Add<Main>("Main");
		// Made under Main, where MainBase.Init looks for the audio manager among its children.
		Add<AudioManager>("AudioManager", main.transform).assets.AddRange(assets.OfType<AudioAsset>());
		main.firstPlayer.playerCharacter = takume;
	}

	T Asset<T>(string name) where T : ScriptableObject, new()
	{
		var asset = new T { name = name };
		assets.Add(asset);
		return asset;
	}

	FabricAudioAsset Sound(string name, string eventName, bool isLooping = false)
	{
		var sound = Asset<FabricAudioAsset>(name);
		(sound.uniqueId, sound.eventName, sound.isLooping) = (name, eventName, isLooping);
		return sound;
	}

	Character AddCharacter(string name, string id, Vector2 position, params AnimationClip[] clips)
	{
		var character = Add<Character>(name);
		character.gameObject.AddComponent<Walker2D>();
		character.uniqueId = id;
		character.transform.position = position;
		character.clips.AddRange(clips);
		character.template = Asset<AdventureCharacterTemplate>(name + "Template");
		return character;
	}

	static AnimationClip Clip(string name, float length, params (float time, string name)[] events)
	{
		return new AnimationClip { name = name, length = length, events = events.Select(e => new UnityEngine.AnimationEvent { time = e.time, stringParameter = e.name }).ToArray() };
	}

	// The component on the named object, which is made under the parent (the scene root by default) when new.
	T Add<T>(string name, Transform parent = null) where T : Component, new()
	{
		// The lookup includes inactive objects and takes the first name match, so a name already
		// in use gets one more component on that object.
		var go = Object.FindObjectsOfType<Transform>(true).FirstOrDefault(t => t.name == name)?.gameObject ?? new GameObject(name);
		// An object found with a parent keeps it; only one with no parent goes under the given
		// parent, or under the root.
		go.transform.parent ??= parent ?? _root;
		return go.AddComponent<T>();
	}

	// Sets a private serialized field, as Unity's loader does.
	static void Set(object target, string field, object value)
	{
		// Each class level is searched only for its own fields. A name found on no level is
		// ignored silently, and one declared on several levels is set on each.
		for (var type = target.GetType(); type != null; type = type.BaseType)
			type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)?.SetValue(target, value);
	}

	// A scene object, inactive ones too, by name or unique id.
	public GameObject Find(string id) { return Object.FindObjectsOfType<Transform>(true).FirstOrDefault(t => t.name == id || t.GetComponent<LevelObject>()?.uniqueId == id)?.gameObject; }
	// An asset by name, else a scene object by unique id; null when there is none.
	Object FindAsset(string id) { return assets.FirstOrDefault(a => a.name == id) ?? (Object)Find(id)?.GetComponent<LevelObject>(); }

	public void Run(float seconds)
	{
		// The half-frame margin rounds to whole frames: "wait 0.1" stops at 0.0833 and steps at 0,
		// 0.0333 and 0.0667, three frames. "wait 0" steps none.
		for (var time = 0f; time < seconds - FrameTime / 2; time += FrameTime)
			Engine.Step(FrameTime);
	}

	public void Command(string line)
	{
		// Words are split on single spaces, so two spaces in a row give an empty word.
		var words = line.Split(' ');
		switch (words[0])
		{
			case "wait":
				Run(float.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			case "call":
				// Everything after the method name is joined back into one argument, spaces
				// included.
				Call(words[1], words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null);
				break;
			case "press":
				Press(words[1]);
				break;
			case "stick":
				// The stick keeps this value until the next stick command, and no frame runs here.
				// Commit makes the Direction follow a non-zero left stick, and the d-pad when it
				// is back at 0 0.
				device.LeftStick.UpdateWithAxes(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
				device.Commit();
				break;
			case "detach":
				InputManager.DetachDevice(device);
				break;
			case "attach":
				InputManager.AttachDevice(device);
				break;
			case "state":
				State();
				break;
			default:
				PlayNode(words);
				break;
		}
	}

	// Plays the node through the conversation's story player, and runs frames until it is done.
	void PlayNode(string[] words)
	{
		// The first type in Main's assembly whose simple name matches and that implements
		// IStoryCrafterAction.
		var type = typeof(Main).Assembly.GetTypes().FirstOrDefault(t => t.Name == words[0] && typeof(IStoryCrafterAction).IsAssignableFrom(t));
		if (type == null)
		{
			Console.WriteLine("Unknown command: " + words[0]);
			return;
		}
		var item = new StoryItem { actionType = type };
		// Splitting at the first '=' only keeps any later '=' in the value. Keys not listed below
		// are ignored, and toggle reads no value.
		foreach (var field in words.Skip(1).Select(w => w.Split('=', 2)))
		{
			if (field[0] == "asset")
				(item.asset, item.assetId) = (FindAsset(field[1]), field[1]);
			else if (field[0] == "second")
				(item.secondAsset, item.secondAssetId) = (FindAsset(field[1]), field[1]);
			else if (field[0] == "key")
				item.key = field[1];
			else if (field[0] == "content")
				item.content = field[1];
			else if (field[0] == "toggle")
				item.toggle = true;
		}
		var routine = conversation.StartCoroutine(_storyPlayer.Play(item));
		// At most 3600 frames, 120 seconds; a story still running then is left going while the
		// next command runs.
		for (var frame = 0; frame < 3600 && !routine.isDone; frame++)
			Engine.Step(FrameTime);
	}

	// Calls a public method of a component on the object, as a UI button's event would, and prints what it returns.
	public object Call(string name, string methodName, string argument)
	{
		// An unknown name gives an empty array, and the loop ends in the "No method" message.
		foreach (var component in Find(name)?.GetComponentsInChildren<Component>() ?? new Component[0])
		{
			// The first public method with that name and with no parameter, or one when there is
			// an argument. The argument is always passed as a string.
			var method = component.GetType().GetMethods().FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == (argument == null ? 0 : 1));
			if (method == null)
				continue;
			var result = method.Invoke(component, argument == null ? null : new object[] { argument });
			Console.WriteLine(name + "." + methodName + " -> " + result);
			return result;
		}
		Console.WriteLine("No method " + methodName + " on " + name);
		return null;
	}

	// Holds a gamepad control, or the mouse button, for one frame.
	public void Press(string control)
	{
		// "mouse" uses no gamepad control and sets the mouse button to 0 for the frame. Any other
		// word must be an exact InputControlType name, such as Action1 or DPadUp.
		var button = control == "mouse" ? null : device.GetControl(Enum.Parse<InputControlType>(control));
		Input.mouseButtonDown = button == null ? 0 : -1;
		// UpdateWithState gives WasPressed only in the frame the control goes down. Releasing it
		// after the step means the press lasts exactly one frame, including in the Direction that
		// Commit recomputes.
		button?.UpdateWithState(true);
		device.Commit();
		Engine.Step(FrameTime);
		Input.mouseButtonDown = -1;
		button?.UpdateWithState(false);
		device.Commit();
	}

	void State()
	{
		foreach (var character in Object.FindObjectsOfType<Character>(true))
			Console.WriteLine($"{character.name} {character.uniqueId} at {(Vector2)character.transform.position} facing {character.lookDirection} alpha {character.alpha:0.##} {(character.gameObject.activeInHierarchy ? "active" : "inactive")}");
		// The parameter reads 0 when nothing has set "Rain" yet.
		EventManager.Instance.globalParameters.TryGetValue("Rain", out var rainParameter);
		var vignette = weather.GetComponentInChildren<Image>().color;
		Console.WriteLine($"weather {(weather.hasWeather ? "rain" : "none")} vignette alpha {vignette.a:0.###} Rain parameter {rainParameter:0.###}");
		Console.WriteLine($"rain area {rain.spawnPerSecondFrom:0.#}-{rain.spawnPerSecondTo:0.#} a second, alpha {rain.alphaFrom:0.##}-{rain.alphaTo:0.##}, {BaseLevelControllerWithCharacters.Instance.objectPoolContainer.GetComponentsInChildren<SpriteRenderer>().Length} drops");
		// Only events whose end time is still ahead are listed; expired entries stay in the list
		// but are not printed.
		Console.WriteLine("sounds playing: " + string.Join(", ", EventManager.Instance.activeEvents.Where(e => e.endTime > Time.time)));
		Console.WriteLine("music: " + string.Join(", ", Object.FindObjectsOfType<FabricSoundFader>().Select(f => f + (f.IsPlaying ? " playing" : " stopped"))));
		Console.WriteLine($"scene fader {BaseUIManager.Instance.sceneFader.amplitude:0.##}, scene {SceneManager.GetActiveScene().name}");
	}
}
