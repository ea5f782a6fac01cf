/*
 * Stand-in for the engine: Component, Behaviour and MonoBehaviour (messages, Invoke timers, the
 * Unity 4 shortcuts).
 */
using System.Collections.Generic;

namespace UnityEngine {
	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform {
			get {
				return gameObject.transform;
			}
		}
		public override string name {
			get {
				return gameObject.name;
			}
			set {
				gameObject.name = value;
			}
		}

		// Hooks for engine components: right after AddComponent, and after Instantiate copied the fields.
		internal virtual void OnAdded() {
		}
		internal virtual void OnCloned() {
		}

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}
		public T[] GetComponents<T>() {
			return gameObject.GetComponents<T>();
		}
		public T GetComponentInChildren<T>() {
			return gameObject.GetComponentInChildren<T>();
		}

		public Renderer renderer {
			get {
				return gameObject.renderer;
			}
		}
		public Collider collider {
			get {
				return gameObject.collider;
			}
		}
	}

	public class Behaviour : Component {
		internal bool enabledField = true;
		/// <summary>
		/// Enabled is read-only in this stub, so scripts cannot switch a behaviour off with it. In
		/// Unity the setter turns it on or off and sends OnEnable or OnDisable.
		/// </summary>
		public bool enabled {
			get {
				return enabledField;
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;

		internal void DoAwake() {
			if (awoken) {
				return;
			}
			awoken = true;
			Engine.Call(this, "Awake");
			if (enabledField && !destroyed) {
				Engine.Call(this, "OnEnable");
			}
		}

		// ---- Invoke timers, run once per frame after Update ----
		internal class Timer {
			public MonoBehaviour target;
			public string method;
			public float due, rate;
		}
		internal static List<Timer> invokes = new List<Timer>();

		public void InvokeRepeating(string methodName, float time, float repeatRate) {
			invokes.Add(new Timer { target = this, method = methodName, due = Time.time + time, rate = repeatRate });
		}
		public void CancelInvoke() {
			invokes.RemoveAll(t => t.target == (object)this);
		}
		public void CancelInvoke(string methodName) {
			invokes.RemoveAll(t => t.target == (object)this && t.method == methodName);
		}

		internal static void RunInvokes() {
			invokes.RemoveAll(t => t.target.destroyed);
			foreach (var t in invokes.ToArray()) {
				if (!invokes.Contains(t) || t.due > Time.time || !t.target.gameObject.activeInHierarchy || t.target.gameObject.IsAsset) {
					continue;
				}
				if (t.rate > 0) {
					t.due += t.rate;
				} else {
					invokes.Remove(t);
				}
				Engine.Call(t.target, t.method);
			}
		}
	}
}
