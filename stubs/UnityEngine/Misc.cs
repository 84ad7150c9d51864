// Stand-in of the Unity engine: Time, Screen, Input, Application, Debug, Gizmos, Resources, WWW and the yield instructions.
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;

namespace UnityEngine {
	public sealed class Time {
		static readonly Stopwatch watch = Stopwatch.StartNew();
		/// <summary>
		/// Always the fixed step, 0.02 by default, unlike Unity, where deltaTime outside
		/// FixedUpdate is the measured time of the last frame.
		/// </summary>
		public static float deltaTime { get { return fixedDeltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float realtimeSinceStartup { get { return (float)watch.Elapsed.TotalSeconds; } }
	}

	public enum ScreenOrientation { LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

	public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, FaceUp = 5, FaceDown = 6 }

	public enum KeyCode { Escape = 27, RightArrow = 275, LeftArrow = 276, F8 = 289, Menu = 319 }

	public enum TouchPhase { Began, Moved, Stationary, Ended }

	public struct Touch {
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public sealed class Screen {
		public static int width { get; internal set; } = 1024;
		public static int height { get; internal set; } = 768;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; } = -2;
	}

	public sealed class Input {
		public static Vector3 acceleration { get; internal set; }
		public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Unknown; } }
		public static Touch[] touches { get { return Host.touches.ToArray(); } }
		public static bool GetKey(KeyCode _key) { return Host.keys.ContainsKey(_key); }
		public static bool GetKeyDown(KeyCode _key) { return Host.keys.TryGetValue(_key, out int f) && f == Host.frameCount; }
	}

	public sealed class Application {
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static string dataPath { get; internal set; } = Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory);
		public static string persistentDataPath { get; internal set; } = Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory);
		public static void LoadLevel(int _index) { Host.level = _index; }
		public static void Quit() { Host.quitting = true; }
		public static void OpenURL(string _url) { Host.log("OpenURL: " + _url); }
	}

	public sealed class Debug {
		static string Text(object _message) { return _message == null ? "Null" : _message.ToString(); }
		public static void Log(object _message) { Host.log(Text(_message)); }
		public static void LogWarning(object _message) { Host.log("Warning: " + Text(_message)); }
		public static void LogError(object _message) { Host.log("Error: " + Text(_message)); }
	}

	public sealed class Gizmos {
		/// <summary>
		/// Draws nothing in this stub, unlike Unity, which draws the line in the scene view.
		/// </summary>
		public static void DrawLine(Vector3 _from, Vector3 _to) { }
	}

	public class TextAsset : Object {
		public string text { get; internal set; }
	}

	public sealed class Resources {
		public static Object Load(string _path) {
			string f = Path.Combine(AppContext.BaseDirectory, "Resources", _path + ".txt");
			return File.Exists(f) ? new TextAsset { nm = Path.GetFileName(_path), text = File.ReadAllText(f) } : null;
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float _seconds) { seconds = _seconds; }
	}

	public sealed class WWW {
		static readonly HttpClient client = new HttpClient();
		public string url { get; private set; }
		public string text { get; private set; } = "";
		public string error { get; private set; }
		/// <summary>
		/// The request is sent and read to the end inside the constructor, which blocks, unlike
		/// Unity's WWW, which downloads in the background.
		/// </summary>
		public WWW(string _url) {
			url = _url;
			try {
				using (HttpResponseMessage r = client.GetAsync(_url).GetAwaiter().GetResult()) {
					text = r.Content.ReadAsStringAsync().GetAwaiter().GetResult();
					if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
			} catch (Exception e) {
				error = e.Message;
			}
		}
	}
}
