/*
 * Stand-in for the engine: the base of every engine object, with Unity's identity, "== null" for
 * destroyed objects, Instantiate and Destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		static int nextId;
		internal int id = ++nextId;
		internal bool destroyed;
		string objName = "";

		public virtual string name {
			get {
				return objName;
			}
			set {
				objName = value;
			}
		}

		public int GetInstanceID() {
			return id;
		}
		public override int GetHashCode() {
			return id;
		}
		public override bool Equals(object o) {
			return o is Object && this == (Object)o;
		}
		public override string ToString() {
			return name + " (" + GetType().FullName + ")";
		}

		static bool Dead(Object o) {
			return (object)o == null || o.destroyed;
		}
		public static bool operator ==(Object a, Object b) {
			bool an = Dead(a), bn = Dead(b);
			if (an || bn) {
				return an && bn;
			}
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}
		public static implicit operator bool(Object o) {
			return !Dead(o);
		}

		public static void Destroy(Object obj) {
			Destroy(obj, 0f);
		}
		public static void Destroy(Object obj, float t) {
			if (Dead(obj)) {
				return;
			}
			Engine.pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		public static void DontDestroyOnLoad(Object target) {
			var go = target as GameObject;
			if (go == null && target is Component) {
				go = ((Component)target).gameObject;
			}
			if (go != null) {
				go.transform.root.gameObject.dontDestroy = true;
			}
		}

		public static Object Instantiate(Object original) {
			var go = original as GameObject;
			var comp = original as Component;
			// A null original lands in this branch and fails with a NullReferenceException in
			// CloneAsset, whereas Unity's Instantiate throws ArgumentException for null.
			if (go == null && comp == null) {
				var copy = original.CloneAsset();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var src = go ?? comp.gameObject;
			var map = new Dictionary<Object, Object>();
			var clone = CloneTree(src, null, map);
			clone.name = src.name + "(Clone)";
			clone.transform.localPosition = src.transform.position;
			clone.transform.localRotation = src.transform.rotation;
			var fields = new List<KeyValuePair<Component, Component>>();
			foreach (var kv in map) {
				if (kv.Key is Component) {
					fields.Add(new KeyValuePair<Component, Component>((Component)kv.Key, (Component)kv.Value));
				}
			}
			foreach (var kv in fields) {
				CopyFields(kv.Key, kv.Value, map);
			}
			foreach (var kv in fields) {
				kv.Value.OnCloned();
			}
			if (!Engine.building && clone.activeInHierarchy) {
				clone.AwakeTree();
			}
			return go != null ? clone : map[comp];
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			var o = Instantiate(original);
			var t = o is GameObject ? ((GameObject)o).transform : o is Component ? ((Component)o).transform : null;
			if (t != null) {
				t.position = position;
				t.rotation = rotation;
			}
			return o;
		}

		// A copy of a non-scene object (Mesh, Material, ...).
		internal virtual Object CloneAsset() {
			var o = (Object)MemberwiseClone();
			o.id = ++nextId;
			return o;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map) {
			var go = new GameObject(src.name);
			map[src] = go;
			go.tag = src.tag;
			go.layer = src.layer;
			go.activeSelf = src.activeSelf;
			var t = go.transform;
			map[src.transform] = t;
			if (parent != null) {
				t.parentT = parent;
				parent.children.Add(t);
			}
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			foreach (var c in src.components) {
				if (c is Transform) {
					continue;
				}
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.gameObject = go;
				go.components.Add(nc);
				map[c] = nc;
			}
			foreach (var ch in src.transform.children.ToArray()) {
				CloneTree(ch.gameObject, t, map);
			}
			return go;
		}

		// Copies the instance fields declared below the engine's base classes, remapping references into the cloned hierarchy.
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map) {
			// This stub copies every instance field, private and [NonSerialized] ones included;
			// Unity's Instantiate copies only serialized fields, that is, public ones or those
			// marked [SerializeField].
			for (var ty = src.GetType(); ty != typeof(MonoBehaviour) && ty != typeof(Behaviour) && ty != typeof(Component) && ty != typeof(Transform); ty = ty.BaseType) {
				foreach (var f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					f.SetValue(dst, Remap(f.GetValue(src), map));
				}
			}
			var b = src as Behaviour;
			if (b != null) {
				((Behaviour)dst).enabledField = b.enabledField;
			}
		}

		static object Remap(object v, Dictionary<Object, Object> map) {
			var o = v as Object;
			if (o != null) {
				Object n;
				return map.TryGetValue(o, out n) ? n : o;
			}
			var arr = v as Array;
			if (arr != null) {
				var copy = (Array)arr.Clone();
				if (typeof(Object).IsAssignableFrom(arr.GetType().GetElementType())) {
					for (int i = 0; i < copy.Length; i++) {
						copy.SetValue(Remap(copy.GetValue(i), map), i);
					}
				}
				return copy;
			}
			if (v is IList && v.GetType().IsGenericType && typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0])) {
				var list = (IList)Activator.CreateInstance(v.GetType());
				foreach (var e in (IList)v) {
					list.Add(Remap(e, map));
				}
				return list;
			}
			return v;
		}
	}

	public enum SendMessageOptions {
		RequireReceiver, DontRequireReceiver
	}
}
