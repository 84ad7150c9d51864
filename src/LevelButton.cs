/*
 * Serializable per-level settings that Unity shows in the inspector: the level to start, icons,
 * unlock requirements, bonus items and scoring values. Fields marked HideInInspector carry runtime
 * state kept out of the editor, such as the layout rect and the highscore loading, player and
 * scrolling values.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class BonusItem
{
	public string id;
	public int points;
}

[System.Serializable]
public class LevelButton 
{
	public int levelToStart;
	public Texture2D icon;
	public Texture2D picCompleted;
	
	public string langID;
	[HideInInspector]
	public Rect rect;
	
	public int sectionToUnlock;
	public int numDiamonds;
	public int numKeys;
	public bool freeSection;
	
	/// <summary>
	/// Each entry pairs an id with a points value and is set per button in the inspector.
	/// </summary>
	public BonusItem[] bonusItems;
	
	// scoring
	public int pointsOnComplete = 50000;
	public int bonusNoDeath = 10000;
	public int bonusPerDiamond = 5000;
	
	public float targetTime = 360000.0f;
	public int bonusPerSecond = 10;
	
	// highscore
	[HideInInspector]
	public bool highscoreLoading;
	[HideInInspector]
	public bool highscoreLoaded;
	[HideInInspector]
	public string playerName;
	[HideInInspector]
	public string playerPoints;
	
	
	[HideInInspector]
	public float maxHighscoreScolling;
	[HideInInspector]
	public float highscoreScolling;
	[HideInInspector]
	public List<HighscoreEntry> highscore = new List<HighscoreEntry>();
	[HideInInspector]
	public int playerIndex = -1;

	[HideInInspector]
	public float maxHighscoreScollingOffline;
	[HideInInspector]
	public float highscoreScollingOffline;
}
