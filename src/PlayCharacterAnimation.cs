/*
 * Defines a timed character action that plays one named animation, halts walking and waits for the
 * animation's length. It cannot be cancelled and blocks looking while it runs.
 */
using TorvoLor.Adventure;

public class PlayCharacterAnimation : CharacterTimedAction
{
    BaseCharacter _character;

	string _animationName;
	
	public override bool blocksLooking
	{
		get
		{
			return true;
		}
	}

	public override bool shouldShowWeapon
	{
		get
		{
			return false;
		}
	}

	public override bool shouldShowWeaponTargeting
	{
		get
		{
			return false;
		}
	}

	public override bool canBeCancelled
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Call this before the action starts, because OnStart uses the character and name stored here.
	/// The wait time is the animation length measured at this moment.
	/// </summary>
	public void Init(BaseCharacter character, string animationName)
    {
        _character = character;
		_time = character.animationController.GetAnimationLength(animationName);
		_animationName = animationName;
	}

	public override void OnStart()
	{
        _character.animationController.PlayAnimation(_animationName, true);

		if (_character.walker != null)
            _character.walker.StopMovement();

		Wait(_time);
	}
}
