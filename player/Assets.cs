/*
 * The engine's part of loading the app: builds the prefabs and the two scenes in code, the way the
 * engine would load them from its asset files, and sets their inspector fields. Missing art is a
 * blank placeholder: every texture is an empty one named after its slot, every clip is silence.
 */
using System.Collections.Generic;
using UnityEngine;
using mygui;

public static class Assets
{
	// Slots the app reads: texture atlas indices up to 13, sound indices up to 42 (Button3D).
	public const int ATLAS_COUNT = 14;
	public const int SOUND_COUNT = 43;
	public const int FONT_COUNT = 4;

	public static GameObject gamePrefab;
	public static GameObject guiPrefab;
	public static GameObject netSyncPrefab;
	public static Material[] textureAtlas;

	/// <summary>
	/// Builds the prefabs and registers both scenes; broadcastAddress is where the baby unit
	/// announces itself.
	/// </summary>
	public static void Register(string broadcastAddress)
	{
		textureAtlas = new Material[ATLAS_COUNT];
		for (int i = 0; i < ATLAS_COUNT; i++)
		{
			textureAtlas[i] = Blank("atlas" + i);
		}
		guiPrefab = BuildGUIPrefab();
		gamePrefab = BuildGamePrefab();
		netSyncPrefab = BuildNetSyncPrefab();

		Engine.RegisterScene(0, BuildIntroScene);
		Engine.RegisterScene(1, () => BuildMenuScene(broadcastAddress));
	}

	private static Material Blank(string name)
	{
		Material m = new Material(Shader.Find("Unlit/Transparent"));
		m.name = name;
		Texture2D t = new Texture2D(1, 1);
		t.name = name;
		m.mainTexture = t;
		return m;
	}

	private static GameObject BuildGUIPrefab()
	{
		GameObject o = new GameObject("GUI");
		Engine.MakeAsset(o);
		// The visible area is one world unit high (twice the camera's orthographic size), the GUI
		// size the app's code works in; MyGUI widens x by the aspect.

		GameObject c = new GameObject("GUI Camera");
		c.transform.parent = o.transform;
		c.transform.localPosition = new Vector3(0f, 0f, -50f);
		c.tag = "MainCamera";
		Camera camera = c.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = 0.5f;
		camera.nearClipPlane = 0.3f;
		camera.farClipPlane = 1000f;

		MyGUI gui = o.AddComponent<MyGUI>();
		gui.quad = QuadMesh();
		gui.ninePatch = NinePatchMesh();
		gui.fonts = new Font[FONT_COUNT];
		gui.fontMaterials = new Material[FONT_COUNT];
		for (int i = 0; i < FONT_COUNT; i++)
		{
			gui.fonts[i] = new Font("font" + i);
			gui.fontMaterials[i] = Blank("font" + i);
		}
		return o;
	}

	private static GameObject BuildGamePrefab()
	{
		GameObject o = new GameObject("Game");
		Engine.MakeAsset(o);
		// Effects first, music second: State takes them in that order.
		o.AddComponent<AudioSource>();
		o.AddComponent<AudioSource>();
		o.AddComponent<JNIBridge>();
		o.AddComponent<Languages>();
		o.AddComponent<GameInput>();
		o.AddComponent<State>();
		Game game = o.AddComponent<Game>();
		game.guiPrefab = guiPrefab;
		game.textureAtlas = textureAtlas;
		game.audioClips = new AudioClip[SOUND_COUNT];
		for (int i = 0; i < SOUND_COUNT; i++)
		{
			game.audioClips[i] = AudioClip.Create("sound" + i, 4410, 1, 44100, false, false);
		}
		return o;
	}

	private static GameObject BuildNetSyncPrefab()
	{
		GameObject o = new GameObject("NetSync");
		Engine.MakeAsset(o);
		o.AddComponent<NetworkView>();
		o.AddComponent<NetSync>();
		return o;
	}

