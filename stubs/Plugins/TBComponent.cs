// Stand-in of the FingerGestures plug-in: TBComponent, base of the toolbox gestures.
using UnityEngine;

public class TBComponent : MonoBehaviour
{
	public class Message
	{
		public string methodName;
		public GameObject target;
		public bool enabled = true;

		public Message(string _methodName) {
			methodName = _methodName;
		}
	}

	public delegate void EventHandler<T>(T _sender) where T : TBComponent;

	public int FingerIndex { get; set; }
	public Vector2 FingerPos { get; set; }

	protected bool Send(Message _msg) {
		if(!enabled || !_msg.enabled) return false;
		(_msg.target ? _msg.target : gameObject).SendMessage(_msg.methodName, this);
		return true;
	}
}
