/*
 * Stand-in for the engine: the frame loop, scenes, settings and message dispatch that the player
 * and tests drive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		public static Dictionary<string, string> Settings = new Dictionary<string, string>();
		public static TextWriter Out = Console.Out;
		public static event Action BeforeUpdate;
		public static bool IsQuitting { get; internal set; }

		internal static List<GameObject> objects = new List<GameObject>();
		internal static bool building;
		static Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		internal static int pendingLevel = -1;
		internal static List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();

		public static string Setting(string key, string fallback) {
			string v;
			return Settings != null && Settings.TryGetValue(key, out v) ? v : fallback;
		}

		public static void Print(string line) {
			lock (printLock) {
				Out.WriteLine(line);
				Out.Flush();
			}
		}
		static readonly object printLock = new object();

		public static void RegisterScene(int index, Action build) {
			scenes[index] = build;
		}

		// Live scene objects (not assets, not destroyed), in creation order, active or not.
		public static List<GameObject> SceneObjects() {
			var list = new List<GameObject>();
			foreach (var go in objects) {
				if (!go.destroyed && !go.IsAsset) {
					list.Add(go);
				}
			}
			return list;
		}

		public static void MakeAsset(GameObject prefab) {
			prefab.transform.root.gameObject.asset = true;
		}

		public static GameObject FindAsset(string name) {
			foreach (var go in objects) {
				if (!go.destroyed && go.asset && go.name == name) {
					return go;
				}
			}
			return null;
		}

		public static void LoadScene(int index) {
			foreach (var go in SceneObjects()) {
				if (go.transform.parent == null && !go.dontDestroy) {
					DestroyNow(go);
				}
			}
			objects.RemoveAll(o => o.destroyed);
			int first = objects.Count;
			building = true;
			try {
				scenes[index]();
			} finally {
				building = false;
			}
			// No OnLevelWasLoaded message follows the build here. Unity 4 sends it to the scene's
			// scripts once a level has loaded.
			var created = objects.GetRange(first, objects.Count - first);
			foreach (var go in created) {
				if (!go.destroyed && !go.IsAsset && go.activeInHierarchy) {
					go.AwakeOwn();
				}
			}
		}

		public static void Broadcast(string method, object arg) {
			foreach (var go in SceneObjects()) {
				if (go.activeInHierarchy) {
					go.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		// Behaviours of live, active scene objects, in creation order.
		static List<MonoBehaviour> LiveBehaviours() {
			var list = new List<MonoBehaviour>();
			foreach (var go in objects) {
				if (go.destroyed || !go.activeInHierarchy || go.IsAsset) {
					continue;
				}
				foreach (var c in go.components) {
					var m = c as MonoBehaviour;
					if (m != null) {
						list.Add(m);
					}
				}
			}
			return list;
		}

		static bool Runs(MonoBehaviour m) {
			return !m.destroyed && m.enabled && m.gameObject.activeInHierarchy && m.awoken;
		}

		public static void Step(float deltaTime) {
			Time.time += deltaTime;
			Time.deltaTime = deltaTime;
			Input.BeginFrame();
			if (BeforeUpdate != null) {
				BeforeUpdate();
			}
			// Start every behaviour that has not started yet (also those created by another Start), then Update.
			for (bool again = true; again;) {
				again = false;
				foreach (var m in LiveBehaviours()) {
					if (!m.started && Runs(m)) {
						m.started = true;
						again = true;
						Call(m, "Start");
					}
				}
			}
			foreach (var m in LiveBehaviours()) {
				if (m.started && Runs(m)) {
					Call(m, "Update");
				}
			}
			MonoBehaviour.RunInvokes();
			Animation.AdvanceAll(deltaTime);
			foreach (var m in LiveBehaviours()) {
				if (m.started && Runs(m)) {
					Call(m, "LateUpdate");
				}
			}
			// OnGUI runs only once for each queued key event, with no Layout or Repaint passes, so
			// a frame without key input calls no OnGUI at all. Unity calls OnGUI several times
			// every frame for layout and repaint events as well.
			foreach (var e in Input.TakeEvents()) {
				foreach (var m in LiveBehaviours()) {
					if (!Runs(m) || Method(m.GetType(), "OnGUI", 0) == null) {
						continue;
					}
					Event.current = e;
					Call(m, "OnGUI");
				}
				Event.current = null;
			}
			EndOfFrame();
		}

		internal static void EndOfFrame() {
			var due = pendingDestroy.FindAll(p => p.Value <= Time.time);
			pendingDestroy.RemoveAll(p => p.Value <= Time.time);
			foreach (var p in due) {
				DestroyNow(p.Key);
			}
			objects.RemoveAll(o => o.destroyed);
			if (pendingLevel >= 0) {
				int l = pendingLevel;
				pendingLevel = -1;
				LoadScene(l);
			}
		}

		internal static void DestroyNow(Object o) {
			if (o == null) {
				return;
			}
			var go = o as GameObject;
			var c = o as Component;
			if (go != null) {
				if (go.transform.parent != null) {
					go.transform.parent.children.Remove(go.transform);
				}
				go.DestroyTree(go.activeInHierarchy);
			} else if (c != null && !(c is Transform)) {
				var m = c as MonoBehaviour;
				if (m != null && m.enabled && m.gameObject.activeInHierarchy && m.awoken) {
					Call(m, "OnDisable");
				}
				if (m != null && m.awoken) {
					Call(m, "OnDestroy");
				}
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			} else {
				o.destroyed = true;
			}
		}

		public static void Reset() {
			objects.Clear();
			scenes.Clear();
			pendingDestroy.Clear();
			pendingLevel = -1;
			building = false;
			Settings = new Dictionary<string, string>();
			IsQuitting = false;
			Time.time = 0;
			Time.deltaTime = 0;
			Input.Reset();
			TouchScreenKeyboard.current = null;
			PlayerPrefs.Forget();
			MonoBehaviour.invokes.Clear();
			Event.current = null;
			Microphone.recordings.Clear();
			AudioListener.volume = 1;
		}

		// ---- message dispatch by name (any visibility, base classes too) ----
		static Dictionary<string, MethodInfo> cache = new Dictionary<string, MethodInfo>();

		// A method named name on t or its bases; params: -1 = zero or one parameter, 0 = exactly none.
		internal static MethodInfo Method(Type t, string name, int maxParams) {
			string key = t.FullName + ":" + name + ":" + maxParams;
			MethodInfo found;
			if (cache.TryGetValue(key, out found)) {
				return found;
			}
			for (var ty = t; ty != null && found == null; ty = ty.BaseType) {
				foreach (var mi in ty.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= (maxParams < 0 ? 1 : maxParams)) {
						found = mi;
						break;
					}
				}
			}
			cache[key] = found;
			return found;
		}

		// Calls a message on a script the way the engine does: a script's exception is printed and the frame goes on.
		internal static bool Call(object target, string name) {
			return CallWith(target, name, null, false);
		}

		internal static bool CallWith(object target, string name, object arg, bool withArg) {
			var mi = Method(target.GetType(), name, withArg ? -1 : 0);
			if (mi == null) {
				return false;
			}
			try {
				mi.Invoke(target, mi.GetParameters().Length == 0 ? null : new object[] { arg });
			} catch (Exception e) {
				var inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
				Print("error: " + inner.GetType().Name + ": " + inner.Message);
				Console.Error.WriteLine(inner.ToString());
			}
			return true;
		}
	}
}