	private static void BuildIntroScene()
	{
		GameObject o = new GameObject("Intro");
		IntroScene intro = o.AddComponent<IntroScene>();
		o.AddComponent<Languages>();
		o.AddComponent<GameInput>();
		intro.textureAtlas = textureAtlas;
		intro.guiPrefab = guiPrefab;
		intro.promoTextures = new Texture2D[3];
		for (int i = 0; i < 3; i++)
		{
			intro.promoTextures[i] = new Texture2D(1, 1);
			intro.promoTextures[i].name = "promo" + i;
		}
	}

	private static void BuildMenuScene(string broadcastAddress)
	{
		GameObject net = new GameObject("Net");
		net.AddComponent<Net>().netSyncPrefab = netSyncPrefab;
		net.AddComponent<LANBroadcastService>().broadcastAddress = broadcastAddress;

		GameObject monitor = new GameObject("Monitor");
		monitor.AddComponent<Monitor>().guiPrefab = guiPrefab;
		GameObject audio = new GameObject("AudioManager");
		audio.transform.parent = monitor.transform;
		audio.AddComponent<AudioSource>();
		audio.AddComponent<AudioSensitivity>();
		audio.AddComponent<AudioManager>();
		GameObject video = new GameObject("VideoManager");
		video.transform.parent = monitor.transform;
		video.AddComponent<VideoManager>();

		new GameObject("Menu").AddComponent<Menu>();
		new GameObject("Preferences").AddComponent<Preferences>();

		Seed seed = new GameObject("Seed").AddComponent<Seed>();
		seed.gamePrefab = gamePrefab;
		seed.mode = Game.Mode.Menu;
	}

	/// <summary>
	/// A unit quad: bottom left, top right, bottom right, top left, the order MyGUI.SetUVMapping
	/// writes its corners in.
	/// </summary>
	private static Mesh QuadMesh()
	{
		Mesh m = new Mesh();
		m.name = "quad";
		m.vertices = new Vector3[] {
			new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, 0.5f, 0f),
			new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f)
		};
		m.uv = new Vector2[4];
		m.triangles = new int[] { 0, 1, 2, 1, 0, 3 };
		return m;
	}

	/// <summary>
	/// A unit nine patch of 16 vertices in the order MyGUI.SetUVMappingNinePatch writes its UVs:
	/// the corners lie a quarter in from each edge.
	/// </summary>
	private static Mesh NinePatchMesh()
	{
		float[] x = { -0.5f, -0.25f, 0.25f, 0.5f };
		float[] y = { 0.5f, 0.25f, -0.25f, -0.5f };
		// Column and row of each vertex index, read off SetUVMappingNinePatch.
		int[,] cell = {
			{0, 0}, {1, 1}, {0, 1}, {1, 0}, {0, 2}, {1, 2}, {0, 3}, {1, 3},
			{2, 0}, {2, 1}, {3, 0}, {3, 1}, {2, 2}, {3, 2}, {2, 3}, {3, 3}
		};
		Vector3[] v = new Vector3[16];
		int[] index = new int[16];
		for (int i = 0; i < 16; i++)
		{
			v[i] = new Vector3(x[cell[i, 0]], y[cell[i, 1]], 0f);
			index[cell[i, 1] * 4 + cell[i, 0]] = i;
		}
		List<int> triangles = new List<int>();
		for (int r = 0; r < 3; r++)
		{
			for (int c = 0; c < 3; c++)
			{
				int a = index[r * 4 + c], b = index[r * 4 + c + 1], d = index[(r + 1) * 4 + c], e = index[(r + 1) * 4 + c + 1];
				triangles.AddRange(new int[] { a, b, e, a, e, d });
			}
		}
		Mesh m = new Mesh();
		m.name = "ninePatch";
		m.vertices = v;
		m.uv = new Vector2[16];
		m.triangles = triangles.ToArray();
		return m;
	}
}
