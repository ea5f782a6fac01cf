/*
 * Stand-in for the engine: box colliders and ray casts against them (no simulation).
 */
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Collider : Component {
		public bool enabled = true;
		internal virtual bool Hit(Ray ray, out float distance) {
			distance = 0;
			return false;
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) {
			hitInfo = new RaycastHit();
			float d;
			if (!enabled || !Hit(ray, out d) || d > distance) {
				return false;
			}
			hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = this };
			return true;
		}
	}

	public class BoxCollider : Collider {
		public Vector3 size = Vector3.one;
		public Vector3 center = Vector3.zero;

		// Fits the box to the object's mesh when added, as the engine does.
		internal override void OnAdded() {
			var f = gameObject.GetComponent<MeshFilter>();
			if (f != null && f.sharedMesh != null) {
				center = f.sharedMesh.bounds.center;
				size = f.sharedMesh.bounds.size;
			}
		}

		// Slab test against the box's own axes; a flat box gets a tiny thickness. A ray starting inside does not hit.
		internal override bool Hit(Ray ray, out float distance) {
			distance = 0;
			var t = transform;
			Vector3 c = t.TransformPoint(center);
			float tmin = float.MinValue, tmax = float.MaxValue;
			for (int i = 0; i < 3; i++) {
				var e = Vector3.zero;
				e[i] = 1;
				Vector3 a = t.TransformPoint(center + e * (size[i] / 2)) - c;
				float h = a.magnitude;
				Vector3 u = h > 1e-7f ? a / h : t.rotation * e;
				h = Math.Max(h, 1e-5f);
				float dc = Vector3.Dot(u, c - ray.origin), f = Vector3.Dot(u, ray.direction);
				if (Math.Abs(f) > 1e-9f) {
					float t1 = (dc - h) / f, t2 = (dc + h) / f;
					if (t1 > t2) {
						var s = t1;
						t1 = t2;
						t2 = s;
					}
					tmin = Math.Max(tmin, t1);
					tmax = Math.Min(tmax, t2);
					if (tmin > tmax) {
						return false;
					}
				} else if (Math.Abs(dc) > h) {
					return false;
				}
			}
			if (tmin < 0) {
				return false;
			}
			distance = tmin;
			return true;
		}
	}

	public static class Physics {
		// Hits with enabled colliders of live, active scene objects whose layer is in the mask, nearest first.
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask) {
			var hits = new List<RaycastHit>();
			foreach (var go in Engine.objects) {
				if (go.destroyed || go.IsAsset || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) {
					continue;
				}
				foreach (var c in go.components) {
					var col = c as Collider;
					RaycastHit h;
					if (col != null && col.Raycast(ray, out h, distance)) {
						hits.Add(h);
					}
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) {
			var all = RaycastAll(ray, distance, layerMask);
			hitInfo = all.Length > 0 ? all[0] : new RaycastHit();
			return all.Length > 0;
		}
	}
}
