using UnityEngine;
using System.Collections.Generic;

/// <summary>The colours in play.</summary>
public class BubbleController : MonoBehaviour {
	public static List<int> listBubbleTypes;

	void Awake(){
		listBubbleTypes = new List<int> { 1, 2, 3, 4 };
	}

	/// <summary>-1 when no colour is in play.</summary>
	public static int GetRandomBubbleType(){
		if(listBubbleTypes.Count == 0)
			return -1;
		return listBubbleTypes[Random.Range(0, listBubbleTypes.Count)];
	}
}
