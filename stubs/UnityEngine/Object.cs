// Stand-in of the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour and the script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
#pragma warning disable CS0660, CS0661

namespace UnityEngine {
	public class Object {
		internal string nm = "";
		internal bool dead;
		public string name {
			get { return this is Component ? ((Component)this).go.nm : nm; }
			set { if (this is Component) ((Component)this).go.nm = value; else nm = value; }
		}
		public static implicit operator bool(Object _exists) { return !(_exists is null) && !_exists.dead; }
		public static bool operator ==(Object _x, Object _y) { bool a = _x, b = _y; return a == b && (!a || ReferenceEquals(_x, _y)); }
		public static bool operator !=(Object _x, Object _y) { return !(_x == _y); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		/// <summary>
		/// Only a GameObject can be copied here, as any other Object fails the cast, unlike Unity,
		/// which also clones a component's GameObject and returns the copied component.
		/// </summary>
		public static Object Instantiate(Object _original) { return Ser.Instantiate((GameObject)_original); }
		public static void Destroy(Object _obj) { Host.destroying.Add(_obj); }
		public static void DestroyImmediate(Object _obj) { Host.Kill(_obj); }
		public static void DontDestroyOnLoad(Object _target) { (_target is Component ? ((Component)_target).go : (GameObject)_target).Root().keep = true; }
		public static Object FindObjectOfType(Type _type) { foreach (Component c in Host.Live(_type)) return c; return null; }
		public static Object[] FindSceneObjectsOfType(Type _type) {
			List<Component> l = new List<Component>(Host.Live(_type));
			Array a = Array.CreateInstance(_type, l.Count);
			for (int i = 0; i < l.Count; i++) a.SetValue(l[i], i);
			return (Object[])a;
		}
	}

	public sealed class GameObject : Object {
		internal List<Component> comps = new List<Component>();
		internal Transform tf;
		internal bool self = true, prefab, keep;
		public GameObject(string _name) {
			nm = _name;
			Host.objects.Add(this);
			if (Host.building != null) Host.building.Add(this);
			Attach(tf = new Transform());
		}
		public Transform transform { get { return tf; } }
		public GameObject gameObject { get { return this; } }
		public bool active { get { return self && (tf.up == null || tf.up.go.active); } set { Host.SetActive(this, value); } }
		internal bool asset { get { return tf.up == null ? prefab : tf.up.go.asset; } }
		public Animation animation { get { return (Animation)GetComponent(typeof(Animation)); } }
		public Renderer renderer { get { return (Renderer)GetComponent(typeof(Renderer)); } }
		public Component GetComponent(Type _type) {
			foreach (Component c in comps) if (_type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component[] GetComponentsInChildren(Type _type, bool _includeInactive) {
			List<Component> l = new List<Component>();
			Collect(_type, _includeInactive, l);
			return l.ToArray();
		}
		public static GameObject Find(string _name) {
			foreach (GameObject g in Host.objects) if (!g.dead && !g.asset && g.active && g.nm == _name) return g;
			return null;
		}
		public T AddComponent<T>() where T : Component { return (T)Host.Add(this, typeof(T)); }
		public void SendMessage(string _methodName, object _value) {
			foreach (Component c in comps.ToArray()) if (c is MonoBehaviour) ((MonoBehaviour)c).Call(_methodName, _value);
		}
		internal void Attach(Component _c) {
			_c.go = this;
			comps.Add(_c);
			if (!(_c is Transform)) Host.comps.Add(_c);
		}
		internal void Collect(Type _type, bool _inactive, IList _list) {
			if (!_inactive && !active) return;
			foreach (Component c in comps) if (_type.IsInstanceOfType(c)) _list.Add(c);
			foreach (Transform t in tf.children) t.go.Collect(_type, _inactive, _list);
		}
		internal GameObject Root() { return tf.up == null ? this : tf.up.go.Root(); }
	}

	public class Component : Object {
		internal GameObject go;
		public Transform transform { get { return go.tf; } }
		public GameObject gameObject { get { return go; } }
		public AudioSource audio { get { return (AudioSource)go.GetComponent(typeof(AudioSource)); } }
		public Animation animation { get { return (Animation)go.GetComponent(typeof(Animation)); } }
		public Renderer renderer { get { return (Renderer)go.GetComponent(typeof(Renderer)); } }
		public Component GetComponent(Type _type) { return go.GetComponent(_type); }
		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component {
			List<T> l = new List<T>();
			foreach (Component c in go.comps) if (c is T) l.Add((T)c);
			return l.ToArray();
		}
		public T[] GetComponentsInChildren<T>() where T : Component {
			List<T> l = new List<T>();
			go.Collect(typeof(T), false, l);
			return l.ToArray();
		}
		internal virtual void Tick() { }
	}

	public class Behaviour : Component {
		[SerializeField] internal bool on = true;
		public bool enabled { get { return on; } set { if (on != value) { on = value; Host.Enabled(this); } } }
	}

	public class MonoBehaviour : Behaviour {
		internal bool awake, started;
		public Coroutine StartCoroutine(IEnumerator _routine) { return Host.StartCoroutine(this, _routine); }
		internal void Call(string _name, object _arg = null) { Host.Call(this, _name, _arg); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		internal Type type;
		public RequireComponent(Type _requiredComponent) { type = _requiredComponent; }
	}

	public sealed class AddComponentMenu : Attribute {
		public AddComponentMenu(string _menuName) { }
	}
}
