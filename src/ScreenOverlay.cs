/*
 * Draws a texture over the whole screen at an opacity that starts fully opaque. Each FadeOut call
 * moves it toward clear or toward opaque by fadeSpeed times the frame time, and GetAlpha reports
 * the current value.
 */
using UnityEngine;

public class ScreenOverlay : MonoBehaviour {
	public Texture2D texture;
	public float fadeSpeed = 2.0f;

	private float alpha = 1.0f;

	public void FadeOut(bool _fadeOut) {
		// Clamped to 0..1. With fadeSpeed 2 at deltaTime 1/60, each call moves alpha by 1/30, so a
		// full fade takes 30 calls.
		alpha = Mathf.Clamp01(alpha + (_fadeOut ? -fadeSpeed : fadeSpeed) * Time.deltaTime);
	}

	public float GetAlpha() {
		return alpha;
	}

	void OnGUI() {
		if(alpha > 0.0f) {
			Color origGuiColor = GUI.color;
			GUI.color = new Color(1.0f, 1.0f, 1.0f, alpha);
			GUI.DrawTexture(Game.screenRect, texture);
			// Restores the shared GUI color so that later GUI drawing is not tinted by this alpha.
			GUI.color = origGuiColor;
		}
	}
}
