/*
 * Moves one bubble. iTween carries it either to the dragon's handler, where ReachDragon marks it
 * READY, or back to the factory as EMPTY. A shot is set up by Initalize with a direction and
 * started by Fly. From then on, each Update advances it and mirrors it off the side walls. When it
 * touches a landed bubble or reaches the view's top, it is added to BallsRegion.instance.bubbles
 * and the region's state 2 is cleared. Throw sends it above the view at the end of the level.
 */
using UnityEngine;

public class Bubble : Character {
	public const float RADIUS = 0.3490909f;

	public int bubbleType;
	public BubbleState state;

	private Vector3 direction;
	private bool flying;

	private Bubble () {
		characterType = BUBBLE;
	}

	public void SetBubbleType(int type){
		bubbleType = type;
	}

	public bool IsBooster(){
		return BoosterController.GetBoosterType(bubbleType) != -1;
	}

	public void SetSortingOrder(string layer, int order){
		renderer.sortingLayerName = layer;
		renderer.sortingOrder = order;
	}

	/// <summary>READY once it arrives.</summary>
	public void MoveToDragon(){
		MoveTo(GameObject.FindWithTag("BubbleHandler").transform, "Bubble_Dragon", "ReachDragon");
	}

	public void MoveToFactory(){
		// EMPTY is set at once, while READY waits for iTween's oncomplete call to ReachDragon.
		state = BubbleState.EMPTY;
		MoveTo(BallShooter.instance.factory, "Bubble_Factory", null);
	}

	private void MoveTo(Transform place, string layer, string oncomplete){
		transform.SetParent(place);
		gameObject.layer = LayerMask.NameToLayer(layer);
		iTween.MoveTo(gameObject, iTween.Hash("position", Vector3.zero, "islocal", true, "time", 0.25f, "oncomplete", oncomplete));
	}

	private void ReachDragon(){
		state = BubbleState.READY;
	}

	public void Initalize(Vector3 direction){
		this.direction = direction;
	}

	public void Fly(){
		flying = true;
	}

	/// <summary>Flies about 12 units a second, bouncing off the side walls, until it touches a landed
	/// bubble or reaches the top of the view; there BallsRegion takes it.</summary>
	void Update(){
		if(!flying)
			return;
		// 12 × 1/60 s moves it 0.2 units a frame.
		Vector3 pos = transform.position + direction * (12f * Time.deltaTime);
		float wall = UICamera.instance.GetWidth() - RADIUS;
		if(pos.x > wall || pos.x < -wall){
			wall = pos.x > 0 ? wall : -wall;
			// Mirrors the overshoot: with the wall at 1.90, x 2.00 becomes 1.80, and the x
			// direction flips.
			pos.x = 2 * wall - pos.x;
			direction.x = -direction.x;
		}
		Camera cam = Camera.main;
		float top = cam.transform.position.y + cam.orthographicSize - RADIUS;
		BallsRegion region = BallsRegion.instance;
		bool touching = region.bubbles.Exists(b => Vector3.Distance(b.transform.position, pos) < 2 * RADIUS);
		if(pos.y > top)
			pos.y = top;
		transform.position = pos;
		// The exact y test works because pos.y was set to top just above.
		if(touching || pos.y == top){
			flying = false;
			region.bubbles.Add(this);
			region.states.Remove(2);
		}
	}

	/// <summary>The end-of-level throw: to a random point above the view, in duration milliseconds.</summary>
	public void Throw(int duration){
		Camera cam = Camera.main;
		float width = UICamera.instance.GetWidth();
		Vector3 to = new Vector3(Random.Range(-width, width), cam.transform.position.y + cam.orthographicSize + 1);
		iTween.MoveTo(gameObject, iTween.Hash("position", to, "time", duration / 1000f));
	}
}
