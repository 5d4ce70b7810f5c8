using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>The aiming guide: a straight line of dots from the spawner and its reflection off a side wall.</summary>
public class SmallBallSpawner : MonoBehaviour {
	public SmallBubble smallBubble;

	private LinkedList<SmallBubble> listBalls = new LinkedList<SmallBubble>();
	private LinkedList<SmallBubble> reflectBalls = new LinkedList<SmallBubble>();
	private Vector3 direction = Vector3.up;
	private bool ballsVisible;

	void Awake(){
		for(int i = 0; i < 25; i++){
			SmallBubble ball = (SmallBubble)Instantiate(smallBubble);
			ball.transform.SetParent(transform);
			ball.SetEnable(false);
			(i < 15 ? listBalls : reflectBalls).AddLast(ball);
		}
	}

	public LinkedList<SmallBubble> GetListBalls(){
		return listBalls;
	}

	public LinkedList<SmallBubble> GetReflectBalls(){
		return reflectBalls;
	}

	public Vector3 GetDirection(){
		return direction;
	}

	public bool GetBallsVisible(){
		return ballsVisible;
	}

	public void ChangeSmallBallsDirection(Vector3 point){
		direction = (point - transform.position).normalized;
		float along = 0.5f;
		foreach(SmallBubble ball in listBalls){
			ball.transform.position = transform.position + direction * along;
			along += 0.5f;
		}
	}

	/// <summary>Shows or hides the straight guide; the reflected one is hidden.</summary>
	public void SetBallsVisible(bool visible){
		ballsVisible = visible;
		foreach(SmallBubble ball in listBalls)
			ball.SetEnable(visible);
		SetRefectBallsVisible(false);
	}

	public void SetRefectBallsVisible(bool visible){
		foreach(SmallBubble ball in reflectBalls)
			ball.SetEnable(visible);
	}

	/// <summary>The reflected line starts where the line of straight dot index meets the wall and goes on
	/// mirrored, shown as the straight guide is.</summary>
	public void ChangePositionReflectSmallBubbles(int index){
		float wall = UICamera.instance.GetWidth();
		if(listBalls.ElementAt(index).transform.position.x < 0)
			wall = -wall;
		float along = (wall - transform.position.x) / direction.x;
		foreach(SmallBubble ball in reflectBalls){
			Vector3 pos = transform.position + direction * along;
			pos.x = 2 * wall - pos.x;
			ball.transform.position = pos;
			along += 0.5f;
		}
		SetRefectBallsVisible(ballsVisible);
	}

	public void SetBubblesType(int type){
		foreach(SmallBubble ball in listBalls.Concat(reflectBalls))
			ball.bubbleType = type;
	}
}
