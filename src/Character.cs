/*
 * Adds sound to an adventure character. A stop sound plays when its walker turns Still, and a
 * footstep plays on each StepSound animation event. On ActionSound events it plays an asset that a
 * story action can assign at runtime.
 */
using UnityEngine;
using TorvoLor.Framework;
using TorvoLor.Core;
using TorvoLor.GeneratedCode;
using TorvoLor.StoryCrafter;
using TorvoLor.Adventure;
using AnimationEvent = TorvoLor.Framework.AnimationEvent;

public class Character : AdventureCharacter
{
    public AudioAsset footstepSound;
    public AudioAsset stoppedWalkingSound;
    public AudioAsset audioAssetForActionEvent;

    protected override void Start()
    {
        base.Start();

        _walker.startedOrStoppedMoving += WalkerStartedOrStoppedMoving;
        _walker.movementStateChanged += _walker_movementStateChanged;
    }

    void _walker_movementStateChanged(Walker2D.MovementState state)
    {
        if (state == Walker2D.MovementState.Still)
            Main.AudioManager.Play(stoppedWalkingSound, gameObject);
    }

    void WalkerStartedOrStoppedMoving()
    {
        
    }

    public override bool HandleAnimationEvent(AnimationEvent animationEvent)
    {
        // StepSound is reported as handled. ActionSound still falls through to the base handler
        // after playing, and it plays nothing here when no asset is assigned.
        if (animationEvent == AnimationEvent.StepSound)
        {
            Main.AudioManager.Play(footstepSound, gameObject);
            return true;
        }
        else if (animationEvent == AnimationEvent.ActionSound && audioAssetForActionEvent != null)
            Main.AudioManager.Play(audioAssetForActionEvent, gameObject);

        return base.HandleAnimationEvent(animationEvent);
    }
}
