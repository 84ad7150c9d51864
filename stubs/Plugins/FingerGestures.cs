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
	public delegate void SwipeEventHandler(Vector2 _startPos, SwipeDirection _direction, float _velocity);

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
		foreach(Touch _touch in Input.touches) {
			int _id = _touch.fingerId;
			Vector2 _pos = _touch.position;
			if(_touch.phase == TouchPhase.Began) {
				fingers[_id] = new Finger { start = _pos };
				OnFingerDown?.Invoke(_id, _pos);
				continue;
			}
			Finger _finger;
			if(!fingers.TryGetValue(_id, out _finger)) continue;
			_finger.held += Time.deltaTime;
			Vector2 _moved = _pos - _finger.start;
			if(_touch.phase == TouchPhase.Moved) {
				OnFingerMove?.Invoke(_id, _pos);
				if(!_finger.dragging && _moved.magnitude >= 5.0f) {
					_finger.dragging = true;
					OnFingerDragBegin?.Invoke(_id, _pos, _finger.start);
				}
				if(_finger.dragging) OnFingerDragMove?.Invoke(_id, _pos, _touch.deltaPosition);
			} else if(_touch.phase == TouchPhase.Ended) {
				fingers.Remove(_id);
				OnFingerUp?.Invoke(_id, _pos, _finger.held);
				if(_finger.dragging) OnFingerDragEnd?.Invoke(_id, _pos);
				if(_moved.magnitude >= 50.0f) {
					SwipeDirection _direction = Mathf.Abs(_moved.x) >= Mathf.Abs(_moved.y) ? (_moved.x > 0 ? SwipeDirection.Right : SwipeDirection.Left) : (_moved.y > 0 ? SwipeDirection.Up : SwipeDirection.Down);
					OnSwipe?.Invoke(_finger.start, _direction, _moved.magnitude / _finger.held);
				}
			}
		}
	}
}
