// Stand-in of the Unity engine: Transform, Camera, Animation, audio, particles, renderers and the assets they use.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component {
		[SerializeField] internal Vector3 lp, ls = new Vector3(1f, 1f, 1f);
		[SerializeField] internal Quaternion lr = Quaternion.identity;
		internal Transform up;
		internal List<Transform> children = new List<Transform>();

		internal Vector3 Point(Vector3 _p) { Vector3 q = lp + lr.Rotate(Vector3.Scale(ls, _p)); return up == null ? q : up.Point(q); }
		internal Vector3 InversePoint(Vector3 _p) {
			Vector3 q = lr.Inverse().Rotate((up == null ? _p : up.InversePoint(_p)) - lp);
			return new Vector3(q.x / ls.x, q.y / ls.y, q.z / ls.z);
		}
		internal Vector3 Lossy() { return up == null ? ls : Vector3.Scale(up.Lossy(), ls); }
		public Vector3 position { get { return up == null ? lp : up.Point(lp); } set { lp = up == null ? value : up.InversePoint(value); } }
		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion rotation {
			get { return up == null ? lr : Quaternion.Mul(up.rotation, lr); }
			set { lr = up == null ? value : Quaternion.Mul(up.rotation.Inverse(), value); }
		}
		public Vector3 eulerAngles { get { return rotation.ToEuler(); } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Transform parent {
			get { return up; }
			set {
				Vector3 p = position, s = Lossy();
				Quaternion r = rotation;
				if (up != null) up.children.Remove(this);
				up = value;
				if (value != null) value.children.Add(this);
				Vector3 ps = value == null ? new Vector3(1f, 1f, 1f) : value.Lossy();
				ls = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
				rotation = r;
				position = p;
			}
		}
		public int childCount { get { return children.Count; } }
		public int GetChildCount() { return children.Count; }
		public Transform GetChild(int _index) { return children[_index]; }
		/// <summary>
		/// Matches only direct children by exact name, so a path such as "a/b" gives null here,
		/// unlike Unity's Find, which follows paths.
		/// </summary>
		public Transform FindChild(string _name) {
			foreach (Transform t in children) if (t.go.nm == _name) return t;
			return null;
		}
	}

	public class Camera : Behaviour {
		[field: SerializeField] public float fieldOfView { get; set; } = 60f;
		/// <summary>
		/// Returns the first enabled camera whatever its tag, unlike Unity, which returns the
		/// camera tagged MainCamera.
		/// </summary>
		public static Camera main {
			get {
				foreach (Component c in Host.Live(typeof(Camera))) if (((Camera)c).on) return (Camera)c;
				return null;
			}
		}
		float Tan() { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f); }
		public Vector3 WorldToScreenPoint(Vector3 _position) {
			Vector3 l = transform.rotation.Inverse().Rotate(_position - transform.position);
			float h = Tan() * l.z, w = h * Screen.width / Screen.height;
			return new Vector3((l.x / w + 1f) * 0.5f * Screen.width, (l.y / h + 1f) * 0.5f * Screen.height, l.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 _position) {
			float h = Tan() * _position.z, w = h * Screen.width / Screen.height;
			Vector3 l = new Vector3((_position.x / Screen.width * 2f - 1f) * w, (_position.y / Screen.height * 2f - 1f) * h, _position.z);
			return transform.position + transform.rotation.Rotate(l);
		}
	}

	public sealed class AnimationClip : Object {
		internal float length;
		internal List<AnimationEvent> events = new List<AnimationEvent>();
		public AnimationClip(string _name, float _length) { nm = _name; length = _length; }
		public void AddEvent(AnimationEvent _evt) { events.Add(_evt); }
	}

	public sealed class AnimationEvent {
		public float time { get; set; }
		public string functionName { get; set; } = "";
		public string stringParameter { get; set; } = "";
		public float floatParameter { get; set; }
		public Object objectReferenceParameter { get; set; }
	}

	public class Animation : Behaviour {
		[SerializeField] internal List<AnimationClip> clips = new List<AnimationClip>();
		[SerializeField] internal List<string> names = new List<string>();
		[field: SerializeField] public AnimationClip clip { get; set; }
		public string playing { get; private set; }
		AnimationClip state;
		float time;
		int plays;
		public bool isPlaying { get { return playing != null; } }
		public void AddClip(AnimationClip _clip, string _name) { clips.Add(_clip); names.Add(_name); }
		public AnimationClip GetClip(string _name) { int i = names.IndexOf(_name); return i < 0 ? null : clips[i]; }
		public bool Play(string _animation) {
			AnimationClip c = GetClip(_animation);
			if (c == null) return false;
			state = c;
			playing = _animation;
			time = 0f;
			plays++;
			return true;
		}
		/// <summary>
		/// Switches at once and ignores _fadeLength, unlike Unity, which blends over that time.
		/// </summary>
		public void CrossFade(string _animation, float _fadeLength) { Play(_animation); }
		public void Stop() { playing = null; plays++; }
		public bool IsPlaying(string _name) { return playing != null && playing == _name; }
		internal override void Tick() {
			if (playing == null) return;
			float t0 = time;
			int n = plays;
			time += Time.deltaTime;
			foreach (AnimationEvent e in state.events.ToArray()) {
				if (e.time < t0 || (e.time >= time && time < state.length)) continue;
				go.SendMessage(e.functionName, e);
				if (plays != n) return;
			}
			if (time >= state.length) playing = null;
		}
	}

	public sealed class AudioClip : Object {
		internal float length;
		public AudioClip(string _name, float _length) { nm = _name; length = _length; }
	}

	public class AudioSource : Behaviour {
		[field: SerializeField] public AudioClip clip { get; set; }
		[field: SerializeField] public bool loop { get; set; }
		[field: SerializeField] public float volume { get; set; } = 1f;
		public bool isPlaying { get; private set; }
		public AudioClip lastOneShot { get; private set; }
		float time;
		public void Play() { isPlaying = clip != null; time = 0f; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip _clip) { lastOneShot = _clip; }
		/// <summary>
		/// _volumeScale is ignored and nothing is played; the clip is only remembered, whereas
		/// Unity plays it.
		/// </summary>
		public void PlayOneShot(AudioClip _clip, float _volumeScale) { lastOneShot = _clip; }
		internal override void Tick() {
			if (isPlaying && !loop && (clip == null || (time += Time.deltaTime) >= clip.length)) isPlaying = false;
		}
	}

	public class ParticleEmitter : Component {
		[field: SerializeField] public bool emit { get; set; } = true;
		/// <summary>
		/// Both do nothing here, whereas Unity emits or clears particles.
		/// </summary>
		public void Emit() { }
		public void ClearParticles() { }
	}

	public class ParticleSystem : Component {
		[field: SerializeField] public float duration { get; set; } = 5f;
		[field: SerializeField] public float startLifetime { get; set; } = 5f;
		float time;
		public bool isPlaying { get { return time < duration; } }
		/// <summary>
		/// Counts ten particles per second from creation, each dropping out after startLifetime,
		/// with emission ending at duration. Unity's count instead comes from the emission settings
		/// and the play state.
		/// </summary>
		public int particleCount { get { return Mathf.FloorToInt(Mathf.Max(0f, Mathf.Min(time, duration) - Mathf.Max(0f, time - startLifetime)) * 10f); } }
		public bool IsAlive() { return time < duration + startLifetime; }
		internal override void Tick() { time += Time.deltaTime; }
	}

	public class Renderer : Component {
		[field: SerializeField] public bool enabled { get; set; } = true;
		[SerializeField] internal Material shared;
		bool own;
		public Material material {
			get {
				if (!own) {
					shared = new Material(shared ?? new Material("Default-Diffuse"));
					shared.nm += " (Instance)";
					own = true;
				}
				return shared;
			}
			set { shared = value; own = false; }
		}
	}

	public class Projector : Behaviour {
		[field: SerializeField] public Material material { get; set; }
	}

	public class Material : Object {
		public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
		public Material(string _name) { nm = _name; }
		public Material(Material _source) { nm = _source.nm; color = _source.color; }
		/// <summary>
		/// Only "_Color" is stored; any other property name has no effect here, unlike Unity.
		/// </summary>
		public void SetColor(string _propertyName, Color _color) { if (_propertyName == "_Color") color = _color; }
	}

	public class Texture : Object {
		internal Texture() { }
		public int width { get; set; }
		public int height { get; set; }
	}

	public class Texture2D : Texture {
		public Texture2D(int _width, int _height) { width = _width; height = _height; }
	}
}
