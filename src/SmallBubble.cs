using UnityEngine;

/// <summary>One dot of the aiming guide.</summary>
public class SmallBubble : MonoBehaviour {
	public int bubbleType;

	public void SetEnable(bool enable){
		renderer.enabled = enable;
	}
}
