// Replacement for the iTween library, not iTween itself: MoveTo really moves a GameObject frame by frame,
// in a line or through a path, and sends its oncomplete message when the move ends.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeOutSine }

	Vector3[] points;
	bool local;
	float time, elapsed;
	EaseType ease;
	string oncomplete;

	/// <summary>Keys are read case-insensitively.</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable(StringComparer.OrdinalIgnoreCase);
		for (int i = 0; i < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	/// <summary>Keys: position (a Vector3, or a Transform's world position), path, islocal, time, easeType,
	/// oncomplete. Replaces the move the object had.</summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween t = target.GetComponent<iTween>() ?? target.AddComponent<iTween>();
		t.local = args["islocal"] is true;
		Vector3 from = t.local ? target.transform.localPosition : target.transform.position;
		object to = args["position"];
		t.points = args["path"] as Vector3[] ?? new[] { from, to is Transform goal ? goal.position : (Vector3)to };
		t.time = Convert.ToSingle(args["time"] ?? 1f);
		t.ease = args["easeType"] is EaseType e ? e : EaseType.linear;
		t.oncomplete = args["oncomplete"] as string;
		t.elapsed = 0;
	}

	/// <summary>Ends the move where it is, with no oncomplete.</summary>
	public static void Stop(GameObject target)
	{
		iTween t = target.GetComponent<iTween>();
		if (t != null) t.points = null;
	}

	void Update()
	{
		if (points == null) return;
		elapsed += Time.deltaTime;
		bool done = elapsed + 1e-4f >= time;
		float f = done ? 1 : elapsed / time;
		if (ease == EaseType.easeOutSine) f = MathF.Sin(f * MathF.PI / 2);
		float total = 0;
		for (int i = 1; i < points.Length; i++) total += Vector3.Distance(points[i - 1], points[i]);
		float d = f * total;
		Vector3 p = points[points.Length - 1];
		for (int i = 1; i < points.Length; i++)
		{
			float step = Vector3.Distance(points[i - 1], points[i]);
			if (d < step) { p = points[i - 1] + (points[i] - points[i - 1]) * (d / step); break; }
			d -= step;
		}
		if (local) transform.localPosition = p; else transform.position = p;
		if (!done) return;
		points = null;
		if (oncomplete != null) gameObject.SendMessage(oncomplete);
	}
}

/// <summary>A named path placed in the scene; GetPath gives a copy of its nodes.</summary>
public class iTweenPath : MonoBehaviour
{
	public string pathName;
	public Vector3[] nodes;
	static Dictionary<string, iTweenPath> paths = new Dictionary<string, iTweenPath>();

	void Awake() { paths[pathName] = this; }

	public static Vector3[] GetPath(string name) => (Vector3[])paths[name].nodes.Clone();
}
