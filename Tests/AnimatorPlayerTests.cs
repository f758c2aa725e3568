/*
 * Checks AnimatorPlayer on a scene object driven by 0.1 s frames. With animDelay 1 and one Run
 * entry of 2 s, Idle should play near 1 s, Run near 3 s, and the object should be gone near 4 s.
 * When the name and delay arrays differ in length, nothing should play.
 */
using UnityEngine;
using Xunit;

public class AnimatorPlayerTests : Scene
{
	static (GameObject, Animator, AnimatorPlayer) Create(string[] names, float[] delays)
	{
		GameObject go = new GameObject("hero");
		Animator animator = go.AddComponent<Animator>();
		AnimatorPlayer player = go.AddComponent<AnimatorPlayer>();
		player.animDelay = 1f;
		player.animName = "Idle";
		player.animNames = names;
		player.animDelays = delays;
		player.animFades = new[] { 0.1f };
		player.destroyDelay = 1f;
		// The fields are set after Awake here, so the sequence starts when the script is enabled again.
		player.enabled = false;
		player.enabled = true;
		return (go, animator, player);
	}

	[Fact]
	public void PlaysEachStateAtTheSummedDelaysThenDestroysTheObject()
	{
		(GameObject go, Animator animator, _) = Create(new[] { "Run" }, new[] { 2f });
		float start = Time.time;
		RunUntil(() => animator.playingStateHash != 0);
		Assert.Equal(Animator.StringToHash("Base Layer.Idle"), animator.playingStateHash);
		// The window of 0.95 to 1.35 s leaves room for a few 0.1 s frames of lag after the 1 s
		// animDelay.
		Assert.InRange(Time.time - start, 0.95f, 1.35f);
		RunUntil(() => animator.playingStateHash == Animator.StringToHash("Base Layer.Run"));
		// Run's 2 s delay counts on from Idle's 1 s, so the expected time is 1 + 2 = 3 s.
		Assert.InRange(Time.time - start, 2.95f, 3.35f);
		RunUntil(() => go == null);
		// destroyDelay of 1 s after Run gives 3 + 1 = 4 s.
		Assert.InRange(Time.time - start, 3.95f, 4.35f);
		Assert.DoesNotContain(go, EngineLoop.Objects);
	}

	[Fact]
	public void UnequalArraysPlayNothing()
	{
		(_, Animator animator, _) = Create(new string[0], new[] { 2f });
		// 50 frames of 0.1 s make 5 s, longer than the whole sequence of the first test takes.
		for (int i = 0; i < 50; i++)
			EngineLoop.Tick(0.1f);
		Assert.Equal(0, animator.playingStateHash);
	}
}
