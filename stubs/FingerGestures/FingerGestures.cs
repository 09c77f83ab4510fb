// Stand-in for the FingerGestures input library: no touch screen here, so no finger touches and none of its events fire.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
	public enum FingerPhase { None, Began, Moved }
	/// <summary>
	/// Empty in this stub, so no direction can be named; FingerGestures defines directions such as
	/// left, right, up and down.
	/// </summary>
	public enum SwipeDirection { }

	public class Finger
	{
		public FingerPhase Phase;
		public Vector2 Position;
		public Vector2 PreviousPosition;
		public Vector2 DeltaPosition;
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
}
