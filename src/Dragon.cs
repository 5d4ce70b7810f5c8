/*
 * Plays a throw animation through an Animator trigger and signals completion through
 * onCompleteThrowing.
 */
using UnityEngine;

public class Dragon : MonoBehaviour {
	private Animator anim;
	public System.Action onCompleteThrowing;

	void Awake(){
		anim = GetComponent<Animator> ();
	}

	public void ThrowBubble(){
		anim.SetTrigger ("throw");
	}

	public void EndThrowing(){
		onCompleteThrowing ();
	}

	/// <summary>
	/// True only while animator layer 0 is in its Idle state.
	/// </summary>
	public bool IsAvailabe2Shoot(){
		return anim.GetCurrentAnimatorStateInfo (0).IsName ("Idle");
	}
}
