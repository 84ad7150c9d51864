/*
 * Creates bare engine objects for the game: 64×64 textures, fixed-size GUI styles, audio and
 * animation clips that carry only a name, and named GameObjects placed under a parent. Fill walks
 * a component's serialized fields by reflection. It gives each empty texture, audio clip or
 * unnamed GUI style a freshly made value named after the field, and StyleSize picks that style's
 * dimensions from the field name.
 */
using System.Reflection;
using UnityEngine;

public static class Art
{
	public static Texture2D Tex(string _name)
	{
		Texture2D tex = new Texture2D(64, 64);
		tex.name = _name;
		return tex;
	}

	public static GUIStyle Style(string _name, float _width, float _height)
	{
		GUIStyle style = new GUIStyle();
		style.name = _name;
		style.fixedWidth = _width;
		style.fixedHeight = _height;
		return style;
	}

	public static AudioClip Sound(string _name)
	{
		return new AudioClip(_name, 1.0f);
	}

	public static AnimationClip Clip(string _name, float _length)
	{
		return new AnimationClip(_name, _length);
	}

	public static void Fill(Component _component)
	{
		// GetFields on the concrete type also returns inherited public fields, but private fields
		// declared in base classes are not included, so those are never filled.
		foreach(FieldInfo field in _component.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)) {
			// Same rule as Unity serialization: public fields, or non-public ones marked
			// SerializeField; any other field is skipped.
			if(!field.IsPublic && !field.IsDefined(typeof(SerializeField), true)) {
				continue;
			}
			object value = field.GetValue(_component);
			// Only empty fields are replaced, so assets assigned before Fill survive and a second
			// Fill changes nothing for these types.
			if(field.FieldType == typeof(Texture2D) && (Texture2D)value == null) {
				field.SetValue(_component, Tex(field.Name));
			} else if(field.FieldType == typeof(AudioClip) && (AudioClip)value == null) {
				field.SetValue(_component, Sound(field.Name));
			} else if(field.FieldType == typeof(GUIStyle) && (value == null || string.IsNullOrEmpty(((GUIStyle)value).name))) {
				Vector2 size = StyleSize(field.Name);
				field.SetValue(_component, Style(field.Name, size.x, size.y));
			}
		}
	}

	/// <summary>
	/// Exact, case-sensitive match on the field name; e.g. styleHighscoreName gives 240×30 and any
	/// unlisted name gets 128×48.
	/// </summary>
	static Vector2 StyleSize(string _field)
	{
		switch(_field) {
			case "styleLevelButton": return new Vector2(200, 150);
			case "styleFrameHighscore": return new Vector2(500, 500);
			case "styleButtonPlay": return new Vector2(200, 80);
			case "styleBtnGoOnline":
			case "styleBtnGoOffline": return new Vector2(64, 48);
			case "styleHighscoreLoading": return new Vector2(300, 40);
			case "styleHighscorePosition": return new Vector2(60, 30);
			case "styleHighscoreName": return new Vector2(240, 30);
			case "styleHighscorePoints": return new Vector2(120, 30);
			case "styleHighscoreHighlight": return new Vector2(420, 30);
			case "styleOptionsButton":
			case "styleOptionsButtonSelected": return new Vector2(300, 60);
			case "styleOptionsButtonSmall":
			case "styleOptionsButtonSmallSelected": return new Vector2(140, 50);
			case "styleOptionsButtonBrightnessMinus":
			case "styleOptionsButtonBrightnessPlus": return new Vector2(60, 60);
			case "styleOptionsBackgroundBrightness": return new Vector2(160, 60);
			case "styleMenuButton": return new Vector2(300, 80);
			case "styleButtonMenu": return new Vector2(80, 80);
			case "styleLevelName": return new Vector2(300, 40);
			case "styleLevelTime": return new Vector2(150, 40);
			case "styleCounter": return new Vector2(80, 30);
			case "styleLabel": return new Vector2(400, 40);
			case "styleTextField": return new Vector2(300, 40);
			default: return new Vector2(128, 48);
		}
	}

	public static GameObject Make(string _name, Transform _parent, Vector3 _localPosition)
	{
		GameObject go = new GameObject(_name);
		if(_parent != null) {
			// The parent is set before localPosition so the position is taken relative to the
			// parent; with no parent the object stays at the root.
			go.transform.parent = _parent;
		}
		go.transform.localPosition = _localPosition;
		return go;
	}
}
