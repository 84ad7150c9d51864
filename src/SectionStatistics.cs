/*
 * Shows the score screen for a section. GenerateStatistics derives six point lines from the level
 * button's rewards and the section state, then opens the screen. OnGUI draws the lines with a name
 * field and two buttons while the game is in its statistics state. OnSkip closes the screen; on
 * submit it first saves the name, adds the total to the local scores and sends it to the highscore
 * URL.
 */
using UnityEngine;
using System;

public class SectionStatistics : MonoBehaviour {
	public GUIStyle styleLabel;
	public GUIStyle styleTextField;
	public GUIStyle styleButton;
	public float offsetY = 20.0f;

	/// <summary>
	/// Label ids in display order; entry i is shown beside points[i], and the last entry is the sum
	/// of the others.
	/// </summary>
	private static readonly string[] lineIDs = { "STAT_COMPLETE", "STAT_NODEATH", "STAT_DIAMONDS", "STAT_TIME", "STAT_ITEMS", "STAT_TOTAL" };

	private int section;
	private int[] points = new int[6];
	private Texture2D picCompleted;
	private string playerName = string.Empty;
	private bool open = false;

	public void GenerateStatistics(int _section, LevelButton _button, SectionState _state) {
		section = _section;
		picCompleted = _button.picCompleted;
		points[0] = _button.pointsOnComplete;
		points[1] = _state.numDeath == 0 ? _button.bonusNoDeath : 0;
		points[2] = _state.diamonds * _button.bonusPerDiamond;
		// Each whole second under the target earns bonusPerSecond. With targetTime 90, playTime
		// 72.6 and 5 per second, floor(17.4) = 17 gives 85. Finishing over time gives 0 rather
		// than a negative bonus.
		points[3] = Math.Max(0, Mathf.FloorToInt(_button.targetTime - (float)_state.playTime)) * _button.bonusPerSecond;
		points[4] = 0;
		foreach(BonusItem item in _button.bonusItems) {
			if(_state.items.Contains(item.id))
				points[4] += item.points;
		}
		points[5] = points[0] + points[1] + points[2] + points[3] + points[4];
		// Prefills the field with the last used name; when there is none, the field starts empty
		// and Submit does nothing until a name is typed.
		playerName = Game.GetLastUsedName() ?? string.Empty;
		open = true;
	}

	void OnGUI() {
		if(Game.GetState() != Game.State.sectionStatistics)
			return;

		StereoView.DrawScene();

		Game.SetFontScale();

		float x = (Game.scaledScreenWidth - styleLabel.fixedWidth) * 0.5f;
		float y = offsetY;
		GUI.DrawTexture(new Rect((Game.scaledScreenWidth - picCompleted.width) * 0.5f, y, picCompleted.width, picCompleted.height), picCompleted);
		y += picCompleted.height;
		for(int i = 0; i < lineIDs.Length; ++i) {
			GUI.Label(new Rect(x, y, styleLabel.fixedWidth, styleLabel.fixedHeight), LocaManager.GetString(lineIDs[i]) + ": " + points[i].ToString(), styleLabel);
			y += styleLabel.fixedHeight;
		}
		GUI.Label(new Rect(x, y, styleLabel.fixedWidth, styleLabel.fixedHeight), LocaManager.GetString("STAT_NAME"), styleLabel);
		y += styleLabel.fixedHeight;
		playerName = GUI.TextField(new Rect((Game.scaledScreenWidth - styleTextField.fixedWidth) * 0.5f, y, styleTextField.fixedWidth, styleTextField.fixedHeight), playerName, styleTextField);
		y += styleTextField.fixedHeight;
		if(GUI.Button(new Rect(Game.scaledScreenWidth * 0.5f - styleButton.fixedWidth, y, styleButton.fixedWidth, styleButton.fixedHeight), LocaManager.GetString("BTN_SUBMIT"), styleButton)) {
			Game.PlayButtonSound();
			OnSkip(true);
		}
		if(GUI.Button(new Rect(Game.scaledScreenWidth * 0.5f, y, styleButton.fixedWidth, styleButton.fixedHeight), LocaManager.GetString("BTN_SKIP"), styleButton)) {
			Game.PlayButtonSound();
			OnSkip(false);
		}

		Game.ResetFontScale();
	}

	/// <summary>
	/// A submit with an empty name is ignored, which leaves the screen open until a name is typed
	/// or Skip is pressed.
	/// </summary>
	public void OnSkip(bool _submit) {
		// Once left, the screen takes no second submit while it fades out.
		if(!open || (_submit && playerName.Length == 0))
			return;
		open = false;
		if(_submit) {
			Game.SetLastUsedName(playerName);
			Game.AddSectionScore(section, playerName, points[5]);
			// The name is percent-escaped so that spaces or '&' in it cannot split the query. The
			// WWW object is discarded, so the request is sent without its reply being read.
			new WWW(Game.urlSetHighscore + "?section=" + section.ToString() + "&id=" + Game.GetGUID() + "&name=" + Uri.EscapeDataString(playerName) + "&points=" + points[5].ToString());
		}
		Game.SetNextState(Game.State.mainMenu);
	}
}
