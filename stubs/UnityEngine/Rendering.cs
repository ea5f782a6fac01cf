/*
 * Stand-in for the engine: renderers, meshes, materials, textures, fonts, 3D text and the camera.
 * Nothing is drawn; bounds and visibility are computed.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Renderer : Component {
		public bool enabled = true;
		Material mat;
		bool ownMat;

		// The renderer's own copy of its material, made on first access (as the engine does).
		public Material material {
			get {
				if (!ownMat && mat != null) {
					mat = new Material(mat);
					mat.name = mat.name + " (Instance)";
				}
				ownMat = true;
				return mat;
			}
			set {
				mat = value;
				ownMat = false;
			}
		}
		internal override void OnCloned() {
			ownMat = false;
		}

		internal virtual Mesh BoundsMesh() {
			var f = gameObject.GetComponent<MeshFilter>();
			return f != null ? f.sharedMesh : null;
		}

		// World axis-aligned box of the mesh vertices (or of the text) through the transform.
		public Bounds bounds {
			get {
				var tm = gameObject.GetComponent<TextMesh>();
				if (tm != null) {
					return tm.WorldBounds();
				}
				var m = BoundsMesh();
				if (m == null || m.verts.Length == 0) {
					return new Bounds(transform.position, Vector3.zero);
				}
				return WorldBox(transform, m.verts);
			}
		}

		internal static Bounds WorldBox(Transform t, Vector3[] pts) {
			var b = new Bounds(t.TransformPoint(pts[0]), Vector3.zero);
			foreach (var p in pts) {
				b.Encapsulate(t.TransformPoint(p));
			}
			return b;
		}

		// Enabled, on an active object, and inside the view of an enabled camera.
		public bool isVisible {
			get {
				if (!enabled || destroyed || !gameObject.activeInHierarchy || gameObject.IsAsset) {
					return false;
				}
				var b = bounds;
				foreach (var cam in Camera.allCameras) {
					if (cam.Sees(b)) {
						return true;
					}
				}
				return false;
			}
		}
	}

	public class MeshRenderer : Renderer {
	}

	public class SkinnedMeshRenderer : Renderer {
		public Mesh sharedMesh;
		internal override Mesh BoundsMesh() {
			return sharedMesh;
		}
	}

	public class MeshFilter : Component {
		Mesh m;
		bool own;
		public Mesh sharedMesh {
			get {
				return m;
			}
		}
		// The object's own copy of its mesh, made on first access; a mesh assigned here counts as its own.
		public Mesh mesh {
			get {
				if (!own) {
					m = m != null ? (Mesh)m.CloneAsset() : new Mesh();
				}
				own = true;
				return m;
			}
			set {
				m = value;
				own = true;
			}
		}
		internal override void OnCloned() {
			own = false;
		}
	}

	public sealed class Mesh : Object {
		internal Vector3[] verts = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		int[] tris = new int[0];
		public Bounds bounds;

		public Mesh() {
		}
		// Arrays are copied in and out, as the engine does.
		public Vector3[] vertices {
			get {
				return (Vector3[])verts.Clone();
			}
			set {
				verts = (Vector3[])value.Clone();
				RecalculateBounds();
			}
		}
		public Vector2[] uv {
			get {
				return (Vector2[])uvs.Clone();
			}
			set {
				uvs = (Vector2[])value.Clone();
			}
		}
		/// <summary>
		/// Can only be set in this stub, whereas Unity's triangles can also be read back.
		/// </summary>
		public int[] triangles {
			set {
				tris = (int[])value.Clone();
			}
		}
		public void RecalculateBounds() {
			if (verts.Length == 0) {
				bounds = new Bounds();
				return;
			}
			var b = new Bounds(verts[0], Vector3.zero);
			foreach (var v in verts) {
				b.Encapsulate(v);
			}
			bounds = b;
		}
		internal override Object CloneAsset() {
			var c = (Mesh)base.CloneAsset();
			c.destroyed = false;
			return c;
		}
	}

	public class Shader : Object {
		/// <summary>
		/// Always returns a new shader with that name, unlike Unity, which returns null when no
		/// shader of that name exists.
		/// </summary>
		public static Shader Find(string name) {
			var s = new Shader();
			s.name = name;
			return s;
		}
	}

	public class Material : Object {
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureScale = Vector2.one;
		public Vector2 mainTextureOffset = Vector2.zero;

		public Material(Shader shader) {
			this.shader = shader;
			name = shader != null ? shader.name : "";
		}
		public Material(Material source) {
			name = source.name;
			shader = source.shader;
			color = source.color;
			mainTexture = source.mainTexture;
			mainTextureScale = source.mainTextureScale;
			mainTextureOffset = source.mainTextureOffset;
		}
		internal override Object CloneAsset() {
			return new Material(this);
		}
	}

	public class Texture : Object {
		internal int w, h;
		public virtual int width {
			get {
				return w;
			}
			set {
				w = value;
			}
		}
		public virtual int height {
			get {
				return h;
			}
			set {
				h = value;
			}
		}
	}

	public enum TextureFormat {
		RGB24 = 3, RGBA32 = 4
	}

	public partial class Texture2D : Texture {
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) {
		}
		/// <summary>
		/// The format and mipmap arguments are ignored in this stub, and only the size is kept,
		/// while Unity uses both when it creates the texture.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
			w = width;
			h = height;
		}
	}

	public sealed class Font : Object {
		public Font(string name) {
			this.name = name;
		}
	}

	public enum TextAnchor {
		UpperLeft, MiddleLeft = 3, MiddleCenter
	}
	public enum TextAlignment {
		Left, Center
	}

	// 3D text. Its renderer's bounds: each character is characterSize * fontSize / 100 wide and each line
	// as high (font size 0 counts as 16), placed around the position by the anchor, through the transform.
	public sealed class TextMesh : Component {
		public string text = "";
		public TextAnchor anchor = TextAnchor.UpperLeft;
		public TextAlignment alignment = TextAlignment.Left;
		public Font font;
		public int fontSize;
		public float characterSize = 1f;

		internal override void OnAdded() {
			if (gameObject.GetComponent<Renderer>() == null) {
				gameObject.AddComponent<MeshRenderer>();
			}
		}

		internal Bounds WorldBounds() {
			var lines = (text ?? "").Split('\n');
			int longest = 0;
			foreach (var l in lines) {
				longest = Math.Max(longest, l.Length);
			}
			float u = characterSize * (fontSize == 0 ? 16 : fontSize) / 100f;
			float wd = longest * u, ht = longest == 0 ? 0 : lines.Length * u;
			int a = (int)anchor;
			float x0 = a % 3 == 0 ? 0 : a % 3 == 1 ? -wd / 2 : -wd;
			float y1 = a / 3 == 0 ? 0 : a / 3 == 1 ? ht / 2 : ht;
			return Renderer.WorldBox(transform, new[] { new Vector3(x0, y1 - ht, 0), new Vector3(x0 + wd, y1, 0), new Vector3(x0, y1, 0), new Vector3(x0 + wd, y1 - ht, 0) });
		}
	}

	// Orthographic only (the scripts set orthographic): looks along its forward axis, seeing orthographicSize
	// up and down; the screen is Screen.width x Screen.height pixels with (0,0) at the bottom left.
	public sealed class Camera : Behaviour {
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;

		/// <summary>
		/// Always the screen's width over its height, and read-only, while Unity's aspect can also
		/// be set.
		/// </summary>
		public float aspect {
			get {
				return Screen.width / (float)Screen.height;
			}
		}

		static bool Live(Camera c) {
			return c.enabled && !c.destroyed && c.gameObject.activeInHierarchy && !c.gameObject.IsAsset;
		}
		public static Camera main {
			get {
				foreach (var c in allCameras) {
					if (c.gameObject.tag == "MainCamera") {
						return c;
					}
				}
				return null;
			}
		}
		public static Camera[] allCameras {
			get {
				var l = new List<Camera>();
				foreach (var go in Engine.objects) {
					if (!go.destroyed) {
						foreach (var c in go.components) {
							if (c is Camera && Live((Camera)c)) {
								l.Add((Camera)c);
							}
						}
					}
				}
				return l.ToArray();
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 p) {
			float hh = orthographicSize;
			var local = new Vector3((p.x / Screen.width * 2 - 1) * hh * aspect, (p.y / Screen.height * 2 - 1) * hh, p.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToScreenPoint(Vector3 p) {
			var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float hh = orthographicSize;
			return new Vector3((local.x / (hh * aspect) + 1) / 2 * Screen.width, (local.y / hh + 1) / 2 * Screen.height, local.z);
		}
		public Ray ScreenPointToRay(Vector3 p) {
			var o = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
			return new Ray(o, transform.forward);
		}

		// Whether a world box overlaps the view volume.
		internal bool Sees(Bounds b) {
			Vector3 mn = b.min, mx = b.max;
			float x0 = float.MaxValue, x1 = float.MinValue, y0 = x0, y1 = x1, z0 = x0, z1 = x1;
			var inv = Quaternion.Inverse(transform.rotation);
			for (int i = 0; i < 8; i++) {
				var p = inv * (new Vector3((i & 1) == 0 ? mn.x : mx.x, (i & 2) == 0 ? mn.y : mx.y, (i & 4) == 0 ? mn.z : mx.z) - transform.position);
				x0 = Math.Min(x0, p.x);
				x1 = Math.Max(x1, p.x);
				y0 = Math.Min(y0, p.y);
				y1 = Math.Max(y1, p.y);
				z0 = Math.Min(z0, p.z);
				z1 = Math.Max(z1, p.z);
			}
			if (z1 < nearClipPlane || z0 > farClipPlane) {
				return false;
			}
			float hh = orthographicSize, hw = hh * aspect;
			return x1 >= -hw && x0 <= hw && y1 >= -hh && y0 <= hh;
		}
	}
}
