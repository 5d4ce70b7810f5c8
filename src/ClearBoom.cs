using UnityEngine;

/// <summary>An effect; nothing calls it yet.</summary>
public class ClearBoom : MonoBehaviour {
}
