// Plays Unity's part in building the level's scene: objects, components and inspector fields, loaded
// with one frame. No art: renderers are blank.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Fields are filled only by Build; a host reads them to script input and print state.
/// </summary>
public class Scene
{
	public BallShooter shooter;
	public Dragon dragon;
	public Kamparto kamparto;
	public BallsRegion region;
	public SmallBallSpawner spawner;
	public Animator goalAnim;
	public Hexagon[] hexagons;
	public Transform handler, factory;
	public Transform[] boosters;
	public EventSystem events;

	/// <summary>
	/// The first Bubble on the handler or under it, searched depth first; null when the handler
	/// holds none.
	/// </summary>
	public Bubble Loaded => handler.GetComponentsInChildren<Bubble>().FirstOrDefault();
	public Bubble Waiting => factory.GetComponentsInChildren<Bubble>().FirstOrDefault();
	public int Count => RemainingBubble.instance.NumofBubble;
	/// <summary>
	/// A dot counts as shown while its renderer is enabled, which is what SmallBubble.SetEnable
	/// switches.
	/// </summary>
	public int DotsShown => spawner.GetListBalls().Count(b => b.renderer.enabled);
	public int ReflectShown => spawner.GetReflectBalls().Count(b => b.renderer.enabled);

	/// <summary>Holds the mouse button at a screen point (world units around the camera) for a frame.</summary>
	public static void Press(float x, float y)
	{
		// Only a press that follows a released frame makes GetMouseButtonDown true, and then for
		// this one frame.
		Input.mousePosition = new Vector3(x, y);
		Input.mouseHeld = true;
		PlayerLoop.Frame();
	}

	public static void Release()
	{
		Input.mouseHeld = false;
		PlayerLoop.Frame();
	}

	/// <summary>
	/// Parenting comes first, so x and y are local to the parent; with no parent they are world
	/// coordinates.
	/// </summary>
	static GameObject Obj(string name, float x, float y, Transform parent = null, string tag = "Untagged")
	{
		GameObject g = new GameObject(name) { tag = tag };
		g.transform.SetParent(parent);
		g.transform.localPosition = new Vector3(x, y);
		return g;
	}

	/// <summary>
	/// Left inactive, so no frame wakes or updates it; Instantiate makes an active copy and wakes
	/// that. The Renderer lets copies call SetEnable and SetSortingOrder.
	/// </summary>
	static T Prefab<T>(string name) where T : Component
	{
		GameObject g = Obj(name, 0, 0);
		g.SetActive(false);
		g.AddComponent<Renderer>();
		return g.AddComponent<T>();
	}

	public static Scene Build()
	{
		// Resets objects, pending calls, time, the seeded random and the mouse, so every Build
		// starts the same.
		PlayerLoop.Clear();
		Scene s = new Scene();
		// Camera.main looks this object up by the MainCamera tag.
		GameObject cam = Obj("Main Camera", 0, 0, null, "MainCamera");
		cam.transform.localPosition = new Vector3(0, 0, -10);
		// Size 4 with the fixed aspect 0.5625 gives a view from y -4 to 4 and a half width of 2.25
		// for UICamera.GetWidth.
		cam.AddComponent<Camera>().orthographicSize = 4;
		cam.AddComponent<UICamera>();
		s.events = Obj("EventSystem", 0, 0).AddComponent<EventSystem>();
		s.goalAnim = Obj("GoalLogo", 0, 3.6f, null, "GoalLogo").AddComponent<Animator>();
		GameObject count = Obj("RemainingBubble", 1.8f, 3.6f);
		count.AddComponent<Text>();
		count.AddComponent<RemainingBubble>();
		Obj("BubbleController", 0, 0).AddComponent<BubbleController>();

		GameObject region = Obj("BallsRegion", 0, 1.5f);
		s.region = region.AddComponent<BallsRegion>();
		region.AddComponent<HexagonController>();
		// As children of the region at (0, 1.5), the hexagons sit at world (-1, 2.3), (0, 2.7) and
		// (1, 2.3). HexagonController's Awake runs in the final frame, after they exist, and lists
		// them in this order.
		s.hexagons = new[] { (-1f, 0.8f), (0f, 1.2f), (1f, 0.8f) }.Select(p => {
			GameObject h = Obj("Hexagon", p.Item1, p.Item2, region.transform);
			h.AddComponent<Animator>();
			h.AddComponent<Renderer>();
			return h.AddComponent<Hexagon>();
		}).ToArray();
		iTweenPath path = Obj("KampartoPath", 0, 0).AddComponent<iTweenPath>();
		path.pathName = "KampartoPath";
		path.nodes = new[] { new Vector3(-2.5f, 4.5f), new Vector3(-1.5f, 3.5f), new Vector3(-2, 2.8f), new Vector3(-1.6f, 2.4f) };
		// Kamparto starts on the path's first node.
		GameObject k = Obj("Kamparto", -2.5f, 4.5f);
		Animator kAnim = k.AddComponent<Animator>();
		k.AddComponent<Renderer>();
		s.kamparto = k.AddComponent<Kamparto>();
		s.kamparto.kampartoAnim = kAnim;

		GameObject sh = Obj("BallShooter", 0, -3.3f);
		s.shooter = sh.AddComponent<BallShooter>();
		// Bubble.MoveToDragon finds this object by its tag; it sits 0.2 above the shooter.
		s.handler = Obj("BubbleHandler", 0, -3.1f, null, "BubbleHandler").transform;
		s.factory = Obj("Factory", -1, -3.6f).transform;
		GameObject dragon = Obj("Dragon", 0.6f, -3.1f);
		// A "throw" trigger holds for 0.4 s; then EndThrowing is sent to every behaviour on this
		// object.
		dragon.AddComponent<Animator>().clips["throw"] = (0.4f, "EndThrowing");
		s.dragon = dragon.AddComponent<Dragon>();
		GameObject spawner = Obj("SmallBallSpawner", 0, -3.3f);
		s.spawner = spawner.AddComponent<SmallBallSpawner>();
		// Set after AddComponent yet before the spawner's Awake, which copies this prefab 25 times
		// and runs only in the frame at the end.
		s.spawner.smallBubble = Prefab<SmallBubble>("SmallBubble");
		// Five slots, x from -1.6 to 1.6 in steps of 0.8.
		s.boosters = Enumerable.Range(0, 5).Select(i => Obj("Booster" + i, -1.6f + 0.8f * i, -3.85f).transform).ToArray();

		BallShooter shooter = s.shooter;
		shooter.Bubble = Prefab<Bubble>("Bubble");
		shooter.ballsRegion = s.region;
		shooter.factory = s.factory;
		shooter.dragon = s.dragon;
		shooter.boostersTransform = s.boosters;
		// One trace prefab per booster slot.
		shooter.ParticleBoosterTrace = Enumerable.Range(0, 5).Select(i => Prefab<ParticleSystem>("Trace" + i).gameObject).ToArray();
		shooter.smallBallSpawner = s.spawner;
		// Runs each active behaviour's Awake first, then all Starts and Updates; the inactive
		// prefabs are skipped.
		PlayerLoop.Frame();
		return s;
	}
}
