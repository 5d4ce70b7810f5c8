/*
 * Drives a board piece through two iTween motions: a short nudge out and back, and a flight to the
 * object tagged GoalLogo. iTween calls the private oncomplete methods by name, chaining
 * MoveAbitThenReturn to MoveReturn to CompleteMovingEffect, and IEMove2Goal to
 * CompleteMoving2Goal. The nudging flag, shared with StopMoveEffect, keeps the saved start
 * position across overlapping nudges.
 */
using UnityEngine;
using System.Collections;

public class Character : MonoBehaviour {
	public const int ANIMAL		= 0;
	public const int HEXAGON	= 1;
	public const int GHOST		= 2;
	public const int KAMPARTO	= 3;
	public const int BUBBLE		= 4;

	public ClearBoom 			clearBoom;
	public System.Action		onCompleteMoving2Goal;
	public System.Action<Character>		onCompleteMovingEffect;
	
	public Vector2				posInRegion;

	protected int				characterType;
	protected Transform 		goalLogo;
	protected Animator			anim;
	private Vector3 			originalPos;
	private bool				nudging;

	protected virtual void Awake() {
		anim = GetComponent<Animator>();
		goalLogo = GameObject.FindWithTag("GoalLogo").transform;
	}
	
	public void MoveAbitThenReturn(Vector3 direction, float distance){
		Vector3 pos = transform.localPosition + (direction * distance);
		// Stored before the tween starts so the return leg goes to the pre-nudge spot. A second
		// nudge begun mid-tween keeps the first one's spot.
		if(!nudging)
			originalPos = CUtils.CopyVector3(transform.localPosition);
		nudging = true;
		
		iTween.MoveTo(gameObject, iTween.Hash("position", pos, "islocal", true, "easeType", iTween.EaseType.easeOutSine, "time", 0.12f, "oncomplete", "MoveReturn"));
	}
	private void MoveReturn(){
		iTween.MoveTo(gameObject, iTween.Hash("position", originalPos, "islocal", true, "easeType", iTween.EaseType.easeOutSine, "time", 0.12f, "oncomplete", "CompleteMovingEffect"));
	}
	private void CompleteMovingEffect(){
		nudging = false;
		if(onCompleteMovingEffect != null)
			onCompleteMovingEffect(this);
	}

	/// <summary>
	/// Must run as a coroutine; after the delay the piece moves to the TopBanner sorting layer so
	/// it draws above the board while it flies.
	/// </summary>
	public IEnumerator IEMove2Goal(float delay = 0, float time = 1.25f){
		
		yield return new WaitForSeconds(delay);

		// Change Sorting Layer
		CUtils.ChangeSortingLayerRecursively(transform, "TopBanner", 10);

		Hashtable hash = iTween.Hash("position", goalLogo, "time", time, "oncomplete", "CompleteMoving2Goal");

		iTween.MoveTo(gameObject, hash);
	}
	private void CompleteMoving2Goal(){
		Destroy(gameObject);

		// ANNOUNCE GOT SHAPE
		Animator goalAnim = GameObject.FindWithTag("GoalLogo").GetComponent<Animator>();
		goalAnim.SetTrigger("light");

		// onCompleteMoving2Goal has to be assigned before the flight starts, since it is called
		// without a null check.
		onCompleteMoving2Goal();
	}

	/// <summary>
	/// Clearing nudging lets the next nudge record a fresh start position; stopping mid-nudge
	/// leaves the piece where it is and skips onCompleteMovingEffect.
	/// </summary>
	public void StopMoveEffect(){
		nudging = false;
		iTween.Stop(gameObject);
	}
}
