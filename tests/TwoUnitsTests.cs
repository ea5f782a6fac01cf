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
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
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
		public string stored;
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
			Match m = Regex.Match(stored, "^int\t" + key + "\t(\\d+)$", RegexOptions.Multiline);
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

	/// <summary>
	/// A monitor port and a broadcast port that are free now, so runs at the same time (other test
	/// runs, a person's players) do not meet.
	/// </summary>
	private static int[] FreePorts()
	{
		TcpListener tcp = new TcpListener(IPAddress.Any, 0);
		tcp.Start();
		UdpClient udp = new UdpClient(0);
		int[] ports = { ((IPEndPoint)tcp.LocalEndpoint).Port, ((IPEndPoint)udp.Client.LocalEndPoint).Port };
		tcp.Stop();
		udp.Close();
		return ports;
	}

	/// <summary>
	/// PlayerPrefs that skip the first-start dialogs and put a unit on these ports.
	/// </summary>
	private static Dictionary<string, int> Prefs(int[] ports)
	{
		return new Dictionary<string, int> { { "startupCounter", 4 }, { "preferenceVersion", Game.VERSION },
			{ "preferenceServerPort", ports[0] }, { "preferenceBroadcastPort", ports[1] } };
	}

	/// <summary>
	/// Starts the player with its own prefs file in the folder and the options (`{tone}` is the
	/// tone's WAV file, `""` an empty value, `pref:KEY=N` one more stored preference), and feeds it
	/// the script (commands separated by ';', `quit` added).
	/// </summary>
	private static Process Start(Unit unit, string folder, int[] ports, string args, string script)
	{
		unit.prefs = Path.Combine(folder, unit.name + ".prefs");
		Dictionary<string, int> prefs = Prefs(ports);
		ProcessStartInfo info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet");
		info.ArgumentList.Add(typeof(Program).Assembly.Location);
		info.ArgumentList.Add("--prefs");
		info.ArgumentList.Add(unit.prefs);
		foreach (string a in args.Split(' ', StringSplitOptions.RemoveEmptyEntries))
		{
			string tone = Path.Combine(folder, "tone.wav");
			if (a == "{tone}" && !File.Exists(tone))
			{
				App.WriteTone(tone, 0.9f);
			}
			if (a.StartsWith("pref:"))
			{
				prefs[a.Substring(5, a.IndexOf('=') - 5)] = int.Parse(a.Substring(a.IndexOf('=') + 1));
			}
			else
			{
				info.ArgumentList.Add(a == "\"\"" ? "" : a == "{tone}" ? tone : a);
			}
		}
		File.WriteAllText(unit.prefs, string.Concat(prefs.Select(p => "int\t" + p.Key + "\t" + p.Value + "\n")));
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
		Task<string> output = p.StandardOutput.ReadToEndAsync();
		Task<string> errors = p.StandardError.ReadToEndAsync();
		if (!p.WaitForExit(60000))
		{
			p.Kill(true);
		}
		p.WaitForExit();
		unit.output = output.Result + errors.Result;
		unit.stored = File.ReadAllText(unit.prefs);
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
	}

	private static void AssertClean(Unit unit)
	{
		Assert.False(unit.output.Contains("error:") || unit.output.Contains("Exception"), unit.name + " failed:\n" + unit.output);
	}

	/// <summary>
	/// Runs a parent unit and a baby unit at the same time (the parent starts first, so the baby
	/// unit's clock is a little behind), each through its script, and returns them when both have
	/// ended.
	/// </summary>
	private static Unit[] Run(string babyArgs, string babyScript, string parentArgs, string parentScript)
	{
		string folder = Directory.CreateTempSubdirectory("two-units-").FullName;
		int[] ports = FreePorts();
		Unit baby = new Unit { name = "baby unit" }, parent = new Unit { name = "parent unit" };
		try
		{
			Process p = Start(parent, folder, ports, parentArgs, parentScript);
			Process b = Start(baby, folder, ports, babyArgs, babyScript);
			Finish(baby, b);
			Finish(parent, p);
		}
		finally
		{
			Directory.Delete(folder, true);
		}
		AssertClean(baby);
		AssertClean(parent);
		return new Unit[] { baby, parent };
	}

	/// <summary>
	/// The three runs of two units, started together when a test first needs one (the players
	/// mostly sleep between frames, so they share the machine well).
	/// </summary>
	private static readonly Lazy<Task<Unit[]>[]> runs = new Lazy<Task<Unit[]>[]>(() => new Task<Unit[]>[] {
		// Baby unit with a loud microphone and half a battery; parent unit silent, with a transmit
		// time of 15 s (preference 1) to hand to the baby unit. Parent screens: 0 searching,
		// 1 connected, 2 after dragging the sensitivity knob, 3 after the baby unit quit. Baby
		// screen 0 after the knob moved; then it quits.
		Task.Run(() => Run("--battery 0.5 --mic {tone}", "wait 4;tap Server Button;wait 7;screen",
			"pref:preferenceTransmitTime=1", "wait 2.5;tap Client Button;wait 0.5;screen;wait 6;screen;" +
				"press Sensitivity Knob;move 300 480;release;wait 1;screen;wait 9;screen")),
		// Baby unit silent; parent unit with a loud microphone. Parent screens: 0 connected, 1 after
		// tapping the activate button, 2 after five silent seconds, 3 holding talk-to-baby, 4 after
		// a long hold, 5 after a short one. Baby screens: 0 before the activate button, 1 and 2
		// while the parent holds talk-to-baby.
		Task.Run(() => Run("", "wait 2.5;tap Server Button;wait 1.5;screen;wait 11.5;screen;wait 0.8;screen;wait 3",
			"--mic {tone}", "wait 2.5;tap Client Button;wait 4;screen;tap Activate Transmission Button;wait 1.5;screen;wait 6;screen;" +
				"press TalkToBaby Button;wait 1;screen;wait 1.2;release;wait 0.5;screen;press TalkToBaby Button;wait 0.3;release;wait 0.3;screen")),
		// Baby unit without a camera. Parent screen 0 connected.
		Task.Run(() => Run("--cameras \"\"", "wait 2.5;tap Server Button;wait 6",
			"", "wait 2.5;tap Client Button;wait 4;screen")),
	});

	private static Unit[] Loud { get { return runs.Value[0].GetAwaiter().GetResult(); } }
	private static Unit[] Silent { get { return runs.Value[1].GetAwaiter().GetResult(); } }
	private static Unit[] NoCamera { get { return runs.Value[2].GetAwaiter().GetResult(); } }

	[Fact]
	public void ParentConnectsToBabyUnitAndShowsItsBattery()
	{
		Unit parent = Loud[1];
		parent.AssertLamp(0, "Connection Lamp Image", YELLOW, "the connection lamp is yellow while searching");
		Assert.Equal(Dialog(33), parent.Text(0, "Title"));

		parent.AssertLamp(1, "Connection Lamp Image", GREEN, "the connection lamp turns green when connected");
		Assert.False(parent.Shows(1, "Close Dialog Button"), "the waiting dialog closes when connected:\n" + string.Join("\n", parent.screens[1]));
		Assert.Equal("50%", parent.Text(1, "Battery Percentage"));
		parent.AssertLamp(1, "Battery Recording Lamp Image", YELLOW, "the baby unit's battery lamp is yellow at 50 %");
		Assert.True(1 == Loud[0].StoredInt("preferenceTransmitTime"), "the parent's transmit time reaches the baby unit");
	}

	[Fact]
	public void SensitivityKnobMovedOnParentMovesOnBabyUnit()
	{
		Unit baby = Loud[0], parent = Loud[1];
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
		int version = Game.VERSION;
		string folder = Directory.CreateTempSubdirectory("two-units-").FullName;
		int[] ports = FreePorts();
		Unit baby = new Unit { name = "baby unit" };
		Process b = Start(baby, folder, ports, "", "wait 2.5;tap Server Button;wait 7;screen");
		try
		{
			Game.VERSION = version + 1;
			App parent = App.Menu(null, Prefs(ports));
			parent.session.realTime = true;
			parent.session.Wait(2f);
			parent.Tap("Client Button");
			Assert.Equal(Game.Mode.Monitor, parent.Game.mode);
			for (int i = 0; i < 80 && parent.Game.mode == Game.Mode.Monitor; i++)
			{
				parent.session.Wait(0.1f);
			}
			Assert.True(Game.Mode.Menu == parent.Game.mode, "the newer parent unit goes back to the menu:\n" + parent.Printed);
			Assert.Equal(Dialog(47), Normalize(parent.Text("Content")));
		}
		finally
		{
			Game.VERSION = version;
			Network.Disconnect();
			Finish(baby, b);
			Directory.Delete(folder, true);
		}
		AssertClean(baby);
		Assert.True(baby.Shows(0, "Server Button"), "the older baby unit goes back to the menu:\n" + string.Join("\n", baby.screens[0]));
		Assert.Equal(Dialog(32), baby.Text(0, "Title"));
		Assert.Equal(Dialog(47), baby.Text(0, "Content"));
	}

	[Fact]
	public void BabyUnitSoundPlaysOnParentAndSilencePausesTheVideo()
	{
		Unit parent = Loud[1];
		int sound = parent.output.IndexOf("sound: sound1");
		Assert.True(sound >= 0 && sound < parent.ScreenAt(1),
			"the parent plays the start sound once the baby unit's sound arrives:\n" + parent.output);
		Assert.True(parent.AnySensitivityLampLit(1), "the parent's sensitivity lamps show the sound:\n" + string.Join("\n", parent.screens[1]));
		Assert.False(Loud[0].Shows(0, "Activate Transmission Button"), "sound keeps the baby unit's video running");
		Assert.False(parent.Shows(1, "Activate Transmission Button"), "sound keeps the video running");
		Assert.True(parent.PrintedAfterScreen("sound: sound2", 2), "the parent plays the stop sound when the sound ends:\n" + parent.output);

		Unit quietBaby = Silent[0], quietParent = Silent[1];
		Assert.False(quietBaby.AnySensitivityLampLit(0), "the silent baby unit's lamps stay off");
		Assert.True(quietBaby.Shows(0, "Activate Transmission Button"), "silence pauses the baby unit's video");
		Assert.DoesNotContain("sound: sound1", quietParent.output.Substring(0, quietParent.ScreenAt(0)));
		Assert.Equal("", quietParent.Text(0, "Video Timestamp Label"));
		// Tapped on the parent, the video runs for the transmit time (5 s), then silence pauses it
		// again and the parent is told.
		Assert.False(quietParent.Shows(1, "Activate Transmission Button"), "the activate button resumes the video");
		Assert.True(quietParent.Shows(2, "Activate Transmission Button"), "five silent seconds pause the video again");
	}

	[Fact]
	public void TalkToBabyPlaysOnBabyUnitAndTooShortWarns()
	{
		Unit baby = Silent[0], parent = Silent[1];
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
		Unit parent = Loud[1];
		Assert.True(parent.Shows(1, "Video Preview"), "the parent shows the video preview");
		Assert.Matches(@"^\d\d:\d\d:\d\d$", parent.Text(1, "Video Timestamp Label"));
		Assert.Matches(@"^\d\d:\d\d:\d\d$", Silent[1].Text(1, "Video Timestamp Label"));

		Unit blind = NoCamera[1];
		blind.AssertLamp(0, "Connection Lamp Image", GREEN, "the parent connects to a baby unit without camera");
		Assert.True(blind.Shows(0, "No Camera Symbol"), "the parent shows the no-camera symbol:\n" + string.Join("\n", blind.screens[0]));
		Assert.False(blind.Shows(0, "Video Preview"), "no video preview without a camera");
		Assert.Equal(Dialog(57), blind.Text(0, "Camera Not Available Label"));
	}

	[Fact]
	public void AParentUnitLeavingWhileItTalksGivesTheBabyUnitItsMicrophoneBack()
	{
		// The baby unit is the app in this process; the parent unit, a player process, holds
		// talk-to-baby and quits.
		string folder = Directory.CreateTempSubdirectory("two-units-").FullName;
		int[] ports = FreePorts();
		Unit parent = new Unit { name = "parent unit" };
		Process p = Start(parent, folder, ports, "", "wait 2.5;tap Client Button;wait 3;press TalkToBaby Button;wait 1");
		try
		{
			App baby = App.Menu(null, Prefs(ports));
			baby.session.realTime = true;
			baby.Tap("Server Button");
			string mic = Microphone.devices[0];
			for (int i = 0; i < 150 && Microphone.IsRecording(mic); i++)
			{
				baby.session.Wait(0.1f);
			}
			Assert.False(Microphone.IsRecording(mic), "the parent's talk takes the baby unit's microphone:\n" + baby.Printed);
			for (int i = 0; i < 100 && Net.connectedClients > 0; i++)
			{
				baby.session.Wait(0.1f);
			}
			Assert.Equal(0, Net.connectedClients);
			Assert.True(Microphone.IsRecording(mic), "the baby unit records again once the talking parent is gone");
		}
		finally
		{
			Network.Disconnect();
			Finish(parent, p);
			Directory.Delete(folder, true);
		}
		AssertClean(parent);
	}

	[Fact]
	public void LosingTheBabyUnitMakesTheParentSearchAgainWithWarningSound()
	{
		Unit parent = Loud[1];
		Assert.DoesNotContain("sound: sound3", parent.output.Substring(0, parent.ScreenAt(2)));
		parent.AssertLamp(3, "Connection Lamp Image", YELLOW, "the connection lamp turns yellow when the baby unit is gone");
		Assert.Equal(Dialog(33), parent.Text(3, "Title"));
		Assert.True(parent.PrintedAfterScreen("sound: sound3", 2), "the warning sound loops while searching again:\n" + parent.output);
	}
}
