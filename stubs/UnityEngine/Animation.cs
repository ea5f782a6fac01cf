/*
 * Stand-in for the engine: legacy Animation with clips of Transform curves and AnimationEvents,
 * advanced once per frame.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// Play enables one state, rewinds it and samples it at once; AdvanceAll then moves enabled
	/// Animations on active, non-asset objects once per step.
	/// </summary>
	public enum AnimationCullingType {
		AlwaysAnimate, BasedOnRenderers
	}

	public struct Keyframe {
		public float time, value;
		public Keyframe(float time, float value) {
			this.time = time;
			this.value = value;
		}
	}

	// Evaluated linearly between keys, held constant outside them.
	public class AnimationCurve {
		List<Keyframe> list = new List<Keyframe>();
		public AnimationCurve() {
		}
		public Keyframe[] keys {
			get {
				return list.ToArray();
			}
		}
		public int AddKey(float time, float value) {
			return AddKey(new Keyframe(time, value));
		}
		public int AddKey(Keyframe key) {
			int i = 0;
			while (i < list.Count && list[i].time < key.time) {
				i++;
			}
			if (i < list.Count && list[i].time == key.time) {
				return -1;
			}
			list.Insert(i, key);
			return i;
		}
		public float Evaluate(float time) {
			if (list.Count == 0) {
				return 0;
			}
			if (time <= list[0].time) {
				return list[0].value;
			}
			for (int i = 1; i < list.Count; i++) {
				if (time <= list[i].time) {
					var a = list[i - 1];
					var b = list[i];
					return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
				}
			}
			return list[list.Count - 1].value;
		}
	}

	public sealed class AnimationEvent {
		public float time;
		public string functionName;
	}

	public sealed class AnimationClip : Object {
		internal List<KeyValuePair<string, AnimationCurve>> curves = new List<KeyValuePair<string, AnimationCurve>>();
		internal List<AnimationEvent> events = new List<AnimationEvent>();

		// Curves on the object's own Transform (relativePath ""): localScale.x/y/z and localPosition.x/y/z.
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) {
			// relativePath and type are ignored here and curves are matched by property name
			// alone, unlike Unity, which binds each curve to the object at that path and that
			// component type.
			curves.RemoveAll(c => c.Key == propertyName);
			if (curve != null) {
				curves.Add(new KeyValuePair<string, AnimationCurve>(propertyName.Replace("m_LocalScale", "localScale").Replace("m_LocalPosition", "localPosition"), curve));
			}
		}
		public void AddEvent(AnimationEvent evt) {
			events.Add(evt);
		}
		public float length {
			get {
				float l = 0;
				foreach (var c in curves) {
					var k = c.Value.keys;
					if (k.Length > 0) {
						l = Math.Max(l, k[k.Length - 1].time);
					}
				}
				foreach (var e in events) {
					l = Math.Max(l, e.time);
				}
				return l;
			}
		}
	}

	public sealed class AnimationState {
		public string name;
		public AnimationClip clip;
		public float time;
		public bool enabled;
	}

	public sealed class Animation : Behaviour {
		/// <summary>
		/// Nothing in this stub reads this flag, so the default clip never starts by itself, unlike
		/// Unity, which plays it on start when the flag is set.
		/// </summary>
		public bool playAutomatically = true;
		/// <summary>
		/// Culling is ignored here: AdvanceAll animates objects whether seen or not, unlike Unity's
		/// BasedOnRenderers, which skips them while their renderers are unseen.
		/// </summary>
		public AnimationCullingType cullingType = AnimationCullingType.AlwaysAnimate;
		public AnimationClip clip;
		List<AnimationState> states = new List<AnimationState>();
		int session;

		internal override void OnCloned() {
			var old = states;
			states = new List<AnimationState>();
			foreach (var s in old) {
				states.Add(new AnimationState { name = s.name, clip = s.clip });
			}
		}

		public void AddClip(AnimationClip clip, string newName) {
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState { name = newName, clip = clip });
			if (this.clip == null) {
				this.clip = clip;
			}
		}
		public AnimationClip GetClip(string name) {
			var s = this[name];
			return s != null ? s.clip : null;
		}
		public AnimationState this[string name] {
			get {
				return states.Find(s => s.name == name);
			}
		}

		// Starts the clip from its beginning and stops the others.
		public bool Play(string animation) {
			var st = this[animation];
			if (st == null) {
				return false;
			}
			foreach (var s in states) {
				s.enabled = false;
			}
			st.enabled = true;
			st.time = 0;
			session++;
			Sample(st);
			return true;
		}
		public void Stop() {
			foreach (var s in states) {
				s.enabled = false;
			}
			session++;
		}

		void Sample(AnimationState st) {
			foreach (var c in st.clip.curves) {
				float v = c.Value.Evaluate(st.time);
				var t = transform;
				Vector3 s = t.localScale, p = t.localPosition;
				switch (c.Key) {
					case "localScale.x":
						s.x = v;
						break;
					case "localScale.y":
						s.y = v;
						break;
					case "localScale.z":
						s.z = v;
						break;
					case "localPosition.x":
						p.x = v;
						break;
					case "localPosition.y":
						p.y = v;
						break;
					case "localPosition.z":
						p.z = v;
						break;
				}
				t.localScale = s;
				t.localPosition = p;
			}
		}

		// Moves each playing clip on by dt: curves set the transform, and every event whose time is passed
		// calls its function by SendMessage with the AnimationEvent. A clip stops at its end.
		void Advance(float dt) {
			foreach (var st in states.ToArray()) {
				if (!st.enabled) {
					continue;
				}
				float from = st.time, len = st.clip.length;
				float to = Math.Min(from + dt, len);
				st.time = to;
				Sample(st);
				int mine = session;
				foreach (var e in st.clip.events.ToArray()) {
					if (!(e.time > from || (from == 0 && e.time == 0)) || e.time > to) {
						continue;
					}
					gameObject.SendMessage(e.functionName, e, SendMessageOptions.DontRequireReceiver);
					if (destroyed || session != mine) {
						break;
					}
				}
				if (session == mine && to >= len) {
					st.enabled = false;
				}
			}
		}

		internal static void AdvanceAll(float dt) {
			var list = new List<Animation>();
			foreach (var go in Engine.objects) {
				if (!go.destroyed && !go.IsAsset && go.activeInHierarchy) {
					foreach (var c in go.components) {
						if (c is Animation && ((Animation)c).enabled) {
							list.Add((Animation)c);
						}
					}
				}
			}
			foreach (var a in list) {
				if (!a.destroyed && a.enabled && a.gameObject.activeInHierarchy) {
					a.Advance(dt);
				}
			}
		}
	}
}
