/*
 * Base class for platforms. Each one publishes its per-step displacement in movement and skips
 * moving while move is false.
 */
using UnityEngine;

public class IFerry : MonoBehaviour {

	public Vector3 movement { get; protected set; }
	
	protected bool move = true;

	void Start() {

	}
	
	void Update () {

	}
	
	private void SetActive(bool _active) {
		move = _active;
	}
}
