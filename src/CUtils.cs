using UnityEngine;

public static class CUtils {
	public static Vector3 CopyVector3(Vector3 v){
		return new Vector3(v.x, v.y, v.z);
	}

	/// <summary>Every renderer under t moves to the layer, its order shifted by change.</summary>
	public static void ChangeSortingLayerRecursively(Transform t, string layer, int change){
		foreach(Renderer r in t.GetComponentsInChildren<Renderer>()){
			r.sortingLayerName = layer;
			r.sortingOrder += change;
		}
	}
}
