// Stand-in for the TouchKit gesture plug-in: a small working replacement (pan and tap from the engine's touches).
using System;
using System.Collections.Generic;
using UnityEngine;

public enum TKGestureRecognizerState { Possible, Began, RecognizedAndStillRecognizing, Recognized, Failed }

public abstract class TKAbstractGestureRecognizer
{
	public TKGestureRecognizerState state = TKGestureRecognizerState.Possible;

	internal abstract void Feed(Touch[] touches);

	internal static bool Down(Touch t) { return t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled; }
}

public class TouchKit : MonoBehaviour
{
	static TouchKit instance;
	readonly List<TKAbstractGestureRecognizer> recognizers = new List<TKAbstractGestureRecognizer>();

	public static void addGestureRecognizer(TKAbstractGestureRecognizer recognizer)
	{
		if (instance == null)
		{
			GameObject go = new GameObject("TouchKit");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<TouchKit>();
		}
		instance.recognizers.Add(recognizer);
	}

	public static void removeAllGestureRecognizers()
	{
		if (instance != null) instance.recognizers.Clear();
	}

	void Update()
	{
		// Only the engine's touches are read, so mouse input makes no gestures here, whereas
		// TouchKit can simulate touches from the mouse in the editor.
		Touch[] touches = Input.touches;
		foreach (TKAbstractGestureRecognizer r in recognizers.ToArray())
			if (recognizers.Contains(r)) r.Feed(touches);
	}
}

public class TKPanRecognizer : TKAbstractGestureRecognizer
{
	public int minimumNumberOfTouches = 1;
	public event Action<TKPanRecognizer> gestureRecognizedEvent;
	public event Action<TKPanRecognizer> gestureCompleteEvent;
	Vector2 location;

	public Vector2 touchLocation() { return location; }

	internal override void Feed(Touch[] touches)
	{
		int n = 0;
		bool moved = false;
		Vector2 sum = Vector2.zero;
		foreach (Touch t in touches)
		{
			if (!Down(t)) continue;
			n++;
			sum += t.position;
			moved |= t.phase == TouchPhase.Moved;
		}
		if (n > 0 && n >= minimumNumberOfTouches)
		{
			location = sum / n;
			if (!moved) return;
			state = TKGestureRecognizerState.RecognizedAndStillRecognizing;
			if (gestureRecognizedEvent != null) gestureRecognizedEvent(this);
		}
		else if (state == TKGestureRecognizerState.RecognizedAndStillRecognizing)
		{
			state = TKGestureRecognizerState.Recognized;
			if (gestureCompleteEvent != null) gestureCompleteEvent(this);
			state = TKGestureRecognizerState.Possible;
		}
	}
}

public class TKTapRecognizer : TKAbstractGestureRecognizer
{
	public event Action<TKTapRecognizer> gestureRecognizedEvent;
	int finger = -1;
	float startTime;
	Vector2 start;

	internal override void Feed(Touch[] touches)
	{
		if (touches.Length != 1) { finger = -1; return; }
		Touch t = touches[0];
		if (t.phase == TouchPhase.Began)
		{
			finger = t.fingerId;
			startTime = Time.time;
			start = t.position;
			return;
		}
		if (t.fingerId != finger) return;
		if (Time.time - startTime > 0.5f || Vector2.Distance(t.position, start) > 20) { finger = -1; return; }
		if (Down(t)) return;
		finger = -1;
		state = TKGestureRecognizerState.Recognized;
		if (gestureRecognizedEvent != null) gestureRecognizedEvent(this);
		state = TKGestureRecognizerState.Possible;
	}
}
