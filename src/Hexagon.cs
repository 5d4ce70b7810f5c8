/*
 * Hexagon plays "enter" and "explode" triggers; half a second after exploding it raises
 * onCompleteExploding, leaves HexagonController.hexagons and is destroyed.
 */
using UnityEngine;

public class Hexagon : Character {
	public System.Action onCompleteExploding;

	private Hexagon () {
		characterType = HEXAGON;
	}

	public void OnKampartoEnter(){
		anim.SetTrigger("enter");
	}

	public void Explode(){
		anim.SetTrigger("explode");
		Invoke("CompleteExploding", 0.5f);
	}

	/// <summary>Raised while still listed, then leaves the list.</summary>
	private void CompleteExploding(){
		if(onCompleteExploding != null)
			onCompleteExploding();
		HexagonController.hexagons.Remove(this);
		Destroy(gameObject);
	}
}
