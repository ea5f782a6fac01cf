/*
 * Monitor-screen tests for both roles. The server button makes the unit serve, announce itself
 * over UDP and run the trial. The client button makes it search for and connect to a server. Some
 * tests talk to the unit through real sockets on the default ports 23144 and 26843. Others call
 * Monitor methods directly and read lamp colours from mesh UVs and dialog texts from the screen.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

public class MonitorTests
{
	/// <summary>
	/// Each lamp colour is told apart by the first UV of the lamp's mesh; these are the three
	/// values the monitor sets.
	/// </summary>
	private static readonly Vector2 RED = new Vector2(0.5f, 0.5f), YELLOW = new Vector2(0f, 0f), GREEN = new Vector2(0.5f, 0f);

	private static Monitor MonitorOf(App app)
	{
		return app.Find<Monitor>("Monitor");
	}

	private static Vector2 Lamp(string name)
	{
		return Session.Visible(name).GetComponent<MeshFilter>().mesh.uv[0];
	}

	[Fact]
	public void TheBabyUnitServesAnnouncesAndShowsTheTrial()
	{
		// The listener binds the broadcast port before the unit starts so that the announcement is
		// not missed. ReuseAddress lets it share the port, and the 3000 ms timeout makes a missing
		// announcement fail the test instead of blocking it.
		using (UdpClient search = new UdpClient())
		{
			search.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			search.Client.Bind(new IPEndPoint(IPAddress.Any, 23144));
			search.Client.ReceiveTimeout = 3000;

			// Serving starts at once: server mode, the network server, the trial dialog 38 and the
			// upgrade button.
			App app = App.Unit("Server Button");
			Assert.Equal(Monitor.Mode.Server, MonitorOf(app).mode);
			Assert.True(Network.isServer);
			Assert.Equal(app.Game.state.GetDialog(38), app.Text("Title"));
			Assert.True(app.Shows("Upgrade Button"));

			app.session.Wait(0.1f);
			IPEndPoint sender = null;
			// Within 0.1 s the unit has sent an announcement, and its monitor port accepts a TCP
			// connection.
			Assert.True(search.Receive(ref sender).Length > 0);
			using (TcpClient client = new TcpClient())
			{
				client.Connect(IPAddress.Loopback, 26843);
			}
		}
	}

	[Fact]
	public void AConnectionLostBeforeTheSharedObjectCameMakesTheParentSearchAgain()
	{
		// The parent unit searches while the test itself plays the server, listening on the
		// monitor port.
		App parent = App.Unit("Client Button", null, null, true);
		TcpListener server = new TcpListener(IPAddress.Loopback, 26843);
		server.Start();
		try
		{
			using (UdpClient announce = new UdpClient())
			{
				// A UDP datagram with this text stands in for a server's announcement on the
				// broadcast port.
				byte[] message = Encoding.UTF8.GetBytes("BABYMONITOR_SERVER");
				announce.Send(message, message.Length, "127.0.0.1", 23144);
			}
			// Real time lets the sockets work between frames. The loop gives the parent up to 50 ×
			// 0.1 s = 5 s to connect.
			parent.session.realTime = true;
			for (int i = 0; i < 50 && !server.Pending(); i++)
			{
				parent.session.Wait(0.1f);
			}
			Assert.True(server.Pending(), "the parent unit connects to the announced server");
			// A server that welcomes the parent unit (the engine stand-in's frame) and goes before
			// anything else.
			using (TcpClient client = server.AcceptTcpClient())
			{
				BinaryReader r = new BinaryReader(client.GetStream());
				r.ReadBytes(r.ReadInt32());
				BinaryWriter w = new BinaryWriter(client.GetStream());
				w.Write(1 + 4 + 10);
				w.Write((byte)2);
				w.Write(1);
				w.Write("127.0.0.1");
			}
			parent.session.Wait(0.5f);
			parent.session.realTime = false;
			// After the lost connection the parent must log no error and play sound 3 while it
			// searches again.
			parent.session.Wait(5.5f);
			Assert.DoesNotContain("error:", parent.Printed);
			Assert.Contains("sound: sound3", parent.Printed);
		}
		finally
		{
			server.Stop();
		}
	}

	[Fact]
	public void TheTrialEndsAfterTenMinutesBackInTheMenu()
	{
		App app = App.Unit("Server Button");
		// 601 one-second steps pass the ten-minute trial. The unit is then back in the menu with
		// the server stopped, showing dialogs 38 and 40.
		for (int i = 0; i < 601; i++)
		{
			Engine.Step(1f);
		}
		Assert.Equal(Game.Mode.Menu, app.Game.mode);
		Assert.False(Network.isServer);
		Assert.Equal(app.Game.state.GetDialog(38), app.Text("Title"));
		Assert.Equal(app.Game.state.GetDialog(40), app.Text("Content"));
	}

	[Fact]
	public void ABoughtUnitHasNoTrial()
	{
		App app = App.Menu(null, App.Seasoned());
		// The store's callback, as the phone would send it.
		app.Game.SwitchToProductAcquired(Game.PRODUCT_PLUS);
		app.Tap("Server Button");
		app.session.Wait(0.2f);
		Assert.False(app.Shows("Close Dialog Button"));
	}

	[Fact]
	public void HelpOpensAndBackStopsEverything()
	{
		// Back from the monitor must stop the server, the monitor and the recording of the first
		// microphone.
		App app = App.Unit("Server Button", null, null, true);
		app.Tap("Help Button");
		Assert.Equal(app.Game.state.GetDialog(0), app.Text("Title"));
		app.Tap("Close Dialog Button");

		app.Tap("Back Button");
		Assert.Equal(Game.Mode.Menu, app.Game.mode);
		Assert.False(Network.isServer);
		Assert.Equal(Monitor.Status.Stopped, MonitorOf(app).status);
		Assert.False(Microphone.IsRecording(Microphone.devices[0]));
	}

	[Fact]
	public void TheScreenSaverDimsAlternatesItsZzzAndATouchHidesIt()
	{
		Dictionary<string, int> prefs = App.Seasoned();
		// With screen saver time 0, the saver appears between 4 s and 5.5 s. The big ZZZ appears
		// by 12 s and gives way to the small one by 18.5 s, and a tap hides it all.
		prefs["preferenceScreenSaverTime"] = 0;
		App app = App.Unit("Server Button", null, prefs, true);
		app.session.Wait(4f);
		Assert.False(app.Shows("Screen Saver Image Button"));
		app.session.Wait(1.5f);
		Assert.True(app.Shows("Screen Saver Image Button"));
		Assert.False(app.Shows("Screen Saver ZZZ Big"));

		app.session.Wait(6.5f);
		Assert.True(app.Shows("Screen Saver ZZZ Big"));
		app.session.Wait(6.5f);
		Assert.False(app.Shows("Screen Saver ZZZ Big"));
		Assert.True(app.Shows("Screen Saver ZZZ Small"));

		app.Tap("Screen Saver Image Button");
		Assert.False(app.Shows("Screen Saver Image Button"));
		Assert.False(app.Shows("Screen Saver ZZZ Small"));
	}

	[Fact]
	public void BatteryLampsFollowTheLevelAndTheParentIsWarnedOfALowOne()
	{
		// A battery level of 0.5 gives yellow lamps and "50%" on the serving unit; 0.9 gives the
		// parent a green self lamp.
		App app = App.Unit("Server Button", new Dictionary<string, string> { { "battery", "0.5" } });
		Assert.Equal(YELLOW, Lamp("Battery Self Lamp Image"));
		Assert.Equal(YELLOW, Lamp("Battery Recording Lamp Image"));
		Assert.Equal("50%", app.Text("Battery Percentage"));

		App parent = App.Unit("Client Button", new Dictionary<string, string> { { "battery", "0.9" } });
		Monitor monitor = MonitorOf(parent);
		Assert.Equal(GREEN, Lamp("Battery Self Lamp Image"));
		// The parent's open dialog is closed first, so the Content read afterwards belongs to the
		// low-battery warning.
		monitor.CloseDialog(new mygui.GUIEvent(mygui.MyGUI.GUIEventType.TouchDown));
		// A recording-unit level of 0.1 turns its lamp red and brings warning dialog 35 and sound
		// 4.
		monitor.SetBatteryRecordingLamp(0.1f);
		parent.session.Wait(0.1f);
		Assert.Equal(RED, Lamp("Battery Recording Lamp Image"));
		Assert.Equal(parent.Game.state.GetDialog(35), parent.Text("Content"));
		Assert.Contains("sound: sound4", parent.Printed);
	}

	[Fact]
	public void ANewerBabyUnitOrAnOlderParentUnitOnlyGivesAWarning()
	{
		App parent = App.Unit("Client Button");
		// A newer server or an older client only brings dialog 46; the unit stays in monitor mode.
		MonitorOf(parent).CompareServerVersion(Game.VERSION + 1);
		parent.session.Wait(0.1f);
		Assert.Equal(Game.Mode.Monitor, parent.Game.mode);
		Assert.Equal(parent.Game.state.GetDialog(46), parent.Text("Content"));

		App baby = App.Unit("Server Button");
		MonitorOf(baby).CompareClientVersion(Game.VERSION - 1);
		baby.session.Wait(0.1f);
		Assert.Equal(Game.Mode.Monitor, baby.Game.mode);
		Assert.Equal(baby.Game.state.GetDialog(46), baby.Text("Content"));
	}
}
