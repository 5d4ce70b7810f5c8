// The start: hands in the game's callbacks, starts the level and plays it with a scripted mouse,
// printing one line per step with what a player would see.
using System;
using System.Linq;
using UnityEngine;

// Build clears the loop, makes every object and runs one frame, so each Awake and Start has run
// before the callbacks below are set.
Scene s = Scene.Build();
BallShooter shooter = s.shooter;
Kamparto kamparto = s.kamparto;
shooter.onRunOutofBubble = () => Console.WriteLine("   onRunOutofBubble");
shooter.onSwapBubbles = () => Console.WriteLine("   onSwapBubbles");
shooter.onBoosterRefunded = i => Console.WriteLine($"   onBoosterRefunded({i})");
shooter.onBubbleBeginThrowing = list => Console.WriteLine($"   onBubbleBeginThrowing: colours {string.Join(",", list.Select(b => b.bubbleType))}");
kamparto.onCompleteFlying = () => Console.WriteLine($"   onCompleteFlying at {kamparto.transform.position}");
kamparto.onCompleteMoving2Goal = () => Console.WriteLine($"   onCompleteMoving2Goal at {kamparto.transform.position}");
kamparto.onCompleteMovingEffect = c => Console.WriteLine($"   onCompleteMovingEffect at {c.transform.position}");

// "none" when the slot holds no Bubble, otherwise the bubble's colour number and state.
string Of(Bubble b) => b == null ? "none" : $"colour {b.bubbleType} {b.state}";
// Reports the loaded and waiting bubbles and the remaining count. It also reports how many of the
// 15 straight and 10 reflected guide dots have their renderer enabled.
void Show(string step) => Console.WriteLine($"{step}: loaded {Of(s.Loaded)}, waiting {Of(s.Waiting)}, count {s.Count}, dots {s.DotsShown}+{s.ReflectShown} reflected");
// A press and a release, then 1.5 s: 90 frames at the fixed 1/60 s step, or 18 units at 12 units a
// second, more than the 8-unit view height. Bubble.Update appends a bubble to region.bubbles as it
// lands, so the last entry is the newest.
void Shoot(float x, float y)
{
	Scene.Press(x, y);
	Scene.Release();
	PlayerLoop.Run(1.5f);
	Bubble landed = s.region.bubbles.LastOrDefault();
	Show($"shot toward ({x}, {y}) landed at {landed?.transform.position}");
}
// 0.3 s is 18 frames, longer than the 0.25 s moves Bubble.MoveTo asks of iTween.
void Tap(Transform t)
{
	Scene.Press(t.position.x, t.position.y);
	Scene.Release();
	PlayerLoop.Run(0.3f);
}

// The setter also writes the number into the RemainingBubble Text.
RemainingBubble.instance.NumofBubble = 4;
shooter.Create2Bubbles();
// currentHexagon is null after HexagonController.Awake, so this returns hexagons[0], at local (-1,
// 0.8) in the region at (0, 1.5); the final waypoint is (-1, 2.3).
kamparto.AddFinalWayPoint(HexagonController.GetNextHexagon().transform.position);
kamparto.Move2FirstHexagon();
PlayerLoop.Run(0.3f);
Show("1 level start");
// With the 0.3 s above, 3.1 s (186 frames) pass before the entry is read.
PlayerLoop.Run(2.8f);
Console.WriteLine($"11 Kamparto entered: in {kamparto.transform.parent.gameObject.name} at {kamparto.transform.position}, fly {kamparto.kampartoAnim.bools["fly"]}, hexagon triggers {string.Join(",", s.hexagons[0].GetComponent<Animator>().triggers)}");

// Each Press is one frame with the button held; only the first Press after a release reports
// GetMouseButtonDown.
Scene.Press(1, 2);
Show($"2 aim at (1, 2), guide colour {s.spawner.GetListBalls().First.Value.bubbleType}");
// The shooter sits at y -3.3, so -3.1 is 0.2 above it.
Scene.Press(1, -3.1f);
Show("2 aim under 0.3 above the shooter");
// The view's half width is 4 × 0.5625 = 2.25, so x 2.5 lies past the right edge.
Scene.Press(2.5f, -1.3f);
Show("2 aim past the right wall");
Scene.Press(1, -3.1f);
// The release frame lifts the button, so the Press over UI below is a fresh press again.
Scene.Release();
// Set between frames; IsPointerOverGameObject reports it in the next frame.
s.events.pointerOverUI = true;
Scene.Press(1, 2);
Show("2 aim over UI");
// Cleared before the release frame, so that frame sees the pointer off UI.
s.events.pointerOverUI = false;
Scene.Release();

