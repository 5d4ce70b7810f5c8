/*
 * Drives the bubble shooter through simulated input and time: loading the two slots, the aiming
 * guide, shots that bounce and land, swaps, recolouring, refills, the end-of-level throw, and
 * booster bubbles with their refunds. Level, Shoot and Tap wrap the common steps, each acting and
 * then running the player loop long enough for the motion to finish. Callbacks append names to
 * events, so assertions can check exactly which notifications fired.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ShooterTests
{
	Scene s = Scene.Build();
	List<string> events = new List<string>();
	/// <summary>
	/// Set only by onBubbleBeginThrowing, so it stays null until ShootRemainingBubbles throws.
	/// </summary>
	List<Bubble> thrown;

	/// <summary>
	/// Hooks every callback before loading, sets the bubble count, then waits 0.3 seconds, which
	/// the first test shows is enough for the loaded bubble to become READY.
	/// </summary>
	Scene Level(int count)
	{
		s.shooter.onRunOutofBubble = () => events.Add("out");
		s.shooter.onSwapBubbles = () => events.Add("swap");
		s.shooter.onBoosterRefunded = i => events.Add("refund " + i);
		s.shooter.onBubbleBeginThrowing = list => thrown = list;
		RemainingBubble.instance.NumofBubble = count;
		s.shooter.Create2Bubbles();
		PlayerLoop.Run(0.3f);
		return s;
	}

	void Shoot(float x, float y)
	{
		Scene.Press(x, y);
		Scene.Release();
		// 1.5 seconds covers a full shot: at 0.5 seconds it is still flying, and by 1.5 it has
		// landed.
		PlayerLoop.Run(1.5f);
	}

	void Tap(Transform t)
	{
		Scene.Press(t.position.x, t.position.y);
		Scene.Release();
		PlayerLoop.Run(0.3f);
	}

	[Fact]
	public void LevelStartLoadsTheDragonAndTheFactory()
	{
		s.shooter.Create2Bubbles();
		Assert.Equal(BubbleState.EMPTY, s.Loaded.state);
		PlayerLoop.Run(0.3f);
		Assert.Equal(BubbleState.READY, s.Loaded.state);
		Assert.Equal(BubbleState.EMPTY, s.Waiting.state);
		Assert.Contains(s.Waiting.bubbleType, BubbleController.listBubbleTypes);
	}

	[Fact]
	public void AimShowsReflectsAndHidesTheGuide()
	{
		Level(5);
		Scene.Press(1, 2);
		// Aiming straight up shows 15 direct dots. At (2.5, -1.3) the line meets a wall and splits
		// into 5 direct and 10 reflected dots, ending left of centre.
		Assert.Equal((15, 0), (s.DotsShown, s.ReflectShown));
		Assert.All(s.spawner.GetListBalls(), b => Assert.Equal(s.Loaded.bubbleType, b.bubbleType));
		Scene.Press(1, -3.1f);
		Assert.Equal(0, s.DotsShown);
		Scene.Press(2.5f, -1.3f);
		Assert.Equal((5, 10), (s.DotsShown, s.ReflectShown));
		Assert.True(s.spawner.GetReflectBalls().Last.Value.transform.position.x < 0);
		Scene.Release();
		s.events.pointerOverUI = true;
		Scene.Press(1, 2);
		Assert.Equal(0, s.DotsShown);
	}

	[Fact]
	public void DotsPastALandedBubbleAreHidden()
	{
		Level(5);
		Shoot(0, 2);
		Scene.Press(0, 2);
		// One landed bubble in the column cuts the direct dots from 15 to 12.
		Assert.Equal((12, 0), (s.DotsShown, s.ReflectShown));
		Shoot(0, 2);
		Shoot(0, 2);
		List<Bubble> column = s.region.bubbles;
		// Neighbouring landed bubbles sit at least 0.5 apart but no more than two radii.
		Assert.InRange(Vector3.Distance(column[1].transform.position, column[2].transform.position), 0.5f, 2 * Bubble.RADIUS);
		Scene.Press(1.5f, -1.25f);
		Assert.InRange(s.ReflectShown, 1, 9);
	}

	[Fact]
	public void ShotFliesBouncesLandsAndLoadsTheWaitingBubble()
	{
		Level(3);
		Bubble shot = s.Loaded, waiting = s.Waiting;
		Scene.Press(2.5f, -1.3f);
		Scene.Release();
		Assert.False(s.dragon.IsAvailabe2Shoot());
		PlayerLoop.Run(0.5f);
		Assert.False(s.region.IsAvailableToShoot());
		PlayerLoop.Run(1);
		Assert.Equal(new[] { shot }, s.region.bubbles);
		Assert.InRange(shot.transform.position.x, -1.91f, 1.91f);
		Assert.Equal(3.65f, shot.transform.position.y, 2);
		// The waiting bubble moves into the loaded slot and becomes READY, while the count drops
		// from 3 to 2.
		Assert.Equal((2, waiting, BubbleState.READY), (s.Count, s.Loaded, waiting.state));
		Assert.NotNull(s.Waiting);
		Shoot(0, 2);
		Assert.Null(s.Waiting);
		Shoot(0, 2);
		// The last shot empties the count and fires the run-out callback exactly once.
		Assert.Equal((0, "out"), (s.Count, events.Single()));
	}

	[Fact]
	public void NothingFiresWhileABubbleFliesOrWhenReleasedHidden()
	{
		Level(5);
		Shoot(1, -3.1f);
		Scene.Press(0, 2);
		Scene.Press(1, -3.1f);
		Scene.Release();
		PlayerLoop.Run(0.6f);
		// Releasing where the guide is hidden fires nothing, even after dragging there.
		Assert.Equal(5, s.Count);
		Scene.Press(0, 2);
		Scene.Release();
		PlayerLoop.Run(0.5f);
		Shoot(0, 2);
		// The Shoot issued while the earlier shot was still flying fired nothing, so only one
		// bubble landed.
		Assert.Equal((4, 1), (s.Count, s.region.bubbles.Count));
	}

	[Fact]
	public void TapsSwapTheBubbles()
	{
		Level(5);
		Bubble loaded = s.Loaded, waiting = s.Waiting;
		Tap(s.factory);
		Assert.Equal((waiting, loaded, BubbleState.READY), (s.Loaded, s.Waiting, waiting.state));
		Assert.Empty(events);
		Tap(s.handler);
		// Only the handler tap raises the swap callback; the factory tap swaps silently.
		Assert.Equal((loaded, waiting, "swap"), (s.Loaded, s.Waiting, events.Single()));
		Scene.Press(0, 2);
		Scene.Release();
		Tap(s.factory);
		Assert.Equal((loaded, waiting), (s.Loaded, s.Waiting));
	}

	[Fact]
	public void RecolourReplacesColoursThatLeftPlay()
	{
		Level(5);
		s.Loaded.SetBubbleType(1);
		s.Waiting.SetBubbleType(2);
		BubbleController.listBubbleTypes.Remove(1);
		s.shooter.Change2BubblesType();
		Assert.Contains(s.Loaded.bubbleType, BubbleController.listBubbleTypes);
		Assert.Equal(2, s.Waiting.bubbleType);
		BubbleController.listBubbleTypes.Clear();
		s.Waiting.SetBubbleType(1);
		s.shooter.Change2BubblesType();
		// With no colours listed, the waiting bubble keeps its colour.
		Assert.Equal(1, s.Waiting.bubbleType);
	}

	[Fact]
	public void PlusBubblesRefillsBothSlots()
	{
		Level(2);
		Shoot(0, 2);
		Shoot(0, 2);
		Assert.Null(s.Loaded);
		s.shooter.PlusBubbles();
		PlayerLoop.Run(0.3f);
		Assert.Equal((5, BubbleState.READY), (s.Count, s.Loaded.state));
		Assert.NotNull(s.Waiting);
	}

	[Fact]
	public void EndOfLevelThrowsTheRemainingBubbles()
	{
		Level(5);
		s.shooter.ShootRemainingBubbles(3);
		PlayerLoop.Run(0.45f);
		Assert.Equal(3, thrown.Count);
		Assert.All(thrown, b => Assert.InRange(b.bubbleType, 1, 4));
		Assert.Equal(0, s.Count);
		Assert.Null(s.Loaded);
		Assert.Null(s.Waiting);
		PlayerLoop.Run(0.4f);
		Assert.All(thrown, b => Assert.True(b.transform.position.y > 4));
	}

	[Fact]
	public void BoosterFliesInWithItsTraceAndReplacesTheLoadedBubble()
	{
		Level(2);
		Shoot(0, 2);
		int colour = s.Loaded.bubbleType;
		s.shooter.CreateBoosterBubble(1, s.boosters[1]);
		PlayerLoop.Run(0.5f);
		ParticleSystem trace = Object.FindObjectsOfType<ParticleSystem>().Single();
		Assert.Equal(("BottomBanner", true), (trace.renderer.sortingLayerName, s.shooter.isBoosterMoving));
		// Half a second in, the trace is near the midpoint between the booster icon and the
		// handler.
		Assert.True(Vector3.Distance(trace.transform.position, (s.boosters[1].position + s.handler.position) / 2) < 0.1f);
		PlayerLoop.Run(0.6f);
		Assert.Empty(Object.FindObjectsOfType<ParticleSystem>());
		// The booster takes the loaded slot as type 9. The previous colour moves to Waiting, and
		// the count rises from 1 to 2.
		Assert.Equal((false, true, 9, 2), (s.shooter.isBoosterMoving, s.shooter.IsUsingBooster(), s.Loaded.bubbleType, s.Count));
		Assert.Equal(colour, s.Waiting.bubbleType);
	}

	[Fact]
	public void BoosterTwoAddsFiveAndFillsTheEmptySlots()
	{
		Level(2);
		Shoot(0, 2);
		Shoot(0, 2);
		s.shooter.CreateBoosterBubble(2, s.boosters[2]);
		PlayerLoop.Run(1.3f);
		// Booster two adds to the count instead of staying loaded, taking it from 0 to 5.
		Assert.Equal((5, BubbleState.READY, false), (s.Count, s.Loaded.state, s.shooter.IsUsingBooster()));
		Assert.NotNull(s.Waiting);
	}

	[Fact]
	public void TapOnALoadedBoosterRefundsIt()
	{
		Level(5);
		int colour = s.Loaded.bubbleType;
		s.shooter.CreateBoosterBubble(3, s.boosters[3]);
		PlayerLoop.Run(1.1f);
		Bubble waiting = s.Waiting;
		Tap(s.factory);
		// A factory tap does not swap a loaded booster.
		Assert.Equal((11, waiting), (s.Loaded.bubbleType, s.Waiting));
		Tap(s.handler);
		Assert.Equal((colour, 5), (s.Loaded.bubbleType, s.Count));
		PlayerLoop.Run(0.65f);
		Transform trace = Object.FindObjectsOfType<ParticleSystem>().Single().transform;
		Assert.True(Vector3.Distance(trace.position, s.boosters[3].position) < 0.1f);
		PlayerLoop.Run(0.1f);
		// The trace returns to the booster icon before the refund callback fires.
		Assert.Equal("refund 3", events.Single());
	}

	[Fact]
	public void RefundUnderTwoLeftDropsTheWaitingBubble()
	{
		Level(2);
		Shoot(0, 2);
		s.shooter.CreateBoosterBubble(4, s.boosters[4]);
		PlayerLoop.Run(1.1f);
		Assert.NotNull(s.Waiting);
		Tap(s.handler);
		// With one bubble left, the refund leaves Waiting empty.
		Assert.Equal((1, false), (s.Count, s.shooter.IsUsingBooster()));
		Assert.Null(s.Waiting);
	}
}
