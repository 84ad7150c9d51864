/*
 * Serializable inspector data for a styled menu button and the kind of action its link targets.
 */
using UnityEngine;

[System.Serializable]
public class LinkButton
{
	public GUIStyle style;
	public string link;
	public LinkButtonTarget target;
	[HideInInspector]
	public Rect rect;
}

public enum LinkButtonTarget {
	link,
	archiv,
	options,
	rateMyApp
}
