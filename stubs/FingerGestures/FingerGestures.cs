// Stand-in for the FingerGestures input library: no touch screen here; tests drive fingers through the Simulate* methods,
// which update Touches and raise the same events the library raises.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
	public enum FingerPhase { None, Began, Moved, Stationary, Ended }
	public enum SwipeDirection { }

	public class Finger
	{
		public int Index;
		public FingerPhase Phase;
		public Vector2 StartPosition;
		public Vector2 Position;
		public Vector2 PreviousPosition;
		public Vector2 DeltaPosition;
		public float StartTime;
		public bool moved;
	}

	public static FingerGestures Instance;
	public static readonly List<Finger> Touches = new List<Finger>();

	public static event Action<int, Vector2> OnFingerDown;
	public static event Action<int, Vector2, float> OnFingerUp;
	public static event Action<int, Vector2> OnFingerMoveBegin;
	public static event Action<int, Vector2> OnFingerMove;
	public static event Action<int, Vector2> OnFingerMoveEnd;
	public static event Action<int, Vector2, Vector2> OnFingerDragBegin;
	public static event Action<int, Vector2, Vector2> OnFingerDragMove;
	public static event Action<int, Vector2> OnFingerDragEnd;
	public static event Action<int, Vector2, SwipeDirection, float> OnFingerSwipe;

	void Awake() { Instance = this; }

	void OnDestroy() { if (Instance == this) Instance = null; }

	static Finger Find(int index) { return Touches.Find(f => f.Index == index); }

	public static void SimulateFingerDown(int index, Vector2 pos)
	{
		Finger f = Find(index);
		if (f == null) Touches.Add(f = new Finger { Index = index });
		f.Phase = FingerPhase.Began;
		f.StartPosition = f.Position = f.PreviousPosition = pos;
		f.DeltaPosition = Vector2.zero;
		f.StartTime = Time.time;
		f.moved = false;
		if (OnFingerDown != null) OnFingerDown(index, pos);
	}

	public static void SimulateFingerMove(int index, Vector2 pos)
	{
		Finger f = Find(index);
		if (f == null) return;
		f.PreviousPosition = f.Position;
		f.Position = pos;
		f.DeltaPosition = pos - f.PreviousPosition;
		f.Phase = FingerPhase.Moved;
		if (!f.moved)
		{
			f.moved = true;
			if (OnFingerMoveBegin != null) OnFingerMoveBegin(index, pos);
			if (OnFingerDragBegin != null) OnFingerDragBegin(index, pos, f.StartPosition);
		}
		if (OnFingerMove != null) OnFingerMove(index, pos);
		if (OnFingerDragMove != null) OnFingerDragMove(index, pos, f.DeltaPosition);
	}

	public static void SimulateFingerUp(int index, Vector2 pos)
	{
		Finger f = Find(index);
		if (f == null) return;
		f.PreviousPosition = f.Position;
		f.Position = pos;
		f.Phase = FingerPhase.Ended;
		Touches.Remove(f);
		if (f.moved)
		{
			if (OnFingerMoveEnd != null) OnFingerMoveEnd(index, pos);
			if (OnFingerDragEnd != null) OnFingerDragEnd(index, pos);
		}
		if (OnFingerUp != null) OnFingerUp(index, pos, Time.time - f.StartTime);
	}

	public static void SimulateSwipe(int index, Vector2 startPos, SwipeDirection direction, float velocity)
	{
		if (OnFingerSwipe != null) OnFingerSwipe(index, startPos, direction, velocity);
	}
}
