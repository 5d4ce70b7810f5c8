using UnityEngine;
using UnityEngine.UI;

/// <summary>The number of bubbles left, shown in its Text.</summary>
public class RemainingBubble : MonoBehaviour {
	public static RemainingBubble instance;
	private int numofBubble;

	public int NumofBubble {
		get { return numofBubble; }
		set {
			numofBubble = value;
			GetComponent<Text>().text = value.ToString();
		}
	}

	void Awake(){
		instance = this;
	}
}