// The factory sits at (-1, -3.6) and the handler at (0, -3.1).
Tap(s.factory);
Show("4 tap on the waiting bubble");
Tap(s.handler);
Show("4 tap on the loaded bubble");

Scene.Press(0, 2);
Scene.Release();
// Read right after the release frame, before the dragon's 0.4 s throw clip runs out.
Console.WriteLine($"3 release: dragon throwing {!s.dragon.IsAvailabe2Shoot()}, loaded {Of(s.Loaded)}");
// 27 frames: the throw clip's 0.4 s ends and the Animator sends EndThrowing to the dragon's
// object.
PlayerLoop.Run(0.45f);
Console.WriteLine($"3 thrown: flying bubble at {shooter.flyingBubble.transform.position}, can shoot {s.region.IsAvailableToShoot()}");
// A flight stops on touching a landed bubble or at y 3.65, the view top 4 less one radius.
PlayerLoop.Run(1);
Show($"3 landed at {shooter.flyingBubble.transform.position}");
Scene.Press(0, 2);
Show("2 aim at the landed bubble");
Scene.Press(1, -3.1f);
Scene.Release();
PlayerLoop.Run(0.5f);
Show("3 dragged under the shooter and released");

// Takes the loaded bubble's colour out of play before the recolouring call.
BubbleController.listBubbleTypes.Remove(s.Loaded.bubbleType);
shooter.Change2BubblesType();
Show($"5 colours {string.Join(",", BubbleController.listBubbleTypes)}, recoloured");

// Booster index 0 is bubble type 8; its slot is at (-1.6, -3.85).
shooter.CreateBoosterBubble(0, s.boosters[0]);
Console.WriteLine($"7 booster 0 moving {shooter.isBoosterMoving}");
PlayerLoop.Run(1.1f);
Show($"7 booster 0 used {shooter.IsUsingBooster()}");
Tap(s.handler);
PlayerLoop.Run(1);
Show($"8 booster refunded, using {shooter.IsUsingBooster()}");
Shoot(0.5f, 2);
Shoot(-0.5f, 2);
shooter.CreateBoosterBubble(2, s.boosters[2]);
PlayerLoop.Run(1.3f);
Show("7 booster 2 used");
// Six shots fan out from x -1 to 1 in steps of 0.4.
foreach (float x in new[] { -1, -0.6f, -0.2f, 0.2f, 0.6f, 1 }) Shoot(x, 2);
shooter.PlusBubbles();
PlayerLoop.Run(0.3f);
Show("6 PlusBubbles");

Hexagon hexagon = s.hexagons[2];
hexagon.MoveAbitThenReturn(Vector3.right, 0.3f);
// Reuses Kamparto's printing callback, so the end of the nudge prints the hexagon's position.
hexagon.onCompleteMovingEffect = kamparto.onCompleteMovingEffect;
PlayerLoop.Run(0.12f);
Console.WriteLine($"10 nudge out: hexagon at {hexagon.transform.position}");
PlayerLoop.Run(0.15f);
Console.WriteLine($"10 nudged back: hexagon at {hexagon.transform.position}");

// After 0.5 s the hexagon raises onCompleteExploding, leaves HexagonController.hexagons and is
// destroyed at the end of that frame.
s.hexagons[0].Explode();
PlayerLoop.Run(2.1f);
Console.WriteLine($"12 hop: in {kamparto.transform.parent.gameObject.name} at {kamparto.transform.position}, hexagons left {HexagonController.hexagons.Count}");
kamparto.Die();
PlayerLoop.Run(1.3f);
// A destroyed object compares equal to null, so this prints True once Kamparto's object is gone.
Console.WriteLine($"13 goal logo triggers {string.Join(",", s.goalAnim.triggers)}, Kamparto destroyed {kamparto == null}");

shooter.ShootRemainingBubbles(3);
PlayerLoop.Run(0.5f);
Show("9 end of level");
