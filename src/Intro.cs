/*
 * An intro slideshow. Each advance slides the current picture out to the left and the next one in
 * from the right over switchTime seconds. Once a slide finishes, the button or a left swipe
 * advances; an up swipe, Menu or Escape skips. When next moves past the last picture, finishing
 * that slide requests the main menu.
 */
using UnityEngine;

public class Intro : MonoBehaviour {
	
	public Texture2D[] pic;
	
	public GUIStyle styleButton;
	public Vector2 offsetButton;
	private Rect buttonRect;
	
	public float switchTime;
	private float counter = 0.0f;
	
	/// <summary>
	/// -1 means there is no picture. index is the outgoing picture and next is the incoming one.
	/// </summary>
	private int index = -1;
	private int next = -1;
	
	void Start () {
		buttonRect = new Rect(Game.scaledScreenWidth - styleButton.fixedWidth - offsetButton.x, Game.scaledScreenHeight - styleButton.fixedHeight - offsetButton.y, styleButton.fixedWidth, styleButton.fixedHeight);
		
		SetPic(0);
	}
	void OnEnable() {
        FingerGestures.OnSwipe+= OnSwipe;
    }
    void OnDisable() {
        FingerGestures.OnSwipe -= OnSwipe;
    }
	
	void Update () {
		if(counter < 1.0f) {
			// counter is slide progress from 0 to 1, and it stays at 1 while waiting for input.
			counter += Time.deltaTime / switchTime;
			if(counter >= 1.0f) {
				counter = 1.0f;
				if(next >= pic.Length) {
					Game.SetNextState(Game.State.mainMenu);
				}
			}
		}
		
		if(Input.GetKeyDown(KeyCode.Menu) || Input.GetKeyDown(KeyCode.Escape)) {
			Skip();
		}
	}
	
	void OnGUI() {
		Game.SetFontScale();
		
		StereoView.DrawScene();
		
		if(index >= 0 && index < pic.Length && counter < 1.0f) {
			// The outgoing picture moves left by counter screen widths, while the incoming one
			// starts one width to the right. At counter 0.5, both are half a screen off centre.
			GUI.DrawTexture(new Rect((Game.scaledScreenWidth- pic[index].width)*0.5f - (Game.scaledScreenWidth*counter), (Game.scaledScreenHeight- pic[index].height)*0.5f, pic[index].width, pic[index].height), pic[index]);
		}
		
		if(next >= 0 && next < pic.Length) {
			GUI.DrawTexture(new Rect((Game.scaledScreenWidth - pic[next].width)*0.5f + (Game.scaledScreenWidth*(1.0f-counter)), (Game.scaledScreenHeight- pic[next].height)*0.5f, pic[next].width, pic[next].height), pic[next]);
		}
		// The button appears only once the slide is done and pictures remain.
		if(counter >= 1.0f && next < pic.Length && GUI.Button(buttonRect, string.Empty, styleButton)) {
			Game.PlayButtonSound();
			SetPic(next + 1);
		}
		
		Game.ResetFontScale();
	}
	
	/// <summary>
	/// Shifts next into index and restarts the slide.
	/// </summary>
	private void SetPic(int _index) {
		counter = 0.0f;
		index = next;
		next = _index;
	}
	
	public void OnSwipe(Vector2 _startPos, FingerGestures.SwipeDirection _direction, float _velocity) {
		if(counter >= 1.0f && next < pic.Length && _direction == FingerGestures.SwipeDirection.Left) {
			Game.PlayButtonSound();
			SetPic(next + 1);
		}
		else if(_direction == FingerGestures.SwipeDirection.Up) {
			Skip();
		}
	}

	/// <summary>
	/// Requests the main menu right away. It then moves next past the last picture so no further
	/// advance is offered.
	/// </summary>
	private void Skip() {
		counter = 1.0f;
		Game.SetNextState(Game.State.mainMenu);
		SetPic(pic.Length);
	}
}
