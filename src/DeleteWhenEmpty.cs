using UnityEngine;

public class DeleteWhenEmpty : MonoBehaviour
{
	// Update is called once per frame
	void Update () {
		// Destroys this object as soon as its last child has gone, including when it starts with
		// no children.
		if(transform.childCount == 0)
			GameObject.Destroy(gameObject);
	}
}
