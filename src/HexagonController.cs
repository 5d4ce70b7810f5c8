using UnityEngine;
using System.Collections.Generic;

public class HexagonController : MonoBehaviour {
	public static List<Hexagon> hexagons;
	public static Hexagon currentHexagon;

	void Awake(){
		hexagons = new List<Hexagon>(GetComponentsInChildren<Hexagon>());
		currentHexagon = null;
	}

	/// <summary>The hexagon after the current one (the first when none), made current.</summary>
	public static Hexagon GetNextHexagon(){
		currentHexagon = hexagons[currentHexagon == null ? 0 : hexagons.IndexOf(currentHexagon) + 1];
		return currentHexagon;
	}
}
