/*
 * Stand-in for the engine: GameObject, the holder of components in the scene hierarchy.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool asset, dontDestroy;
		internal bool activeField = true;
		string goName;
		public Transform transform { get; private set; }
		/// <summary>
		/// This is a plain field with no check, so any string is kept. Unity's tag setter throws
		/// for a tag that is not defined in the project.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") {
		}
		public GameObject(string name) {
			goName = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public override string name {
			get {
				return goName;
			}
			set {
				goName = value;
			}
		}

		internal bool IsAsset {
			get {
				return transform.root.gameObject.asset;
			}
		}

		public bool activeSelf {
			get {
				return activeField;
			}
			internal set {
				activeField = value;
			}
		}
		public bool activeInHierarchy {
			get {
				return activeField && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy);
			}
		}

		public void SetActive(bool value) {
			if (activeField == value) {
				return;
			}
			var tree = new List<GameObject>();
			Collect(tree);
			var before = tree.ConvertAll(g => g.activeInHierarchy);
			activeField = value;
			for (int i = 0; i < tree.Count; i++) {
				var g = tree[i];
				if (before[i] == g.activeInHierarchy) {
					continue;
				}
				bool on = g.activeInHierarchy;
				foreach (var m in g.Behaviours()) {
					if (!m.awoken) {
						if (on && !Engine.building && !g.IsAsset) {
							m.DoAwake();
						}
					} else if (m.enabled) {
						Engine.Call(m, on ? "OnEnable" : "OnDisable");
					}
				}
			}
		}

		internal void Collect(List<GameObject> into) {
			into.Add(this);
			foreach (var c in transform.children.ToArray()) {
				c.gameObject.Collect(into);
			}
		}

		internal List<MonoBehaviour> Behaviours() {
			var l = new List<MonoBehaviour>();
			foreach (var c in components.ToArray()) {
				if (c is MonoBehaviour) {
					l.Add((MonoBehaviour)c);
				}
			}
			return l;
		}

		// Awake for this object's scripts that have not been awoken (OnEnable follows, as in the engine).
		internal void AwakeOwn() {
			if (Engine.building || IsAsset) {
				return;
			}
			foreach (var m in Behaviours()) {
				m.DoAwake();
			}
		}

		internal void AwakeTree() {
			var tree = new List<GameObject>();
			Collect(tree);
			foreach (var g in tree) {
				if (g.activeInHierarchy) {
					g.AwakeOwn();
				}
			}
		}

		internal void DestroyTree(bool wasActive) {
			foreach (var c in transform.children.ToArray()) {
				c.gameObject.DestroyTree(wasActive && c.gameObject.activeSelf);
			}
			foreach (var m in Behaviours()) {
				if (wasActive && m.enabled && m.awoken) {
					Engine.Call(m, "OnDisable");
				}
				if (m.awoken) {
					Engine.Call(m, "OnDestroy");
				}
			}
			foreach (var c in components) {
				c.destroyed = true;
			}
			destroyed = true;
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}
		public Component AddComponent(Type type) {
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			c.OnAdded();
			var m = c as MonoBehaviour;
			if (m != null && activeInHierarchy && !Engine.building && !IsAsset) {
				m.DoAwake();
			}
			return c;
		}

		public Component GetComponent(Type type) {
			foreach (var c in components) {
				if (type.IsInstanceOfType(c)) {
					return c;
				}
			}
			return null;
		}
		public T GetComponent<T>() {
			return (T)(object)GetComponent(typeof(T));
		}
		public T[] GetComponents<T>() {
			var l = new List<T>();
			foreach (var c in components) {
				if (c is T) {
					l.Add((T)(object)c);
				}
			}
			return l.ToArray();
		}

		// The object itself first, then its children depth first; active objects only.
		public Component GetComponentInChildren(Type type) {
			if (!activeInHierarchy) {
				return null;
			}
			var c = GetComponent(type);
			if (c != null) {
				return c;
			}
			foreach (var ch in transform.children) {
				c = ch.gameObject.GetComponentInChildren(type);
				if (c != null) {
					return c;
				}
			}
			return null;
		}
		public T GetComponentInChildren<T>() {
			return (T)(object)GetComponentInChildren(typeof(T));
		}

		// Calls methodName on every script of this object (any visibility); a method without parameters is called without the value.
		public void SendMessage(string methodName, object value) {
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}
		/// <summary>
		/// The options argument is ignored, so with RequireReceiver and no script having the
		/// method, nothing happens here. Unity logs an error for the missing receiver.
		/// </summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			if (destroyed || !activeInHierarchy) {
				return;
			}
			foreach (var m in Behaviours()) {
				if (!m.destroyed) {
					Engine.CallWith(m, methodName, value, true);
				}
			}
		}

		public Renderer renderer {
			get {
				return GetComponent<Renderer>();
			}
		}
		public Collider collider {
			get {
				return GetComponent<Collider>();
			}
		}
		public Animation animation {
			get {
				return GetComponent<Animation>();
			}
		}

		// "/Name" (or "/A/B"): root objects only; "Name" (or "A/B"): any object. Active objects only.
		public static GameObject Find(string name) {
			bool rootOnly = name.StartsWith("/");
			var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (var go in Engine.objects) {
				if (go.destroyed || go.IsAsset || !go.activeInHierarchy || go.name != parts[0]) {
					continue;
				}
				if (rootOnly && go.transform.parentT != null) {
					continue;
				}
				if (parts.Length == 1) {
					return go;
				}
				var t = go.transform.Find(parts[1]);
				if (t != null && t.gameObject.activeInHierarchy) {
					return t.gameObject;
				}
			}
			return null;
		}
	}
}
