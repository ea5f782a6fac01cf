/*
 * Stand-in for the engine: Transform, local position/rotation/scale in a parent hierarchy, with
 * world values derived exactly from the chain.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component {
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get {
				return parentT;
			}
			set {
				if (value == parentT) {
					return;
				}
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				if (parentT != null) {
					parentT.children.Remove(this);
				}
				parentT = value;
				if (value != null) {
					value.children.Add(this);
				}
				position = pos;
				rotation = rot;
				if (value == null) {
					localScale = scale;
				} else {
					var ps = value.lossyScale;
					localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				}
			}
		}
		static float Div(float a, float b) {
			return b == 0 ? a : a / b;
		}

		public Transform root {
			get {
				var t = this;
				while (t.parentT != null) {
					t = t.parentT;
				}
				return t;
			}
		}

		// A path of child names separated by '/'.
		public Transform Find(string name) {
			var t = this;
			foreach (var part in name.Split('/')) {
				Transform next = null;
				foreach (var c in t.children) {
					if (c.gameObject.name == part) {
						next = c;
						break;
					}
				}
				if (next == null) {
					return null;
				}
				t = next;
			}
			return t;
		}
		public Transform FindChild(string name) {
			return Find(name);
		}

		public Vector3 position {
			get {
				return parentT == null ? localPosition : parentT.TransformPoint(localPosition);
			}
			set {
				localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
			}
		}
		public Quaternion rotation {
			get {
				return parentT == null ? localRotation : parentT.rotation * localRotation;
			}
			set {
				localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
			}
		}

		// The scale along this object's own axes, from the world matrix (as the engine computes it).
		public Vector3 lossyScale {
			get {
				if (parentT == null) {
					return localScale;
				}
				var inv = Quaternion.Inverse(rotation);
				Vector3 o = TransformPoint(Vector3.zero);
				return new Vector3((inv * (TransformPoint(Vector3.right) - o)).x, (inv * (TransformPoint(Vector3.up) - o)).y, (inv * (TransformPoint(Vector3.forward) - o)).z);
			}
		}

		public Vector3 forward {
			get {
				return rotation * Vector3.forward;
			}
		}

		public Vector3 TransformPoint(Vector3 p) {
			var v = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentT == null ? v : parentT.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			var v = parentT == null ? p : parentT.InverseTransformPoint(p);
			v = Quaternion.Inverse(localRotation) * (v - localPosition);
			return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
		}
		public Vector3 InverseTransformDirection(Vector3 d) {
			return Quaternion.Inverse(rotation) * d;
		}

		// Around an axis of its own.
		public void Rotate(Vector3 axis, float angle) {
			localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			var q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
	}
}
