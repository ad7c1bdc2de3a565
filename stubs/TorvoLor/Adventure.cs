// Small working replacement for the maker's framework: the adventure's main object, level, characters and scene actions.
using System;
using System.Collections.Generic;
using System.Linq;
using TorvoLor.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TorvoLor.Adventure
{
	public class Player
	{
		public BaseCharacter playerCharacter;
	}

	public class PlayerInterfaces
	{
		public BasePlayerView first { get { return BasePlayerView.firstPlayerView; } }
	}

	// The main object serves as its own player controller and level manager.
	public abstract class AdventureMain : MainBase
	{
		public static AdventureMain Instance;
		public static BaseLevelControllerWithCharacters Level { get { return BaseLevelControllerWithCharacters.Instance; } }
		public static AdventureMain PlayerController { get { return Instance; } }
		public static AdventureMain LevelManager { get { return Instance; } }

		public Player firstPlayer = new Player();
		public readonly PlayerInterfaces playerInterfaces = new PlayerInterfaces();

		void Awake()
		{
			Instance = this;
			Init();
		}

		// The weather starts with the camera controller; the level's data loads now and on each scene load.
		void Start()
		{
			var view = playerInterfaces.first;
			view.weather.Init(view.cameraController);
			SceneManager.sceneLoaded += (scene, mode) => LoadLevelData();
			LoadLevelData();
		}

		// The player walks where the gamepad points.
		void Update()
		{
			var character = firstPlayer.playerCharacter;
			if (gamepadInput != null && gamepadInput.hasDirection && character)
				character.CommandWalk((Vector2)character.transform.position + new Vector2(gamepadInput.horizontal, gamepadInput.vertical));
		}

		protected virtual void LoadLevelData()
		{
			BaseAudioManager.PlayMusic(Level.music);
		}

		public void LoadNextLevel(string place)
		{
			SceneManager.LoadScene(place);
		}
	}

	public abstract class LevelObject : MonoBehaviour
	{
		public string uniqueId;
	}

	public class Waypoint : LevelObject
	{
		public Vector2 position2D { get { return transform.position; } }
	}

	public class BaseLevelControllerWithCharacters : MonoBehaviour
	{
		public static BaseLevelControllerWithCharacters Instance;

		public Transform objectPoolContainer;
		public AudioAsset music;

		void Awake()
		{
			Instance = this;
		}

		public BaseCharacter[] GetAllCharacters(Func<BaseCharacter, bool> predicate) { return FindObjectsOfType<BaseCharacter>().Where(predicate).ToArray(); }
		public T GetObject<T>(string id) where T : LevelObject { return FindObjectsOfType<T>().FirstOrDefault(o => o.uniqueId == id); }
		public BaseCharacter GetCharacter(string id) { return GetObject<BaseCharacter>(id); }

		// An active copy of the character in the object pool, at the position and with the id.
		public BaseCharacter Spawn(BaseCharacter character, Vector2 position, string id)
		{
			var copy = Instantiate(character.gameObject, objectPoolContainer).GetComponent<BaseCharacter>();
			copy.transform.position = position;
			copy.uniqueId = id;
			copy.gameObject.SetActive(true);
			return copy;
		}
	}

	public enum LookDirectionDiagonal
	{
		None,
		Up,
		UpRight,
		Right,
		DownRight,
		Down,
		DownLeft,
		Left,
		UpLeft
	}

	public class Walker2D : MonoBehaviour
	{
		public enum MovementState
		{
			Still,
			Walking
		}

		public float speed = 3;
		public bool isFrozen;
		Vector2? _target;
		MovementState _state;

		public event Action startedOrStoppedMoving;
		public event Action<MovementState> movementStateChanged;

		public bool isMoving { get { return _state == MovementState.Walking; } }

		public void UnFreeze() { isFrozen = false; }
		public void MoveTo(Vector2 target) { _target = target; }

		public void StopMovement()
		{
			_target = null;
			SetState(MovementState.Still);
		}

		// Moves toward the target at its speed, unless frozen, and comes to rest there.
		void Update()
		{
			if (_target == null || isFrozen)
				return;
			SetState(MovementState.Walking);
			transform.position = Vector2.MoveTowards(transform.position, _target.Value, speed * Time.deltaTime);
			if ((Vector2)transform.position == _target.Value)
				StopMovement();
		}

		void SetState(MovementState state)
		{
			if (state == _state)
				return;
			_state = state;
			startedOrStoppedMoving?.Invoke();
			movementStateChanged?.Invoke(state);
		}
	}

	// An action a character runs in turn with others; it lasts until the time it waits for is over.
	public abstract class CharacterTimedAction
	{
		protected float _time;
		internal float endTime;

		public abstract bool blocksLooking { get; }
		public abstract bool shouldShowWeapon { get; }
		public abstract bool shouldShowWeaponTargeting { get; }
		public abstract bool canBeCancelled { get; }
		public abstract void OnStart();

		protected void Wait(float time) { endTime = Time.time + time; }
	}

	// The character serves as its own command unit, look state and animation controller.
	public class BaseCharacter : LevelObject, ITarget2D
	{
		const string WalkAnimation = "walk";

		public List<AnimationClip> clips = new List<AnimationClip>();
		public LookDirectionDiagonal lookDirection = LookDirectionDiagonal.Down;
		public float alpha = 1;
		protected Walker2D _walker;
		Queue<CharacterTimedAction> _actions;
		CharacterTimedAction _action;
		AnimationClip _clip;
		float _clipTime, _fadeDuration;
		bool _loop, _disableAfterFade;

		public event Action becomesInvalid;

		public Walker2D walker { get { return _walker; } }
		public BaseCharacter commandUnit { get { return this; } }
		public BaseCharacter lookState { get { return this; } }
		public BaseCharacter animationController { get { return this; } }

		void Awake()
		{
			_walker = GetComponent<Walker2D>();
			_actions = new Queue<CharacterTimedAction>();
		}

		protected virtual void Start()
		{
			if (_walker)
				_walker.movementStateChanged += WalkerMovementStateChanged;
		}

		void WalkerMovementStateChanged(Walker2D.MovementState state)
		{
			if (state == Walker2D.MovementState.Walking)
				PlayAnimation(WalkAnimation, true);
			else if (_clip && _clip.name == WalkAnimation)
				_clip = null;
		}

		void OnDisable()
		{
			becomesInvalid?.Invoke();
		}

		void Update()
		{
			if (_action != null && Time.time >= _action.endTime)
			{
				_action = null;
				_clip = null;
				StartNextAction();
			}
			UpdateAnimation();
			if (_fadeDuration > 0)
			{
				alpha = Mathf.MoveTowards(alpha, 0, Time.deltaTime / _fadeDuration);
				if (alpha <= 0 && _disableAfterFade)
					gameObject.SetActive(false);
			}
		}

		public void AddAction(CharacterTimedAction action)
		{
			_actions.Enqueue(action);
			if (_action == null)
				StartNextAction();
		}

		void StartNextAction()
		{
			if (_actions.Count == 0)
				return;
			_action = _actions.Dequeue();
			_action.endTime = Time.time;
			_action.OnStart();
		}

		public void CommandWalk(Vector2 position) { _walker.MoveTo(position); }

		// Stops walking, and the running action when it can be cancelled or the stop is forced.
		public void StopCommands(bool force)
		{
			if (_walker)
				_walker.StopMovement();
			if (_action != null && (force || _action.canBeCancelled))
			{
				_action = null;
				_clip = null;
				_actions.Clear();
			}
		}

		// None, or an action that blocks looking, leaves the facing as it is.
		public void LookInDirection(LookDirectionDiagonal direction)
		{
			if (direction != LookDirectionDiagonal.None && (_action == null || !_action.blocksLooking))
				lookDirection = direction;
		}

		public float GetAnimationLength(string animationName)
		{
			var clip = clips.Find(c => c.name == animationName);
			return clip ? clip.length : 0;
		}

		public void PlayAnimation(string animationName, bool loop)
		{
			_clip = clips.Find(c => c.name == animationName);
			_clipTime = 0;
			_loop = loop;
		}

		// Advances the clip and hands each event it passes to HandleAnimationEvent.
		void UpdateAnimation()
		{
			var clip = _clip;
			if (!clip)
				return;
			var from = _clipTime;
			_clipTime += Time.deltaTime;
			foreach (var animationEvent in clip.events)
				if (animationEvent.time >= from && animationEvent.time < _clipTime || _loop && animationEvent.time < _clipTime - clip.length)
					HandleAnimationEvent(Enum.Parse<Framework.AnimationEvent>(animationEvent.stringParameter));
			if (_clipTime >= clip.length && _clip == clip)
			{
				_clipTime -= clip.length;
				if (!_loop)
					_clip = null;
			}
		}

		public void FadeOut(float duration) { _fadeDuration = duration; }

		public void FadeOutAndDisableAfterwards()
		{
			FadeOut(0.3f);
			_disableAfterFade = true;
		}

		public virtual bool HandleAnimationEvent(Framework.AnimationEvent animationEvent) { return false; }
	}

	public class AdventureCharacterTemplate : ScriptableObject
	{
	}

	public class AdventureCharacter : BaseCharacter
	{
		public AdventureCharacterTemplate template;
	}

	public class Speaker : ScriptableObject
	{
	}

	public enum ConversationMemberTarget
	{
		Player,
		Member1,
		Member2,
		Member3
	}

	public class Conversation : MonoBehaviour
	{
		readonly List<string> _memberIds = new List<string>();

		// The player, or the character that joined in that place.
		public BaseCharacter Get(ConversationMemberTarget target)
		{
			if (target == ConversationMemberTarget.Player)
				return AdventureMain.PlayerController.firstPlayer.playerCharacter;
			var index = (int)target - 1;
			return index < _memberIds.Count ? AdventureMain.Level.GetCharacter(_memberIds[index]) : null;
		}

		public void Join(string id, Speaker speaker)
		{
			_memberIds.Add(id);
		}
	}

	public class PossibleSceneAction : MonoBehaviour
	{
		public void EnableOrDisableAction(bool enable) { enabled = enable; }
	}

	public abstract class UseSceneAction : PossibleSceneAction
	{
		// How far above the object its label stands.
		public abstract float textOffset { get; }
	}

	// An exit: the player character entering its collider while it is enabled leaves for the other place.
	public abstract class BaseUseAreaExit : UseSceneAction
	{
		public string otherPlace;
		protected bool _isLoading;

		protected BaseUseAreaExit _exit { get { return this; } }

		protected abstract void ExitMap(BaseCharacter character);

		void Update()
		{
			var character = AdventureMain.PlayerController.firstPlayer.playerCharacter;
			if (!_isLoading && character && GetComponent<Collider2D>().OverlapPoint(character.transform.position))
				ExitMap(character);
		}
	}

	public class BaseUIManager : MonoBehaviour
	{
		public static BaseUIManager Instance;

		public readonly BaseFader sceneFader = new BaseFader();

		void Awake()
		{
			Instance = this;
		}

		void Update()
		{
			sceneFader.Update();
		}
	}
}
