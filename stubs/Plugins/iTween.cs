// Stand-in for the iTween tweening plug-in: a small working replacement (linear easing, only the calls the scripts make).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, spring, easeOutCubic, easeOutBounce, easeInBounce }
	public enum LoopType { none, pingPong }

	/// <summary>
	/// An odd trailing argument is dropped without a message here, whereas iTween's Hash logs an
	/// error for an odd argument count.
	/// </summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[((string)args[i]).ToLower()] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scaleto"); }
	public static void ScaleBy(GameObject target, Hashtable args) { Launch(target, args, "scaleby"); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, "rotateby"); }
	public static void PunchRotation(GameObject target, Hashtable args) { Launch(target, args, "punchrotation"); }
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, "punchscale"); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value"); }
	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, args, "fade"); }
	public static void AudioTo(GameObject target, Hashtable args) { Launch(target, args, "audio"); }

	static void Launch(GameObject target, Hashtable args, string kind)
	{
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = args;
		t.delay = t.F("delay", 0);
		t.time = t.F("time", 1);
		t.local = args["islocal"] is bool && (bool)args["islocal"];
		// Only pingPong repeats here; iTween's LoopType also has loop, which restarts the tween
		// from its start, and that value is absent from this enum.
		t.loop = args["looptype"] is LoopType && (LoopType)args["looptype"] == LoopType.pingPong;
	}

	string kind;
	Hashtable args;
	float delay, time, elapsed;
	bool local, loop, begun;
	Vector3 from, to;
	Renderer[] renderers;
	float[] alphas;
	AudioSource source;

	float F(string key, float otherwise) { return args.Contains(key) ? Convert.ToSingle(args[key]) : otherwise; }

	Vector3 Axes(Vector3 v)
	{
		return new Vector3(F("x", v.x), F("y", v.y), F("z", v.z));
	}

	void Begin()
	{
		Transform tr = transform;
		switch (kind)
		{
			case "move":
				from = local ? tr.localPosition : tr.position;
				to = Axes(args.Contains("position") ? (Vector3)args["position"] : from);
				break;
			case "scaleto": from = tr.localScale; to = Axes(from); break;
			case "scaleby":
				from = tr.localScale;
				Vector3 a = (Vector3)args["amount"];
				to = new Vector3(from.x * a.x, from.y * a.y, from.z * a.z);
				break;
			case "rotateby": from = tr.eulerAngles; to = from + Axes(Vector3.zero) * 360f; break;
			case "punchrotation": from = tr.eulerAngles; to = from + Axes(Vector3.zero); break;
			case "punchscale": from = tr.localScale; to = from + (Vector3)args["amount"]; break;
			case "value": from = new Vector3(F("from", 0), 0, 0); to = new Vector3(F("to", 0), 0, 0); break;
			case "fade":
				renderers = GetComponentsInChildren<Renderer>();
				alphas = new float[renderers.Length];
				for (int i = 0; i < renderers.Length; i++) alphas[i] = renderers[i].color.a;
				to = new Vector3(F("alpha", 0), 0, 0);
				break;
			case "audio":
				source = args["audiosource"] as AudioSource;
				if (source == null) source = GetComponent<AudioSource>();
				from = new Vector3(source.volume, 0, 0);
				to = new Vector3(F("volume", source.volume), 0, 0);
				break;
		}
	}

	void Apply(float p)
	{
		Transform tr = transform;
		// Progress is applied linearly here, whatever easetype the arguments name, whereas iTween
		// applies the chosen easing curve; punches here are a single sine arc rather than iTween's
		// decaying shake.
		Vector3 v = from + (to - from) * p;
		if (kind.StartsWith("punch")) v = from + (to - from) * Mathf.Sin(p * (float)Math.PI);
		switch (kind)
		{
			case "move": if (local) tr.localPosition = v; else tr.position = v; break;
			case "scaleto": case "scaleby": case "punchscale": tr.localScale = v; break;
			case "rotateby": case "punchrotation": tr.eulerAngles = v; break;
			case "value":
				if (args.Contains("onupdate"))
				{
					GameObject receiver = args["onupdatetarget"] as GameObject;
					(receiver != null ? receiver : gameObject).SendMessage((string)args["onupdate"], v.x);
				}
				break;
			case "fade":
				for (int i = 0; i < renderers.Length; i++)
				{
					if (renderers[i] == null) continue;
					Color c = renderers[i].color;
					renderers[i].color = new Color(c.r, c.g, c.b, Mathf.Lerp(alphas[i], to.x, p));
				}
				break;
			case "audio": source.volume = v.x; break;
		}
	}

	void Update()
	{
		if (delay > 0) { delay -= Time.deltaTime; return; }
		if (!begun) { begun = true; Begin(); }
		elapsed += Time.deltaTime;
		float p = time > 0 ? elapsed / time : 1;
		if (loop)
		{
			p %= 2;
			Apply(p <= 1 ? p : 2 - p);
			return;
		}
		Apply(Mathf.Clamp01(p));
		if (p < 1) return;
		Destroy(this);
		if (!args.Contains("oncomplete")) return;
		GameObject target = args["oncompletetarget"] as GameObject;
		(target != null ? target : gameObject).SendMessage((string)args["oncomplete"], args["oncompleteparams"]);
	}
}
