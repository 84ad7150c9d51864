// Stand-in of the FingerGestures plug-in: touch gestures from Input.touches.
using System.Collections.Generic;
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
	public enum SwipeDirection { Right, Left, Up, Down }

	public delegate void FingerDownEventHandler(int _fingerIndex, Vector2 _fingerPos);
	public delegate void FingerUpEventHandler(int _fingerIndex, Vector2 _fingerPos, float _timeHeldDown);
	public delegate void FingerMoveEventHandler(int _fingerIndex, Vector2 _fingerPos);
	public delegate void FingerDragBeginEventHandler(int _fingerIndex, Vector2 _fingerPos, Vector2 _startPos);
	public delegate void FingerDragMoveEventHandler(int _fingerIndex, Vector2 _fingerPos, Vector2 _delta);
	public delegate void FingerDragEndEventHandler(int _fingerIndex, Vector2 _fingerPos);
	public delegate void SwipeEventHandler(Vector2 _startPos, SwipeDirection direction, float _velocity);

	public static event FingerDownEventHandler OnFingerDown;
	public static event FingerUpEventHandler OnFingerUp;
	public static event FingerMoveEventHandler OnFingerMove;
	public static event FingerDragBeginEventHandler OnFingerDragBegin;
	public static event FingerDragMoveEventHandler OnFingerDragMove;
	public static event FingerDragEndEventHandler OnFingerDragEnd;
	public static event SwipeEventHandler OnSwipe;

	private class Finger { public Vector2 start; public float held; public bool dragging; }

	private Dictionary<int, Finger> fingers = new Dictionary<int, Finger>();

	void Update() {
		foreach(Touch touch in Input.touches) {
			int id = touch.fingerId;
			Vector2 pos = touch.position;
			if(touch.phase == TouchPhase.Began) {
				fingers[id] = new Finger { start = pos };
				OnFingerDown?.Invoke(id, pos);
				continue;
			}
			Finger finger;
			if(!fingers.TryGetValue(id, out finger)) continue;
			finger.held += Time.deltaTime;
			Vector2 moved = pos - finger.start;
			if(touch.phase == TouchPhase.Moved) {
				OnFingerMove?.Invoke(id, pos);
				if(!finger.dragging && moved.magnitude >= 5.0f) {
					finger.dragging = true;
					OnFingerDragBegin?.Invoke(id, pos, finger.start);
				}
				if(finger.dragging) OnFingerDragMove?.Invoke(id, pos, touch.deltaPosition);
			} else if(touch.phase == TouchPhase.Ended) {
				fingers.Remove(id);
				OnFingerUp?.Invoke(id, pos, finger.held);
				if(finger.dragging) OnFingerDragEnd?.Invoke(id, pos);
				if(moved.magnitude >= 50.0f) {
					SwipeDirection direction = Mathf.Abs(moved.x) >= Mathf.Abs(moved.y) ? (moved.x > 0 ? SwipeDirection.Right : SwipeDirection.Left) : (moved.y > 0 ? SwipeDirection.Up : SwipeDirection.Down);
					OnSwipe?.Invoke(finger.start, direction, moved.magnitude / finger.held);
				}
			}
		}
	}
}
