/*
 * Flies the character along a named iTween path and then from hexagon to hexagon, re-parenting and
 * re-sorting it on each arrival. AddFinalWayPoint must run before Move2FirstHexagon, which uses
 * its waypoint array. Each arrival subscribes to the current hexagon's explosion, whose handler
 * starts the next flight while more than one hexagon remains.
 */
using UnityEngine;
using System.Collections.Generic;

public class Kamparto : Character {
	private Vector3[] waypoints;
	public System.Action onCompleteFlying;
	public static Kamparto instance;
	public Animator kampartoAnim;
		

	private Kamparto () {
		characterType = KAMPARTO;
	}
  
    protected override void Awake() {
		base.Awake ();
        instance = this;
    }

	/// <summary>
	/// Places the character at the path's start and appends the target, so a 4-point path becomes 5
	/// points.
	/// </summary>
	public void AddFinalWayPoint(Vector3 finalWaypoint){
		waypoints = iTweenPath.GetPath ("KampartoPath");
		transform.position = waypoints[0];
		Vector3[] tempWaypoints = new Vector3[waypoints.Length+1];
		waypoints.CopyTo(tempWaypoints, 0);
		tempWaypoints[waypoints.Length] = finalWaypoint;
		waypoints = tempWaypoints;
	}

	public void Die(){
		this.anim.SetTrigger ("goto_goal");
		StartCoroutine (IEMove2Goal (0f, 1.25f));
	}

	public void Move2FirstHexagon(){
		kampartoAnim.SetBool ("fly", true);
		iTween.MoveTo(this.gameObject, iTween.Hash("path", waypoints, "easeType", iTween.EaseType.easeOutSine, "time", 3f, "oncomplete", "CompleteFlying"));
	}

	public void Move2NextHexagon(){
		CUtils.ChangeSortingLayerRecursively (transform, "Kamparto", -20);
		kampartoAnim.SetBool ("fly", true);
		iTween.MoveTo(this.gameObject, iTween.Hash("position", HexagonController.GetNextHexagon().transform.localPosition, "isLocal", true, "easeType", iTween.EaseType.easeOutSine, "time", 1.5f, "oncomplete", "CompleteFlying"));
	}

	/// <summary>
	/// iTween calls this by name through its oncomplete message when either flight ends.
	/// </summary>
	private void CompleteFlying(){
		onCompleteFlying ();
		kampartoAnim.SetBool ("fly", false);
		Hexagon hexagon = HexagonController.currentHexagon;
		hexagon.onCompleteExploding += OnCurrentHexagonCompleteExploding;
		hexagon.OnKampartoEnter();
		transform.parent = hexagon.transform;
		CUtils.ChangeSortingLayerRecursively (transform, "Hexagon", 20);
	}

	private void OnCurrentHexagonCompleteExploding(){
		transform.parent = BallsRegion.instance.transform;
		if (HexagonController.hexagons.Count > 1) {
			Move2NextHexagon ();
		}
	}
}
