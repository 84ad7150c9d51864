/*
 * The class's only member, the static DrawScene, has an empty body, so calling it has no effect.
 */
using UnityEngine;

public class StereoView : MonoBehaviour {
	public static void DrawScene() {
	}
}
