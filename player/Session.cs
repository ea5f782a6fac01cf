/*
 * A person's commands to the running app: taps, drags, keys and waits turn into the engine's input
 * and frames, and `screen` lists what the person would see.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class Session
{
	public const float FRAME = 1f / 60f;

	/// <summary>
	/// Real time: each frame waits for its share of the clock, so two players on one machine talk at
	/// the pace a person sees. Tests run frames as fast as they go.
	/// </summary>
	public bool realTime;
	private DateTime nextFrame = DateTime.Now;

	public void Frame()
	{
		if (realTime)
		{
			TimeSpan wait = nextFrame - DateTime.Now;
			if (wait > TimeSpan.Zero)
			{
				System.Threading.Thread.Sleep(wait);
			}
			nextFrame = DateTime.Now.AddSeconds(FRAME);
		}
		Engine.Step(FRAME);
	}

	public void Wait(float seconds)
	{
		for (float t = 0; t < seconds && !Engine.IsQuitting; t += FRAME)
		{
			Frame();
		}
	}

	private static bool IsMobile
	{
		get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; }
	}

	/// <summary>
	/// The visible object of that name nearest to the camera, or null.
	/// </summary>
	public static GameObject Visible(string name)
	{
		GameObject found = null;
		foreach (GameObject o in Engine.SceneObjects())
		{
			if (o.name == name && IsVisible(o) && (found == null || o.transform.position.z < found.transform.position.z))
			{
				found = o;
			}
		}
		return found;
	}

	private static bool IsVisible(GameObject o)
	{
		return o.activeInHierarchy && o.renderer != null && o.renderer.enabled && o.renderer.isVisible
			|| o.activeInHierarchy && o.collider != null && o.collider.enabled && o.renderer == null;
	}

	private Vector2 PointOf(string target)
	{
		if (IsPoint(target))
		{
			string[] parts = target.Split(' ');
			return new Vector2(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture));
		}
		GameObject o = Visible(target);
		if (o == null)
		{
			throw new ArgumentException("nothing visible is named " + target);
		}
		Vector3 p = Camera.main.WorldToScreenPoint(o.transform.position);
		return new Vector2(p.x, p.y);
	}

	/// <summary>
	/// Puts the finger down at the target, or drags it there while it is down.
	/// </summary>
	public void Press(string target, int finger)
	{
		Input.SetPointer(finger, PointOf(target), true);
		Frame();
	}

	public void Release(int finger)
	{
		Input.SetPointer(finger, Input.PointerPosition(finger), false);
		Frame();
	}

	public void Tap(string target)
	{
		Press(target, 0);
		Release(0);
	}

	public void Type(string text)
	{
		if (IsMobile)
		{
			TouchScreenKeyboard.Type(text);
		}
		else
		{
			foreach (char c in text)
			{
				Input.QueueKey(KeyCode.None, c);
			}
		}
		Frame();
	}

	public void Key(string name)
	{
		KeyCode code = (KeyCode)Enum.Parse(typeof(KeyCode), name);
		if (IsMobile && code == KeyCode.Return)
		{
			TouchScreenKeyboard.Submit();
		}
		else if (IsMobile && code == KeyCode.Backspace)
		{
			TouchScreenKeyboard.Backspace();
		}
		else
		{
			Input.QueueKey(code, '\0');
		}
		Frame();
	}

	/// <summary>
	/// Every visible object, nearest to the camera last: its name, screen position, and a label's
	/// text or an image's UV rect and texture.
	/// </summary>
	public List<string> Screen()
	{
		List<string> lines = new List<string>();
		foreach (GameObject o in Engine.SceneObjects().Where(IsVisible).OrderByDescending(o => o.transform.position.z))
		{
			Vector3 p = Camera.main.WorldToScreenPoint(o.transform.position);
			string line = string.Format(CultureInfo.InvariantCulture, "{0} @ {1:0},{2:0}", o.name, p.x, p.y);
			TextMesh text = o.GetComponent<TextMesh>();
			MeshFilter filter = o.GetComponent<MeshFilter>();
			if (text != null)
			{
				line += " \"" + text.text.Replace("\n", "\\n") + "\"";
			}
			else if (filter != null && filter.mesh != null && filter.mesh.uv.Length > 0)
			{
				Vector2[] uv = filter.mesh.uv;
				line += string.Format(CultureInfo.InvariantCulture, " uv {0:0.###},{1:0.###},{2:0.###},{3:0.###}",
					uv.Min(u => u.x), uv.Min(u => u.y), uv.Max(u => u.x), uv.Max(u => u.y));
				Texture t = o.renderer.material.mainTexture;
				if (t != null)
				{
					line += " " + t.name;
				}
			}
			lines.Add(line);
		}
		return lines;
	}

	/// <summary>
	/// Runs one command line; returns false for quit.
	/// </summary>
	public bool Run(string line)
	{
		line = line.Trim();
		if (line == "" || line.StartsWith("#"))
		{
			return true;
		}
		string[] words = line.Split(new char[] { ' ' }, 2);
		string rest = words.Length > 1 ? words[1] : "";
		switch (words[0])
		{
			case "tap":
				Tap(rest);
				break;
			case "press":
			case "move":
				KeyValuePair<string, int> pressed = TargetAndFinger(rest);
				Press(pressed.Key, pressed.Value);
				break;
			case "release":
				Release(rest == "" ? 0 : int.Parse(rest));
				break;
			case "type":
				Type(rest);
				break;
			case "key":
				Key(rest);
				break;
			case "wait":
				Wait(float.Parse(rest, CultureInfo.InvariantCulture));
				break;
			case "screen":
				foreach (string s in Screen())
				{
					Engine.Print("  " + s);
				}
				break;
			case "quit":
				return false;
			default:
				Engine.Print("unknown command: " + words[0]);
				break;
		}
		return !Engine.IsQuitting;
	}

	// A trailing number after a name or a point is the finger: "press Volume Knob 1", "move 10 20 1".
	private static KeyValuePair<string, int> TargetAndFinger(string rest)
	{
		int space = rest.LastIndexOf(' ');
		int finger;
		if (Visible(rest) == null && !IsPoint(rest) && space > 0 && int.TryParse(rest.Substring(space + 1), out finger))
		{
			return new KeyValuePair<string, int>(rest.Substring(0, space), finger);
		}
		return new KeyValuePair<string, int>(rest, 0);
	}

	private static bool IsPoint(string target)
	{
		string[] parts = target.Split(' ');
		float v;
		return parts.Length == 2 && parts.All(p => float.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out v));
	}
}
