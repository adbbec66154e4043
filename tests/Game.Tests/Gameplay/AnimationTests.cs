/*
 * Checks how the animation manager plays one-shot clips with their intro and outro, how it draws
 * weighted variants and shares that choice across linked items, and how a duck leads into the run
 * cycle chosen by held pickups. Manager builds a standalone manager on its own object and preloads
 * it. The run-cycle test instead adds clips to the first character of a full run scene. Time moves
 * only through EngineLoop steps, so every assertion is tied to a known amount of elapsed time.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class AnimationTests
{
	/// <summary>
	/// Builds an item whose clip has the given length and plays once. pWeight becomes its variant
	/// weighting and pLinked is stored as linkedAnimName.
	/// </summary>
	static AnimationManager.AnimationItem Item(string pName, float pLength, float pWeight = 1.0f, string pLinked = null)
	{
		return new AnimationManager.AnimationItem { m_Name = pName, m_Clip = new AnimationClip { length = pLength }, m_Loop = WrapMode.Once, m_variantWeighting = pWeight, linkedAnimName = pLinked };
	}

	/// <summary>
	/// A character's animation manager holding the items, preloaded into its Animation as the
	/// character manager does.
	/// </summary>
	static AnimationManager Manager(params AnimationManager.AnimationItem[] pItems)
	{
		EngineLoop.Reset();
		GameObject lCharacter = new GameObject("Character");
		// The list and Animation are assigned while the object is inactive, so both are in place
		// before activation and the step that follows it.
		lCharacter.SetActive(false);
		AnimationManager lManager = lCharacter.AddComponent<AnimationManager>();
		lManager.m_AnimationList = new List<AnimationManager.AnimationItem>(pItems);
		lManager.m_Animation = lCharacter.AddComponent<Animation>();
		lCharacter.SetActive(true);
		EngineLoop.Step();
		lManager.PreLoadAnimation();
		return lManager;
	}

	[Fact]
	public void AOneShotPlaysItsIntroThenItselfThenItsOutro()
	{
		AnimationManager lManager = Manager(Item("Kick_In", 0.2f), Item("Kick", 0.5f), Item("Kick_Out", 0.3f));

		lManager.PlayAnimation("Kick");
		// At 0.5 s the 0.2 s intro is over and Kick has run about 0.3 s of its 0.5 s. The further
		// 0.35 s carries Kick past its end into the outro.
		EngineLoop.StepSeconds(0.5f);

		Assert.Equal("Kick", lManager.CurrentAnimation);
		Assert.False(lManager.IsPlaying("Kick_In"));
		Assert.True(lManager.GetAnimationState("Kick").time > 0.0f);
		EngineLoop.StepSeconds(0.35f);
		Assert.False(lManager.IsPlaying("Kick"));
		Assert.True(lManager.IsPlaying("Kick_Out"));
	}

	[Fact]
	public void AWeightedVariantIsDrawnAndItsLinkedGroupPlaysTheSameVariant()
	{
		// Celebrate has weight 0, so its draw always lands on Celebrate_Variant1. Pose has weight
		// 1 and Pose_Variant1 weight 0, so Pose alone plays first. Once Celebrate, which is linked
		// to Pose, has drawn variant 1, Pose plays its own variant 1 despite that variant's zero
		// weight.
		AnimationManager lManager = Manager(Item("Celebrate", 1.0f, pWeight: 0.0f, pLinked: "Pose"), Item("Celebrate_Variant1", 1.0f), Item("Pose", 1.0f), Item("Pose_Variant1", 1.0f, pWeight: 0.0f));

		lManager.PlayAnimation("Pose");
		Assert.True(lManager.IsPlaying("Pose"));
		lManager.PlayAnimation("Celebrate");
		Assert.True(lManager.IsPlaying("Celebrate_Variant1"));
		lManager.PlayAnimation("Pose");

		Assert.True(lManager.IsPlaying("Pose_Variant1"));
		Assert.False(lManager.IsPlaying("Pose"));
	}

	[Fact]
	public void RunCycleAfterADuckIsTheHeldPickupsWithDoubleJumpFirst()
	{
		RunScene lScene = RunScene.Create(s =>
		{
			// Reads the private character list by reflection and appends the duck and cycle clips
			// to the first character before the scene boots.
			CharacterManager.CharacterData lHugo = ((CharacterManager.CharacterData[])SceneBuilder.Get(CharacterManager.Instance, "m_CharacterList"))[0];
			lHugo.m_AnimationManager.GetComponent<AnimationManager>().m_AnimationList.AddRange(new[] { Item("FootBall_Duck", 0.3f), Item("FootBall_CycleInvincibility", 1.0f), Item("FootBall_CycleDoubleJump", 1.0f) });
		});
		lScene.StartRun();
		lScene.Pickups.OnPickup(null, "Pickup_Invincibility", true);

		// With only invincibility held, the cycle after the duck is CycleInvincibility. Once
		// double jump is also held, CycleDoubleJump wins.
		Duck();
		Assert.True(lScene.Player.IsAnimationPlaying("CycleInvincibility"));

		lScene.Pickups.OnPickup(null, "Pickup_DoubleJump", true);
		Duck();
		Assert.True(lScene.Player.IsAnimationPlaying("CycleDoubleJump"));
		Assert.Empty(RunScene.Exceptions());
	}

	static void Duck()
	{
		// Down is held for a single step. The 0.6 s that follows outlasts the 0.3 s duck clip, so
		// the cycle after it is already playing.
		Input.SetKey(KeyCode.DownArrow, true);
		EngineLoop.Step();
		Input.SetKey(KeyCode.DownArrow, false);
		EngineLoop.StepSeconds(0.6f);
	}
}
