/*
 * Lets the two units find each other on the LAN by UDP on the broadcast-port preference. The server
 * announces itself to broadcastAddress once a second until stopped; a searching client listens on
 * the port, takes the sender address of the first announcement and hands it to the join delegate
 * on the frame loop, then stops searching. broadcastAddress is an inspector field: a LAN broadcast
 * address on a device, a loopback address when both units run on one machine.
 */
using UnityEngine;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

public class LANBroadcastService : MonoBehaviour {

	public delegate void delJoinServer(string ip);
	public delegate void delStartServer();

	/// <summary>
	/// This unit's own address, set by Net before a search.
	/// </summary>
	public string ipAddress;

	/// <summary>
	/// Where the server sends its announcements.
	/// </summary>
	public string broadcastAddress = "255.255.255.255";

	private static string ANNOUNCE_MESSAGE = "BABYMONITOR_SERVER";
	private static float ANNOUNCE_INTERVAL = 1f;

	private Game game;
	private State state;
	private UdpClient announceClient;
	private UdpClient searchClient;
	private delJoinServer joinServer;

	public void Initialize(Game g) {
		game = g;
		state = game.state;
	}

	// --------------
	// ---- Server ----

	public void StartAnnounceBroadCasting() {
		StopBroadCasting();
		announceClient = new UdpClient();
		announceClient.EnableBroadcast = true;
		InvokeRepeating("Announce", 0f, ANNOUNCE_INTERVAL);
	}

	private void Announce() {
		byte[] message = Encoding.UTF8.GetBytes(ANNOUNCE_MESSAGE);
		try {
			announceClient.Send(message, message.Length, broadcastAddress, state.GetPreferenceBroadcastPort());
		} catch (SocketException e) {
			Game.MyDebug("Announcing failed: " + e.Message);
		}
	}

	// --------------
	// ---- Client ----

	// delStartServer is kept for the caller's signature; a search never starts a server.
	public void StartSearchBroadCasting(delJoinServer join, delStartServer start) {
		StopBroadCasting();
		joinServer = join;
		searchClient = new UdpClient();
		// Two units on one machine may bind the same port.
		searchClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
		searchClient.Client.Bind(new IPEndPoint(IPAddress.Any, state.GetPreferenceBroadcastPort()));
	}

	private void Update() {
		while (searchClient != null && searchClient.Available > 0) {
			IPEndPoint sender = null;
			byte[] message = searchClient.Receive(ref sender);
			if (Encoding.UTF8.GetString(message) == ANNOUNCE_MESSAGE) {
				string ip = sender.Address.ToString();
				Game.MyDebug("Server found at " + ip);
				StopBroadCasting();
				joinServer(ip);
			}
		}
	}

	// --------------
	// ---- Both ----

	public void StopBroadCasting() {
		CancelInvoke("Announce");
		if (announceClient != null)
			announceClient.Close();
		announceClient = null;
		if (searchClient != null)
			searchClient.Close();
		searchClient = null;
	}
}
