/*
 * Flies the Kamparto character through the hexagons of a freshly built Scene and checks positions,
 * parents, sorting layers, animator flags and triggers, advancing simulated time with
 * PlayerLoop.Run. Callbacks append names to a shared list, so each test can assert which events
 * fired and in what order. Enter is the common setup for the hop and goal tests.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CharacterTests
{
	/// <summary>
	/// xUnit creates a new instance for each test, so every test gets its own Scene and event list.
	/// </summary>
	Scene s = Scene.Build();
	List<string> events = new List<string>();

	/// <summary>
	/// Sets the landing point to the next hexagon before the flight starts. The flight test sees
	/// the flight finish between 2.9 and 3.05 seconds, so after this one "flying" is recorded.
	/// </summary>
	void Enter()
	{
		s.kamparto.onCompleteFlying = () => events.Add("flying");
		s.kamparto.AddFinalWayPoint(HexagonController.GetNextHexagon().transform.position);
		s.kamparto.Move2FirstHexagon();
		PlayerLoop.Run(3.05f);
	}

	void AssertIn(Hexagon hexagon)
	{
		// Both the parent and the world position must match, the distance to three decimal places.
		Assert.Equal(hexagon.transform, s.kamparto.transform.parent);
		Assert.Equal(0, Vector3.Distance(hexagon.transform.position, s.kamparto.transform.position), 3);
	}

	[Fact]
	public void NudgeGoesOutAndBackOrStopsWhereItIs()
	{
		Hexagon hexagon = s.hexagons[1];
		Vector3 start = hexagon.transform.position;
		hexagon.onCompleteMovingEffect = c => events.Add("nudged");
		// After 0.13 seconds the hexagon is at the outer point 0.3 to the right. Another 0.13
		// seconds brings it back and fires the callback once.
		hexagon.MoveAbitThenReturn(Vector3.right, 0.3f);
		PlayerLoop.Run(0.13f);
		Assert.Equal(start.x + 0.3f, hexagon.transform.position.x, 2);
		PlayerLoop.Run(0.13f);
		Assert.Equal((start.x, "nudged"), (hexagon.transform.position.x, events[0]));
		hexagon.MoveAbitThenReturn(Vector3.right, 0.3f);
		PlayerLoop.Run(0.05f);
		// Restarting during a running nudge still ends at the start and leaves only two
		// completions in total.
		hexagon.MoveAbitThenReturn(Vector3.right, 0.3f);
		PlayerLoop.Run(0.3f);
		Assert.Equal((start.x, 2), (hexagon.transform.position.x, events.Count));
		hexagon.MoveAbitThenReturn(Vector3.right, 0.3f);
		PlayerLoop.Run(0.05f);
		// Stopping mid-nudge leaves the hexagon part way out, with no completion callback.
		hexagon.StopMoveEffect();
		float x = hexagon.transform.position.x;
		PlayerLoop.Run(0.5f);
		Assert.Equal((x, 2), (hexagon.transform.position.x, events.Count));
		Assert.InRange(x, start.x + 0.1f, start.x + 0.29f);
	}

	[Fact]
	public void KampartoFliesThePathIntoTheFirstHexagon()
	{
		s.kamparto.AddFinalWayPoint(HexagonController.GetNextHexagon().transform.position);
		Assert.Equal(iTweenPath.GetPath("KampartoPath")[0], s.kamparto.transform.position);
		s.kamparto.onCompleteFlying = () => events.Add("flying");
		s.kamparto.Move2FirstHexagon();
		// At 2.9 seconds the fly flag is still set and no callback has fired; by 3.05 the flight
		// has ended.
		PlayerLoop.Run(2.9f);
		Assert.Equal((true, 0), (s.kamparto.kampartoAnim.bools["fly"], events.Count));
		PlayerLoop.Run(0.15f);
		Assert.Equal((false, "flying"), (s.kamparto.kampartoAnim.bools["fly"], events[0]));
		AssertIn(s.hexagons[0]);
		Assert.Equal("Hexagon", s.kamparto.renderer.sortingLayerName);
		Assert.Contains("enter", s.hexagons[0].GetComponent<Animator>().triggers);
	}

	[Fact]
	public void KampartoHopsWhileMoreThanOneHexagonIsLeft()
	{
		Enter();
		s.hexagons[0].Explode();
		// Right after the explosion the character hangs under the region and hexagon 0 reads as
		// null. It lands in hexagon 1 about two seconds after the explosion.
		PlayerLoop.Run(0.5f);
		Assert.Equal(s.region.transform, s.kamparto.transform.parent);
		Assert.True(s.hexagons[0] == null);
		PlayerLoop.Run(1.55f);
		AssertIn(s.hexagons[1]);
		s.hexagons[1].Explode();
		PlayerLoop.Run(2.1f);
		AssertIn(s.hexagons[2]);
		s.hexagons[2].Explode();
		PlayerLoop.Run(2.1f);
		Assert.Equal(new[] { "flying", "flying", "flying" }, events);
		Assert.Equal(s.region.transform, s.kamparto.transform.parent);
	}

	[Fact]
	public void KampartoDiesAtTheGoal()
	{
		Enter();
		s.kamparto.onCompleteMoving2Goal = () => events.Add("goal");
		s.kamparto.Die();
		// After 1.2 seconds it has reached the goal; 0.1 seconds later it is destroyed.
		PlayerLoop.Run(1.2f);
		Assert.Equal("TopBanner", s.kamparto.renderer.sortingLayerName);
		Assert.Contains("goto_goal", s.kamparto.kampartoAnim.triggers);
		Assert.True(Vector3.Distance(s.goalAnim.transform.position, s.kamparto.transform.position) < 0.1f);
		PlayerLoop.Run(0.1f);
		Assert.True(s.kamparto == null);
		Assert.Equal(new[] { "flying", "goal" }, events);
		Assert.Equal(new[] { "light" }, s.goalAnim.triggers);
	}
}
