/*
 * Tests that drive characters through text commands sent with scene.Command, let game time pass
 * with scene.Run, and then check position, facing, walking state, alpha and conversation
 * membership. Each test starts from the scene fixture it inherits.
 */
using TorvoLor.Adventure;
using UnityEngine;
using Xunit;

public class CharacterTests : SceneTests
{
	/// <summary>
	/// Looked up from the level on every access, so it returns whichever guard the level holds at
	/// that moment, or null when there is none.
	/// </summary>
	Character Spawned { get { return (Character)AdventureMain.Level.GetCharacter("guard"); } }

	[Fact]
	public void SpawnCharacterPutsAnActiveCopyAtTheWaypoint()
	{
		// An unknown waypoint spawns nothing, so the lookup stays null.
		scene.Command("SpawnCharacter asset=guard second=nowhere");
		Assert.Null(Spawned);
		scene.Command("SpawnCharacter asset=guard second=wp1 key=Left");
		// NotSame shows that the spawn creates a new character rather than moving the scene's own
		// guard.
		Assert.NotSame(scene.guard, Spawned);
		Assert.Equal(new Vector2(3, 0), (Vector2)Spawned.transform.position);
		Assert.Equal(LookDirectionDiagonal.Left, Spawned.lookDirection);
		// The copy is deactivated before the second spawn. That spawn has no key, and its guard
		// faces Down.
		Spawned.gameObject.SetActive(false);
		scene.Command("SpawnCharacter asset=guard second=wp2");
		Assert.Equal(LookDirectionDiagonal.Down, Spawned.lookDirection);
	}

	[Fact]
	public void DespawnCharacterDisablesActionsStopsWalkingAndDisables()
	{
		scene.Command("DespawnCharacter asset=GuardTemplate");
		scene.Command("WalkTo asset=npc second=wp2");
		// The 0.2 s lets the npc start walking, so the despawn has movement to stop.
		scene.Run(0.2f);
		scene.Command("DespawnCharacter asset=NpcTemplate toggle");
		Assert.False(scene.Find("Talk").GetComponent<UseSceneActionExtended>().enabled);
		Assert.False(scene.npc.walker.isMoving);
		// The object is deactivated only after this extra time, not on the despawn command itself.
		scene.Run(0.4f);
		Assert.False(scene.npc.gameObject.activeSelf);
		// A despawned template's character can no longer join, so Member1 stays empty.
		scene.Command("JoinConversation asset=NpcTemplate second=NpcSpeaker");
		Assert.Null(scene.conversation.Get(ConversationMemberTarget.Member1));
	}

	[Fact]
	public void HideCharacterFadesOutOverAThirdOfASecond()
	{
		scene.Command("HideCharacter asset=NpcTemplate");
		// About halfway through the fade, the alpha sits near 0.5. By 0.35 s it is 0 and the
		// object is still active.
		scene.Run(0.15f);
		Assert.InRange(scene.npc.alpha, 0.4f, 0.6f);
		scene.Run(0.2f);
		Assert.Equal(0, scene.npc.alpha);
		Assert.True(scene.npc.gameObject.activeSelf);
	}

	[Fact]
	public void JoinConversationAddsTheTemplatesCharacter()
	{
		scene.Command("JoinConversation asset=NpcTemplate second=NpcSpeaker");
		Assert.Same(scene.npc, scene.conversation.Get(ConversationMemberTarget.Member1));
	}

	[Fact]
	public void PlayAnimationWithSoundWaitsForTheClipAndPlaysTheActionSound()
	{
		scene.Command("JoinConversation asset=NpcTemplate second=NpcSpeaker");
		var start = Time.time;
		// Output captures the text logged during the call. The elapsed time of about 1 s shows
		// that the command blocks until the clip ends.
		var output = Output(() => scene.Command("CharacterPlayAnimationWithSound key=Member1 content=wave asset=action"));
		Assert.InRange(Time.time - start, 1, 1.1f);
		Assert.Contains("PlaySound SFX/action on Npc", output);
		// Member2 was never joined, so the command logs a warning instead of playing anything.
		Assert.Contains("Warning: Didn't find appropriate Character as Member2", Output(() => scene.Command("CharacterPlayAnimationWithSound key=Member2 content=wave")));
	}

	[Fact]
	public void PlayCharacterAnimationStopsTheWalkerBlocksLookingAndCannotBeCancelled()
	{
		scene.Command("TakumeWalkTo asset=wp1");
		scene.Run(0.2f);
		var animation = new PlayCharacterAnimation();
		animation.Init(scene.takume, "wave");
		scene.takume.AddAction(animation);
		Assert.False(scene.takume.walker.isMoving);
		// StopCommands(false) leaves the animation running, and the look command below is ignored
		// until the animation finishes one second later.
		scene.takume.commandUnit.StopCommands(false);
		scene.Command("TakumeLookInDirection key=Up");
		Assert.Equal(LookDirectionDiagonal.Down, scene.takume.lookDirection);
		scene.Run(1);
		scene.Command("TakumeLookInDirection key=Up");
		Assert.Equal(LookDirectionDiagonal.Up, scene.takume.lookDirection);
	}

	[Fact]
	public void TakumeLooksInTheKeysDirectionAndIgnoresAnUnknownOne()
	{
		scene.Command("TakumeLookInDirection key=UpLeft");
		// An unknown key leaves the earlier UpLeft direction in place.
		scene.Command("TakumeLookInDirection key=Sideways");
		Assert.Equal(LookDirectionDiagonal.UpLeft, scene.takume.lookDirection);
	}

	[Fact]
	public void TakumeWalkToGoesOnAtOnceAndTakumeArrivesLater()
	{
		var start = Time.time;
		scene.Command("TakumeWalkTo asset=wp1");
		// The command returns within 0.1 s, while Takume needs up to 1.5 s to arrive.
		Assert.True(Time.time - start < 0.1f);
		scene.Run(1.5f);
		Assert.Equal(new Vector2(3, 0), (Vector2)scene.takume.transform.position);
	}

	[Fact]
	public void TakumeWalkToAndWaitReturnsOnceHeStands()
	{
		scene.Command("TakumeWalkToAndWait asset=wp2");
		// The position is already final at the moment the command returns.
		Assert.Equal(new Vector2(-2, 1), (Vector2)scene.takume.transform.position);
		Assert.False(scene.takume.walker.isMoving);
	}

	[Fact]
	public void WalkToUnfreezesTheNpcAndSendsItToTheWaypoint()
	{
		scene.Command("WalkTo asset=npc second=wp1");
		scene.Run(1.5f);
		Assert.Equal(new Vector2(3, 0), (Vector2)scene.npc.transform.position);
	}
}
