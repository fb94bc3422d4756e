// A small working replacement for the iTween tweening library, which can't be had here: Hash and the
// four calls that src/ makes. A tween is a component that runs in the engine's frames over "time"
// seconds, with linear easing, then sends "oncomplete" to "oncompletetarget" (the tweened object
// where none is given).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	Hashtable args;
	Action<float> apply;
	float time, elapsed;

	public static Hashtable Hash (params object[] args) {
		Hashtable hash = new Hashtable ();
		for (int i = 0; i < args.Length; i += 2)
			hash [args [i]] = args [i + 1];
		return hash;
	}

	public static void MoveTo (GameObject target, Hashtable args) {
		Transform transform = target.transform;
		Vector3 from = transform.position;
		Vector3 to = Get (args, from);
		Launch (target, args, f => transform.position = from + (to - from) * f);
	}

	public static void MoveBy (GameObject target, Hashtable args) {
		Vector3 amount = Get (args, new Vector3 ());
		float done = 0;
		Launch (target, args, f => {
			target.transform.Translate (amount * (f - done));
			done = f;
		});
	}

	public static void RotateBy (GameObject target, Hashtable args) {
		float amount = Get (args, "z", 0), done = 0;
		Launch (target, args, f => {
			target.transform.eulerAngles.z += amount * (f - done);
			done = f;
		});
	}

	// The scale swings by the given amounts and comes back to where it started.
	public static void PunchScale (GameObject target, Hashtable args) {
		Transform transform = target.transform;
		Vector3 from = transform.localScale;
		Vector3 amount = Get (args, new Vector3 ());
		Launch (target, args, f => transform.localScale = from + amount * (float)(Math.Sin (Math.PI * f) * (1 - f)));
	}

	static float Get (Hashtable args, string key, float otherwise) => args.Contains (key) ? Convert.ToSingle (args [key]) : otherwise;
	static Vector3 Get (Hashtable args, Vector3 otherwise) => new Vector3 (Get (args, "x", otherwise.x), Get (args, "y", otherwise.y), Get (args, "z", otherwise.z));

	static void Launch (GameObject target, Hashtable args, Action<float> apply) {
		iTween tween = target.AddComponent<iTween> ();
		tween.args = args;
		tween.apply = apply;
		tween.time = Get (args, "time", 1);
	}

	void Update () {
		elapsed += Time.deltaTime;
		float f = Math.Min (elapsed / time, 1);
		apply (f);
		if (f < 1)
			return;
		Destroy (this);
		if (args.Contains ("oncomplete"))
			((GameObject)args ["oncompletetarget"] ?? gameObject).SendMessage ((string)args ["oncomplete"]);
	}
}
