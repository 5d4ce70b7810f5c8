using UnityEngine;

public class UICamera : MonoBehaviour {
	public static UICamera instance;

	void Awake(){
		instance = this;
	}

	/// <summary>Half the main camera's view width, in world units.</summary>
	public float GetWidth(){
		return Camera.main.orthographicSize * Camera.main.aspect;
	}
}
