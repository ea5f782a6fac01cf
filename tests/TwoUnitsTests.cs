/*
 * End-to-end tests with two units on this machine: two player processes (the baby unit and the
 * parent unit), each with its own PlayerPrefs file in a temp folder and its own ports, fed a timed
 * script on standard input; the tests read what each one printed. One run of two units serves
 * several jobs, with one test per job. The version test pairs a player process with the app in
 * this process, which runs as a unit of another version.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class TwoUnitsTests
{
	private const string GREEN = "uv 0.5,0,1,0.5 ", YELLOW = "uv 0,0,0.5,0.5 ", RED = "uv 0.5,0.5,1,1 ", OFF = "uv 0,0.5,0.5,1 ";

	/// <summary>
	/// What one player process printed, and its `screen` listings in order.
	/// </summary>
	private class Unit
	{
		public string name;
		public string prefs;
		public string output = "";
		public List<List<string>> screens = new List<List<string>>();

		/// <summary>
		/// The line of the named object in listing n, or null when it is not visible.
		/// </summary>
		public string Line(int n, string obj)
		{
			Assert.True(screens.Count > n, name + " printed only " + screens.Count + " screen listings:\n" + output);
			return screens[n].FirstOrDefault(l => l.StartsWith(obj + " @ "));
		}

		public bool Shows(int n, string obj)
		{
			return Line(n, obj) != null;
		}

		public string Text(int n, string obj)
		{
			string line = Line(n, obj);
			Assert.True(line != null, name + " shows no " + obj + " in screen " + n + ":\n" + string.Join("\n", screens[n]));
			return Normalize(line.Substring(line.IndexOf('"') + 1, line.LastIndexOf('"') - line.IndexOf('"') - 1));
		}

		public float X(int n, string obj)
		{
			string line = Line(n, obj);
			Assert.True(line != null, name + " shows no " + obj + " in screen " + n);
			return float.Parse(Regex.Match(line, @"@ (-?\d+),").Groups[1].Value);
		}

		public void AssertLamp(int n, string lamp, string uv, string what)
		{
			string line = Line(n, lamp);
			Assert.True(line != null && (line + " ").Contains(uv), name + ": " + what + ", but screen " + n + " has " + (line ?? "no " + lamp));
		}

		public bool AnySensitivityLampLit(int n)
		{
			return Enumerable.Range(0, Monitor.NUMBER_OF_SENSITIVITY_LAMPS).Any(i => !(Line(n, "Sensitivity Lamp " + i) + " ").Contains(OFF));
		}

		/// <summary>
		/// Where the n-th `screen` command (from 0) is in the output.
		/// </summary>
		public int ScreenAt(int n)
		{
			int at = -1;
			for (int i = 0; i <= n; i++)
			{
				at = output.IndexOf("> screen", at + 1);
			}
			Assert.True(at >= 0, name + " printed no screen " + n);
			return at;
		}

		/// <summary>
		/// Whether the text is printed after the n-th `screen` command.
		/// </summary>
		public bool PrintedAfterScreen(string text, int n)
		{
			return output.IndexOf(text, ScreenAt(n)) >= 0;
		}

		public int StoredInt(string key)
		{
			Match m = Regex.Match(File.ReadAllText(prefs), "^int\t" + key + "\t(\\d+)$", RegexOptions.Multiline);
			Assert.True(m.Success, name + " stored no " + key);
			return int.Parse(m.Groups[1].Value);
		}
	}

	private static string Normalize(string text)
	{
		return Regex.Replace(text.Replace("\\n", " "), @"\s+", " ").Trim();
	}

	private static string Dialog(int n)
	{
		return Normalize(new Languages().GetDialog(n));
	}

	private static readonly string folder = Path.Combine(Path.GetTempPath(), "two-units-" + Environment.ProcessId);

	/// <summary>
	/// A loud tone (440 Hz at 90 %), one second of 16-bit mono WAV, written once.
	/// </summary>
	private static readonly Lazy<string> tone = new Lazy<string>(() => {
		Directory.CreateDirectory(folder);
		string path = Path.Combine(folder, "tone.wav");
		const int RATE = 44100;
		MemoryStream data = new MemoryStream();
		BinaryWriter d = new BinaryWriter(data);
		for (int i = 0; i < RATE; i++)
		{
			d.Write((short)(0.9 * short.MaxValue * Math.Sin(2 * Math.PI * 440 * i / RATE)));
		}
		using (BinaryWriter w = new BinaryWriter(File.Create(path)))
		{
			w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write((int)(36 + data.Length)); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
			w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(RATE); w.Write(RATE * 2); w.Write((short)2); w.Write((short)16);
			w.Write(Encoding.ASCII.GetBytes("data")); w.Write((int)data.Length); w.Write(data.ToArray());
		}
		return path;
	});

	/// <summary>
	/// PlayerPrefs that skip the first-start dialogs and put both units on their own ports.
	/// </summary>
	private static Dictionary<string, int> Prefs(int port)
	{
		return new Dictionary<string, int> { { "startupCounter", 4 }, { "preferenceVersion", Game.VERSION },
			{ "preferenceServerPort", port }, { "preferenceBroadcastPort", port + 1 } };
	}

	private static Process Start(Unit unit, int port, string args, string script)
	{
		unit.prefs = Path.Combine(folder, port + "-" + unit.name + ".prefs");
		File.WriteAllText(unit.prefs, string.Concat(Prefs(port).Select(p => "int\t" + p.Key + "\t" + p.Value + "\n")));
		ProcessStartInfo info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet");
		info.ArgumentList.Add(typeof(Program).Assembly.Location);
		info.ArgumentList.Add("--prefs");
		info.ArgumentList.Add(unit.prefs);
		foreach (string a in args.Split(' ', StringSplitOptions.RemoveEmptyEntries))
		{
			info.ArgumentList.Add(a == "\"\"" ? "" : a);
		}
		info.RedirectStandardInput = true;
		info.RedirectStandardOutput = true;
		info.RedirectStandardError = true;
		info.WorkingDirectory = folder;
		Process p = Process.Start(info);
		p.StandardInput.Write(script.Replace(";", "\n") + "\nquit\n");
		p.StandardInput.Close();
		return p;
	}

	private static void Finish(Unit unit, Process p)
	{
		System.Threading.Tasks.Task<string> output = p.StandardOutput.ReadToEndAsync();
		System.Threading.Tasks.Task<string> errors = p.StandardError.ReadToEndAsync();
		if (!p.WaitForExit(60000))
		{
			p.Kill(true);
		}
		p.WaitForExit();
		unit.output = output.Result + errors.Result;
		File.WriteAllText(unit.prefs + ".out", unit.output); // DEBUG
		List<string> screen = null;
		foreach (string line in unit.output.Split('\n'))
		{
			if (line == "> screen")
			{
				screen = new List<string>();
				unit.screens.Add(screen);
			}
			else if (screen != null && line.StartsWith("  "))
			{
				screen.Add(line.Substring(2));
			}
			else
			{
				screen = null;
			}
		}
		Assert.DoesNotContain("error:", unit.output);
		Assert.DoesNotContain("Exception", unit.output);
	}

	/// <summary>
	/// Runs a baby unit and a parent unit at the same time, each through its script (commands
	/// separated by ';', `quit` added), and returns them when both have ended.
	/// </summary>
	private static Unit[] Run(int port, string babyArgs, string babyScript, string parentArgs, string parentScript)
	{
		Directory.CreateDirectory(folder);
		Unit baby = new Unit { name = "baby unit" }, parent = new Unit { name = "parent unit" };
		Process b = Start(baby, port, babyArgs, babyScript);
		Process p = Start(parent, port, parentArgs, parentScript);
		Finish(baby, b);
		Finish(parent, p);
		return new Unit[] { baby, parent };
	}

	/// <summary>
	/// Baby unit with a loud microphone and half a battery, parent unit silent. Parent screens:
	/// 0 searching, 1 connected, 2 after dragging the sensitivity knob, 3 after the baby unit quit.
	/// Baby screen 0 after the knob moved; then it quits.
	/// </summary>
	private static readonly Lazy<Unit[]> loud = new Lazy<Unit[]>(() => Run(47310,
		"--battery 0.5 --mic " + tone.Value, "wait 4;tap Server Button;wait 6;screen",
		"", "wait 2.5;tap Client Button;wait 0.5;screen;wait 5;screen;press Sensitivity Knob;move 300 480;release;wait 1;screen;wait 9;screen"));

	/// <summary>
	/// Baby unit silent, parent unit with a loud microphone. Parent screens: 0 connected, 1 after
	/// tapping the activate button, 2 after five silent seconds, 3 holding talk-to-baby, 4 after a
	/// long hold, 5 after a short one. Baby screens: 0 connected, 1 and 2 while the parent holds.
	/// </summary>
	private static readonly Lazy<Unit[]> silent = new Lazy<Unit[]>(() => Run(47320,
		"", "wait 2.5;tap Server Button;wait 3;screen;wait 10;screen;wait 0.8;screen;wait 3",
		"--mic " + tone.Value, "wait 2.5;tap Client Button;wait 4;screen;tap Activate Transmission Button;wait 1.5;screen;wait 6;screen;" +
			"press TalkToBaby Button;wait 1;screen;wait 1.2;release;wait 0.5;screen;press TalkToBaby Button;wait 0.3;release;wait 0.3;screen"));

	/// <summary>
	/// Baby unit without a camera. Parent screen 0 connected.
	/// </summary>
	private static readonly Lazy<Unit[]> noCamera = new Lazy<Unit[]>(() => Run(47330,
		"--cameras \"\"", "wait 2.5;tap Server Button;wait 5",
		"", "wait 2.5;tap Client Button;wait 4;screen"));

	[Fact]
	public void ParentConnectsToBabyUnitAndShowsItsBattery()
	{
		Unit parent = loud.Value[1];
		parent.AssertLamp(0, "Connection Lamp Image", YELLOW, "the connection lamp is yellow while searching");
		Assert.Equal(Dialog(33), parent.Text(0, "Title"));

		parent.AssertLamp(1, "Connection Lamp Image", GREEN, "the connection lamp turns green when connected");
		Assert.False(parent.Shows(1, "Close Dialog Button"), "the waiting dialog closes when connected:\n" + string.Join("\n", parent.screens[1]));
		Assert.Equal("50%", parent.Text(1, "Battery Percentage"));
		parent.AssertLamp(1, "Battery Recording Lamp Image", YELLOW, "the baby unit's battery lamp is yellow at 50 %");
	}

	[Fact]
	public void SensitivityKnobMovedOnParentMovesOnBabyUnit()
	{
		Unit baby = loud.Value[0], parent = loud.Value[1];
		float before = parent.X(1, "Sensitivity Knob"), after = parent.X(2, "Sensitivity Knob");
		Assert.True(after > before + 100, "the drag moves the parent's knob from " + before + " to " + after);
		Assert.Equal(after, baby.X(0, "Sensitivity Knob"));
		int pos = parent.StoredInt("preferenceSensitivityKnobPos");
		Assert.True(pos > 1, "the parent stores the new knob position, not " + pos);
		Assert.Equal(pos, baby.StoredInt("preferenceSensitivityKnobPos"));
	}

	[Fact]
	public void VersionMismatchAbortsBothUnitsToTheMenuWithTheVersionDialog()
	{
		// The baby unit is a player process of this version; the parent unit is the app in this
		// process, one version newer. The baby unit aborts on the newer client, the parent on the
		// older server.
		const int PORT = 47340;
		int version = Game.VERSION;
		Directory.CreateDirectory(folder);
		Unit baby = new Unit { name = "baby unit" };
		Process b = Start(baby, PORT, "", "wait 2.5;tap Server Button;wait 7;screen");
		try
		{
			Game.VERSION = version + 1;
			App parent = App.Menu(null, Prefs(PORT));
			parent.session.realTime = true;
			parent.session.Wait(2f);
			parent.Tap("Client Button");
			parent.session.Wait(4f);
			Assert.True(Game.Mode.Menu == parent.Game.mode, "the newer parent unit goes back to the menu:\n" + parent.Printed);
			Assert.Equal(Dialog(47), Normalize(parent.Text("Content")));
		}
		finally
		{
			Game.VERSION = version;
			Network.Disconnect();
			Finish(baby, b);
		}
		Assert.True(baby.Shows(0, "Server Button"), "the older baby unit goes back to the menu:\n" + string.Join("\n", baby.screens[0]));
		Assert.Equal(Dialog(32), baby.Text(0, "Title"));
		Assert.Equal(Dialog(47), baby.Text(0, "Content"));
	}

	[Fact]
	public void BabyUnitSoundPlaysOnParentAndSilencePausesTheVideo()
	{
		Unit parent = loud.Value[1];
		int sound = parent.output.IndexOf("sound: sound1");
		Assert.True(sound >= 0 && sound < parent.ScreenAt(1),
			"the parent plays the start sound once the baby unit's sound arrives:\n" + parent.output);
		Assert.True(parent.AnySensitivityLampLit(1), "the parent's sensitivity lamps show the sound:\n" + string.Join("\n", parent.screens[1]));
		Assert.False(parent.Shows(1, "Activate Transmission Button"), "sound keeps the video running");
		Assert.True(parent.PrintedAfterScreen("sound: sound2", 2), "the parent plays the stop sound when the sound ends:\n" + parent.output);

		Unit quietBaby = silent.Value[0], quietParent = silent.Value[1];
		Assert.False(quietBaby.AnySensitivityLampLit(0), "the silent baby unit's lamps stay off");
		Assert.True(quietBaby.Shows(0, "Activate Transmission Button"), "silence pauses the baby unit's video");
		Assert.DoesNotContain("sound: sound1", quietParent.output);
		Assert.Equal("", quietParent.Text(0, "Video Timestamp Label"));
		// Tapped on the parent, the video runs for the transmit time (5 s), then silence pauses it
		// again and the parent is told.
		Assert.False(quietParent.Shows(1, "Activate Transmission Button"), "the activate button resumes the video");
		Assert.True(quietParent.Shows(2, "Activate Transmission Button"), "five silent seconds pause the video again");
	}

	[Fact]
	public void TalkToBabyPlaysOnBabyUnitAndTooShortWarns()
	{
		Unit baby = silent.Value[0], parent = silent.Value[1];
		parent.AssertLamp(3, "Talk To Baby Lamp 0", RED, "the talk lamps are red while talking");
		Assert.True(baby.AnySensitivityLampLit(1) || baby.AnySensitivityLampLit(2),
			"the baby unit plays the parent's microphone (its lamps show it):\n" + string.Join("\n", baby.screens[1]));
		parent.AssertLamp(4, "Talk To Baby Lamp 0", OFF, "the talk lamps go off on release");
		Assert.False(parent.Shows(4, "Close Dialog Button"), "a long enough hold gives no warning");

		Assert.Equal(Dialog(36), parent.Text(5, "Title"));
		Assert.Equal(Dialog(37), parent.Text(5, "Content"));
	}

	[Fact]
	public void BabyUnitCameraFramesReachParentOrItShowsNoCamera()
	{
		Unit parent = loud.Value[1];
		Assert.True(parent.Shows(1, "Video Preview"), "the parent shows the video preview");
		Assert.Matches(@"^\d\d:\d\d:\d\d$", parent.Text(1, "Video Timestamp Label"));
		Assert.Matches(@"^\d\d:\d\d:\d\d$", silent.Value[1].Text(1, "Video Timestamp Label"));

		Unit blind = noCamera.Value[1];
		blind.AssertLamp(0, "Connection Lamp Image", GREEN, "the parent connects to a baby unit without camera");
		Assert.True(blind.Shows(0, "No Camera Symbol"), "the parent shows the no-camera symbol:\n" + string.Join("\n", blind.screens[0]));
		Assert.False(blind.Shows(0, "Video Preview"), "no video preview without a camera");
		Assert.Equal(Dialog(57), blind.Text(0, "Camera Not Available Label"));
	}

	[Fact]
	public void LosingTheBabyUnitMakesTheParentSearchAgainWithWarningSound()
	{
		Unit parent = loud.Value[1];
		Assert.DoesNotContain("sound: sound3", parent.output.Substring(0, parent.ScreenAt(2)));
		parent.AssertLamp(3, "Connection Lamp Image", YELLOW, "the connection lamp turns yellow when the baby unit is gone");
		Assert.Equal(Dialog(33), parent.Text(3, "Title"));
		Assert.True(parent.PrintedAfterScreen("sound: sound3", 2), "the warning sound loops while searching again:\n" + parent.output);
	}
}
