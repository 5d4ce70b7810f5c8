using UnityEngine;
using System.Collections.Generic;

/// <summary>Keeps the landed bubbles and the states that block shooting (2: a bubble flies).</summary>
public class BallsRegion : MonoBehaviour {
	public static BallsRegion instance;
	public List<Bubble> bubbles = new List<Bubble>();
	public HashSet<int> states = new HashSet<int>();

	private float colliderRadius = Bubble.RADIUS;

	void Awake(){
		instance = this;
	}

	public void AddState(int state){
		states.Add(state);
	}

	public bool IsAvailableToShoot(){
		return states.Count == 0;
	}

	/// <summary>While aiming, colliders are two radii: where a flying bubble would touch.</summary>
	public void SetAllBubblesColliderRadius(bool aiming){
		colliderRadius = aiming ? 2 * Bubble.RADIUS : Bubble.RADIUS;
	}

	/// <summary>index: the first guide dot at or past the nearest hit along the ray, -1 if none is.</summary>
	public bool IsCollidingWithSmallBubbleRay(out int index, Ray ray){
		index = -1;
		float nearest = float.MaxValue;
		float radius2 = colliderRadius * colliderRadius;
		foreach(Bubble bubble in bubbles){
			Vector3 toCenter = bubble.transform.position - ray.origin;
			float along = Vector3.Dot(toCenter, ray.direction);
			float miss2 = Vector3.Dot(toCenter, toCenter) - along * along;
			if(along > 0 && miss2 < radius2)
				nearest = System.Math.Min(nearest, along - Mathf.Sqrt(radius2 - miss2));
		}
		if(nearest == float.MaxValue)
			return false;
		int i = 0;
		foreach(SmallBubble dot in BallShooter.instance.smallBallSpawner.GetListBalls()){
			if(Vector3.Dot(dot.transform.position - ray.origin, ray.direction) >= nearest){
				index = i;
				break;
			}
			i++;
		}
		return true;
	}

	public bool IsCollidingWithSmallBubble(SmallBubble dot){
		return bubbles.Exists(b => Vector3.Distance(b.transform.position, dot.transform.position) < colliderRadius);
	}
}
