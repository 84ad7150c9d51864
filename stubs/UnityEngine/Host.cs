// Stand-in of the Unity engine: the host hooks, the frame loop, scenes, messages, coroutines and object lifetime.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class Host {
		class Routine {
			internal MonoBehaviour owner;
			internal IEnumerator e;
			internal int frame;
			internal double until;
		}

		internal static List<GameObject> objects = new List<GameObject>(), building;
		internal static List<Component> comps = new List<Component>();
		internal static List<Object> destroying = new List<Object>();
		internal static Dictionary<KeyCode, int> keys = new Dictionary<KeyCode, int>();
		internal static List<Touch> touches = new List<Touch>();
		internal static int level = -1;
		internal static bool quitting;
		internal static Vector2? click;
		internal static string typed;
		static Vector2? nextClick;
		static string nextTyped;
		static double time;
		static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly Dictionary<(Type, string), (MethodInfo, bool)> methods = new Dictionary<(Type, string), (MethodInfo, bool)>();

		public static bool quit { get; private set; }
		public static int frameCount { get; private set; }
		public static List<GUIRecord> gui { get; private set; } = new List<GUIRecord>();
		public static Action<string> log = Console.WriteLine;

		public static void Reset() {
			KillAll();
			objects.Clear();
			comps.Clear();
			destroying.Clear();
			scenes.Clear();
			routines.Clear();
			keys.Clear();
			touches.Clear();
			level = -1;
			quitting = quit = false;
			frameCount = 0;
			time = 0.0;
			click = nextClick = null;
			typed = nextTyped = null;
			gui = new List<GUIRecord>();
			Input.acceleration = Vector3.zero;
			Screen.orientation = ScreenOrientation.LandscapeLeft;
			SetScreen(1024, 768);
		}

		public static void RegisterScene(int _index, Action _builder) { scenes[_index] = _builder; }

		public static void Boot() { Load(0, false); }

		public static void Step() {
			if (quit) return;
			frameCount++;
			time += Time.deltaTime;
			click = nextClick;
			typed = nextTyped;
			nextClick = null;
			nextTyped = null;
			foreach (Component c in comps.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b.awake && !b.started && b.on && Live(b)) {
					b.started = true;
					b.Call("Start");
				}
			}
			// FixedUpdate runs exactly once per Step, unlike Unity, which runs it zero or more
			// times per frame to keep a fixed timestep.
			Each("FixedUpdate");
			Each("Update");
			foreach (Routine r in routines.ToArray()) {
				if (r.owner.dead || !r.owner.go.active) routines.Remove(r);
				else if (frameCount >= r.frame && time >= r.until - 1e-6 && !Advance(r)) routines.Remove(r);
			}
			foreach (Component c in comps.ToArray()) if (Live(c) && (!(c is Behaviour) || ((Behaviour)c).on)) c.Tick();
			Each("LateUpdate");
			gui = new List<GUIRecord>();
			// OnGUI runs once per Step, whereas Unity calls it several times per frame, once for
			// each GUI event.
			Each("OnGUI");
			while (destroying.Count > 0) {
				Object[] d = destroying.ToArray();
				destroying.Clear();
				foreach (Object o in d) Kill(o);
			}
			if (level >= 0) {
				int l = level;
				level = -1;
				Load(l, true);
			}
			if (quitting) {
				KillAll();
				quit = true;
			}
			touches.RemoveAll(t => t.phase == TouchPhase.Ended);
			for (int i = 0; i < touches.Count; i++) touches[i] = new Touch { fingerId = touches[i].fingerId, position = touches[i].position, phase = TouchPhase.Stationary };
			click = null;
			typed = null;
			objects.RemoveAll(g => g.dead);
			comps.RemoveAll(c => c.dead);
		}

		public static GameObject CreatePrefab(string _name) { return new GameObject(_name) { prefab = true }; }

		public static GameObject Find(string _name) {
			foreach (GameObject g in objects) if (!g.dead && !g.asset && g.nm == _name) return g;
			return null;
		}

		public static void SetScreen(int _width, int _height) {
			Screen.width = _width;
			Screen.height = _height;
		}

		public static void SetPaths(string _dataPath, string _persistentDataPath) {
			Application.dataPath = _dataPath;
			Application.persistentDataPath = _persistentDataPath;
		}

		public static void Seed(int _seed) { Random.rng = new System.Random(_seed); }

		public static void SetKey(KeyCode _key, bool _down) {
			if (!_down) keys.Remove(_key);
			else if (!keys.ContainsKey(_key)) keys[_key] = frameCount + 1;
		}

		public static void SetAcceleration(Vector3 _acceleration) { Input.acceleration = _acceleration; }

		public static void SetTouch(int _fingerId, TouchPhase _phase, Vector2 _position) {
			int i = touches.FindIndex(t => t.fingerId == _fingerId);
			Touch n = new Touch { fingerId = _fingerId, phase = _phase, position = _position, deltaPosition = i < 0 || _phase == TouchPhase.Began ? Vector2.zero : _position - touches[i].position };
			if (i < 0) touches.Add(n);
			else touches[i] = n;
		}

		public static void Click(float _x, float _y) { nextClick = new Vector2(_x, _y); }

		public static void Type(string _text) { nextTyped = _text; }

		static void Load(int _index, bool _notify) {
			foreach (GameObject g in objects.ToArray()) if (g.tf.up == null && !g.keep && !g.asset) Kill(g);
			building = new List<GameObject>();
			scenes[_index]();
			List<GameObject> made = building;
			building = null;
			foreach (GameObject g in made) foreach (Component c in g.comps.ToArray()) if (c is MonoBehaviour) Wake((MonoBehaviour)c);
			if (_notify) foreach (Component c in comps.ToArray()) if (c is MonoBehaviour && ((MonoBehaviour)c).awake && Live(c)) ((MonoBehaviour)c).Call("OnLevelWasLoaded", _index);
		}

		static bool Live(Component _c) { return !_c.dead && _c.go.active && !_c.go.asset; }

		static void Each(string _name) {
			foreach (Component c in comps.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || !b.started || !b.on || !Live(b)) continue;
				if (_name == "OnGUI") GUI.Reset();
				b.Call(_name);
			}
		}

		internal static IEnumerable<Component> Live(Type _type) {
			foreach (GameObject g in objects)
				if (!g.dead && g.active && !g.asset)
					foreach (Component c in g.comps) if (_type.IsInstanceOfType(c)) yield return c;
		}

		internal static Component Add(GameObject _go, Type _type) {
			foreach (RequireComponent r in _type.GetCustomAttributes(typeof(RequireComponent), true)) if (_go.GetComponent(r.type) == null) Add(_go, r.type);
			Component c = (Component)Ser.New(_type);
			Ser.Init(c);
			_go.Attach(c);
			if (c is MonoBehaviour) Wake((MonoBehaviour)c);
			return c;
		}

		internal static void Wake(MonoBehaviour _b) {
			if (_b.awake || building != null || !Live(_b)) return;
			_b.awake = true;
			_b.Call("Awake");
			if (_b.on && Live(_b)) _b.Call("OnEnable");
		}

		internal static void Enabled(Behaviour _b) {
			MonoBehaviour m = _b as MonoBehaviour;
			if (m != null && m.awake && Live(m)) m.Call(m.on ? "OnEnable" : "OnDisable");
		}

		internal static void SetActive(GameObject _go, bool _value) {
			List<Component> l = new List<Component>();
			_go.Collect(typeof(MonoBehaviour), true, l);
			bool[] before = l.ConvertAll(c => Live(c)).ToArray();
			_go.self = _value;
			for (int i = 0; i < l.Count; i++) {
				MonoBehaviour b = (MonoBehaviour)l[i];
				if (Live(b) == before[i]) continue;
				if (!before[i]) {
					if (!b.awake) Wake(b);
					else if (b.on) b.Call("OnEnable");
				} else if (b.awake && b.on) b.Call("OnDisable");
			}
		}

		internal static void Kill(Object _o) {
			if (_o is null || _o.dead || _o is Transform) return;
			GameObject g = _o as GameObject;
			List<Component> l = new List<Component>();
			if (g != null) g.Collect(typeof(Component), true, l);
			else if (_o is Component) l.Add((Component)_o);
			foreach (Component c in l) if (c is MonoBehaviour && ((MonoBehaviour)c).awake && ((MonoBehaviour)c).on && Live(c)) ((MonoBehaviour)c).Call("OnDisable");
			foreach (Component c in l) if (c is MonoBehaviour && ((MonoBehaviour)c).awake) ((MonoBehaviour)c).Call("OnDestroy");
			if (g != null) foreach (Component c in l) c.dead = c.go.dead = true;
			_o.dead = true;
			if (_o is Component) ((Component)_o).go.comps.Remove((Component)_o);
			if (!(g is null) && !(g.tf.up is null)) g.tf.up.children.Remove(g.tf);
		}

		static void KillAll() { foreach (GameObject g in objects.ToArray()) if (g.tf.up == null) Kill(g); }

		internal static Coroutine StartCoroutine(MonoBehaviour _owner, IEnumerator _routine) {
			Routine r = new Routine { owner = _owner, e = _routine };
			if (Advance(r)) routines.Add(r);
			return new Coroutine();
		}

		static bool Advance(Routine _r) {
			try {
				if (!_r.e.MoveNext()) return false;
			} catch (Exception e) {
				log("Exception: " + e);
				return false;
			}
			_r.frame = frameCount + 1;
			// Only WaitForSeconds delays beyond the next frame. Any other yielded value, including
			// a nested Coroutine or a WWW, resumes one frame later, whereas Unity waits for those
			// to finish.
			_r.until = _r.e.Current is WaitForSeconds ? time + ((WaitForSeconds)_r.e.Current).seconds : 0.0;
			return true;
		}

		internal static void Call(MonoBehaviour _b, string _name, object _arg) {
			Type t = _b.GetType();
			if (!methods.TryGetValue((t, _name), out (MethodInfo, bool) m)) {
				MethodInfo f = null;
				for (Type s = t; f == null && s != typeof(MonoBehaviour); s = s.BaseType)
					f = Array.Find(s.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), i => i.Name == _name);
				methods[(t, _name)] = m = (f, f != null && f.GetParameters().Length > 0);
			}
			if (m.Item1 == null) return;
			try {
				m.Item1.Invoke(_b, BindingFlags.DoNotWrapExceptions, null, m.Item2 ? new object[] { _arg } : null, null);
			} catch (Exception e) {
				log("Exception: " + e);
			}
		}
	}
}
