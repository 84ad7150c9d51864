// Stand-in of the Unity engine: the serializer's field rules for AddComponent and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	static class Ser {
		static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();

		static FieldInfo[] Fields(Type _type) {
			if (fields.TryGetValue(_type, out FieldInfo[] r)) return r;
			List<FieldInfo> l = new List<FieldInfo>();
			for (Type t = _type; t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serial(f.FieldType)) l.Add(f);
			return fields[_type] = l.ToArray();
		}

		static bool IsClass(Type _t) { return _t.IsClass && _t.IsDefined(typeof(SerializableAttribute), false) && _t.Assembly != typeof(object).Assembly; }

		static bool IsList(Type _t) { return _t.IsGenericType && _t.GetGenericTypeDefinition() == typeof(List<>); }

		static bool Serial(Type _t) {
			return _t.IsValueType || _t == typeof(string) || typeof(Object).IsAssignableFrom(_t) || IsClass(_t)
				|| (_t.IsArray ? Serial(_t.GetElementType()) : IsList(_t) && Serial(_t.GetGenericArguments()[0]));
		}

		internal static object New(Type _t) {
			return _t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(_t, true) : RuntimeHelpers.GetUninitializedObject(_t);
		}

		internal static void Init(object _o) {
			foreach (FieldInfo f in Fields(_o.GetType())) f.SetValue(_o, Fill(f.GetValue(_o), f.FieldType));
		}

		static object Fill(object _v, Type _t) {
			if (_t == typeof(string)) return _v ?? "";
			if (_t.IsArray) {
				Array a = (Array)_v ?? Array.CreateInstance(_t.GetElementType(), 0);
				for (int i = 0; i < a.Length; i++) a.SetValue(Fill(a.GetValue(i), _t.GetElementType()), i);
				return a;
			}
			if (IsList(_t)) {
				IList l = (IList)_v ?? (IList)Activator.CreateInstance(_t);
				for (int i = 0; i < l.Count; i++) l[i] = Fill(l[i], _t.GetGenericArguments()[0]);
				return l;
			}
			// Nested serializable classes are filled with no depth limit here, unlike Unity, which
			// stops serializing at a nesting depth of 10.
			if (IsClass(_t)) Init(_v = _v ?? New(_t));
			return _v;
		}

		static void CopyFields(object _src, object _dst, Dictionary<Object, Object> _map) {
			foreach (FieldInfo f in Fields(_src.GetType())) f.SetValue(_dst, Copy(f.GetValue(_src), _map));
		}

		static object Copy(object _v, Dictionary<Object, Object> _map) {
			if (_v is Object) return _map.TryGetValue((Object)_v, out Object c) ? c : _v;
			if (_v is Array) {
				Array a = (Array)_v, r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), _map), i);
				return r;
			}
			if (_v is IList) {
				IList r = (IList)Activator.CreateInstance(_v.GetType());
				foreach (object e in (IList)_v) r.Add(Copy(e, _map));
				return r;
			}
			if (_v != null && IsClass(_v.GetType())) {
				object r = New(_v.GetType());
				CopyFields(_v, r, _map);
				return r;
			}
			return _v;
		}

		internal static GameObject Instantiate(GameObject _original) {
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = Clone(_original, map);
			foreach (KeyValuePair<Object, Object> p in map) if (p.Key is Component) CopyFields(p.Key, p.Value, map);
			copy.nm = _original.nm + "(Clone)";
			copy.tf.lp = _original.tf.position;
			copy.tf.lr = _original.tf.rotation;
			List<Component> l = new List<Component>();
			copy.Collect(typeof(MonoBehaviour), false, l);
			foreach (Component c in l) Host.Wake((MonoBehaviour)c);
			return copy;
		}

		static GameObject Clone(GameObject _g, Dictionary<Object, Object> _map) {
			GameObject c = new GameObject(_g.nm) { self = _g.self };
			_map[_g] = c;
			_map[_g.tf] = c.tf;
			foreach (Component k in _g.comps) {
				if (k is Transform) continue;
				Component n = (Component)New(k.GetType());
				c.Attach(n);
				_map[k] = n;
			}
			foreach (Transform t in _g.tf.children) {
				Transform n = Clone(t.go, _map).tf;
				n.up = c.tf;
				c.tf.children.Add(n);
			}
			return c;
		}
	}
}
