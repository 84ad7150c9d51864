/*
 * A level component. It registers itself as the menu background when flagged, fetches its
 * localized name, and hands its background sound to the atmosphere player.
 */
using UnityEngine;

public class LevelData : MonoBehaviour {
	
	public int id;
	public float death;
	
	public bool menuBG;
	public bool startLevel;

	public AudioClip bgSound;
	
	public string levelName { get; protected set; }
	
	void Start () {
		if(menuBG) {
			Game.SetMenuLevel(this);
		}
		// Ids below 10 get a leading zero, so id 3 gives LEVEL_03 and id 12 gives LEVEL_12.
		levelName = LocaManager.GetString((id > 9 ? "LEVEL_" : "LEVEL_0") + id.ToString());
		
		Game.atmoPlayer.SetAtmo(bgSound, !menuBG);
	}
	
	/// <summary>
	/// Searches this object and all of its descendants, including inactive ones. It returns the
	/// first exact name match, or null.
	/// </summary>
	public GameObject GetChild(string name) {	
		Component[] allChildren = gameObject.GetComponentsInChildren(typeof(Transform), true);
		
		foreach(Transform child in allChildren) {
			if(child.gameObject.name == name) {
				return child.gameObject;
			}
		}
	
		return null;                             
	}
}
