// Stand-in of the Unity engine: immediate-mode GUI that records what it draws and answers host clicks and typing.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	[Serializable]
	public class GUIStyle {
		[field: SerializeField] public string name { get; set; } = "";
		[field: SerializeField] public float fixedWidth { get; set; }
		[field: SerializeField] public float fixedHeight { get; set; }
	}

	public enum ScaleMode { StretchToFill = 0 }

	public class GUIRecord {
		public string kind;
		public string text;
		public Rect rect;
		public float alpha;
	}

	public class GUI {
		static readonly List<Vector2> groups = new List<Vector2>();
		public static Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		internal static void Reset() {
			color = new Color(1f, 1f, 1f, 1f);
			matrix = Matrix4x4.identity;
			groups.Clear();
		}

		static Vector2 Offset() { return groups.Count > 0 ? groups[groups.Count - 1] : Vector2.zero; }

		static Rect Record(string _kind, string _text, Rect _r) {
			Vector2 o = Offset();
			Matrix4x4 m = matrix;
			Rect s = new Rect((_r.x + o.x) * m.s.x + m.t.x, (_r.y + o.y) * m.s.y + m.t.y, _r.width * m.s.x, _r.height * m.s.y);
			Host.gui.Add(new GUIRecord { kind = _kind, text = _text, rect = s, alpha = color.a });
			return s;
		}

		/// <summary>
		/// An empty label or field shows the style's name here, whereas Unity would show no text.
		/// </summary>
		static string Text(string _text, GUIStyle _style) { return string.IsNullOrEmpty(_text) ? _style.name : _text; }

		public static void DrawTexture(Rect _position, Texture _image) { Record("texture", _image.name, _position); }

		public static void DrawTexture(Rect _position, Texture _image, ScaleMode _scaleMode, bool _alphaBlend) { DrawTexture(_position, _image); }

		public static void Label(Rect _position, string _text, GUIStyle _style) { Record("label", Text(_text, _style), _position); }

		public static bool Button(Rect _position, string _text, GUIStyle _style) {
			Rect s = Record("button", Text(_text, _style), _position);
			if (Host.click == null || !s.Contains(Host.click.Value)) return false;
			Host.click = null;
			return true;
		}

		public static string TextField(Rect _position, string _text, GUIStyle _style) {
			if (Host.typed != null) {
				// Typed text replaces the whole field here; in Unity, keystrokes edit the existing
				// text.
				_text = Host.typed;
				Host.typed = null;
			}
			Record("textfield", Text(_text, _style), _position);
			return _text;
		}

		/// <summary>
		/// Only offsets later controls, whereas Unity also clips them to the group's rect.
		/// </summary>
		public static void BeginGroup(Rect _position) {
			Vector2 o = Offset();
			groups.Add(new Vector2(o.x + _position.x, o.y + _position.y));
		}

		public static void EndGroup() { groups.RemoveAt(groups.Count - 1); }
	}
}
