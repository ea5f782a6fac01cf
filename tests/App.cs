/*
 * Test helper: starts the app in this process the way the player does, with a fresh engine, and
 * records what the engine prints.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class App
{
	public readonly Session session = new Session();
	public readonly StringWriter output = new StringWriter();

	/// <summary>
	/// A fresh engine with these settings and stored PlayerPrefs, then scene 0.
	/// </summary>
	public App(Dictionary<string, string> settings = null, Dictionary<string, int> prefs = null)
	{
		// The last app's search socket would stay bound until collected and, sharing the port,
		// take datagrams meant for this one.
		GameObject net = GameObject.Find("/Net");
		if (net != null)
		{
			net.GetComponent<LANBroadcastService>().StopBroadCasting();
		}
		Network.Disconnect();
		Engine.Reset();
		Engine.Out = output;
		if (settings != null)
		{
			foreach (KeyValuePair<string, string> s in settings)
			{
				Engine.Settings[s.Key] = s.Value;
			}
		}
		if (prefs != null)
		{
			foreach (KeyValuePair<string, int> p in prefs)
			{
				PlayerPrefs.SetInt(p.Key, p.Value);
			}
		}
		Assets.Register("127.0.0.1");
		Engine.LoadScene(0);
		session.Frame();
	}

	/// <summary>
	/// Starts the app and waits past the title into the menu.
	/// </summary>
	public static App Menu(Dictionary<string, string> settings = null, Dictionary<string, int> prefs = null)
	{
		App app = new App(settings, prefs);
		app.session.Wait(2.5f);
		return app;
	}

	/// <summary>
	/// Stored preferences of a unit that has started before: no first-start dialogs, and ports of
	/// its own so a test's server meets no other.
	/// </summary>
	public static Dictionary<string, int> Seasoned(int startupCounter = 5)
	{
		return new Dictionary<string, int> {
			{ "startupCounter", startupCounter }, { "preferenceVersion", Game.VERSION },
			{ "preferenceServerPort", 26843 }, { "preferenceBroadcastPort", 23144 }
		};
	}

	/// <summary>
	/// The menu, then the baby unit or the parent unit started by its button; with closed, the
	/// dialog it opens with (the trial or the waiting dialog) is tapped away.
	/// </summary>
	public static App Unit(string button, Dictionary<string, string> settings = null, Dictionary<string, int> prefs = null, bool closed = false)
	{
		App app = Menu(settings, prefs ?? Seasoned());
		app.Tap(button);
		app.session.Wait(0.2f);
		if (closed)
		{
			app.Tap("Dim Background");
		}
		return app;
	}

	public T Find<T>(string name) where T : Component
	{
		return GameObject.Find("/" + name).GetComponent<T>();
	}

	public Game Game
	{
		get { return GameObject.Find("Game(Clone)").GetComponent<Game>(); }
	}

	public bool Shows(string name)
	{
		return Session.Visible(name) != null;
	}

	/// <summary>
	/// A visible label's words, however its lines are broken.
	/// </summary>
	public string Text(string name)
	{
		return string.Join(" ", Session.Visible(name).GetComponent<TextMesh>().text.Split(new char[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries));
	}

	/// <summary>
	/// Taps the object and lets its press animation and callback run.
	/// </summary>
	public void Tap(string name)
	{
		session.Tap(name);
		session.Wait(0.5f);
	}

	/// <summary>
	/// One second of a 440 Hz tone of this loudness, as 16-bit mono WAV, for a microphone.
	/// </summary>
	public static void WriteTone(string path, float loudness)
	{
		int rate = 44100;
		using (BinaryWriter w = new BinaryWriter(File.Create(path)))
		{
			w.Write("RIFF".ToCharArray()); w.Write(36 + rate * 2); w.Write("WAVEfmt ".ToCharArray());
			w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
			w.Write("data".ToCharArray()); w.Write(rate * 2);
			for (int i = 0; i < rate; i++)
			{
				w.Write((short)(Math.Sin(2 * Math.PI * 440 * i / rate) * loudness * short.MaxValue));
			}
		}
	}

	public string Printed
	{
		get { return output.ToString(); }
	}
}
