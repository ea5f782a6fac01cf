/*
 * Drives both roles of the link over Unity's legacy networking. The server opens a port, announces
 * itself over LAN broadcast and network-instantiates a NetSync for each joining player, and that
 * object's RPCs carry all traffic. A client searches by broadcast, connects to the address the
 * search reports, and restarts the search after a disconnect it did not ask for. The static
 * connectedClients count is shared with other classes and gates nearly every Send method, which
 * forward to the netSync instance registered when that object is instantiated. Initialize is
 * expected before Unity calls Start, because Start passes the stored game on to the broadcast
 * service.
 */
using UnityEngine;
using System;

// This is a monobehaviour controller for both Client and Server!
public class Net : MonoBehaviour {

	public GameObject         netSyncPrefab;
	/// <summary>
	/// Assigned by NetSync when its networked object is instantiated on this peer, and cleared
	/// after a client disconnect; the Send wrappers dereference it.
	/// </summary>
	public NetSync            netSync; // will be passed on creation
	private Game              game;
	private LANBroadcastService lanBroadcastService;
	private State             state;
    /// <summary>
    /// Set by StopClient so that OnDisconnectedFromServer can tell a requested disconnect from a
    /// lost connection, which triggers a new search and a warning sound.
    /// </summary>
    private bool              deliberateStop;

    //sending rate for network send data
	private static int SEND_RATE        = 8;

	/// <summary>
	/// Maximum connections handed to Network.InitializeServer.
	/// </summary>
	private static int NUMBER_OF_CONNECTIONS = 4;

	/// <summary>
	/// Clients pass this to Network.Connect and the server requires it through incomingPassword, so
	/// a peer is accepted only with a matching value.
	/// </summary>
	private static string NET_PASSWORD  = "NET_PASSWORD_PLACEHOLDER";

    /// <summary>
    /// On the server this counts joined players; on a client it is one while connected to the
    /// server. At zero the guarded Send wrappers do nothing, and VideoManager reads it before
    /// sending frames.
    /// </summary>
    public static int connectedClients;

	void Awake() {
		lanBroadcastService = GetComponent<LANBroadcastService>();
	}

	void OnDisable() {
		Network.Disconnect();
	}

	void Start() {
		lanBroadcastService.Initialize(game);
	}

	public void Initialize(Game g){
		game = g;
		state = game.state;
	}

	// --------------
	// ---- Server ----

	public void StartServer() {
        // Reset so that a restarted server counts from zero.
        connectedClients = 0;
		Network.sendRate = SEND_RATE;
		Network.incomingPassword = NET_PASSWORD;

		// The third argument, false, disables NAT punchthrough.
		NetworkConnectionError connection  = Network.InitializeServer(NUMBER_OF_CONNECTIONS, state.GetPreferenceServerPort(), false);

		if (connection != NetworkConnectionError.NoError) 
			Game.MyDebug("Error initializing Server: " + connection);
		else
			Game.MyDebug("Server initialized without errors on port: " + state.GetPreferenceServerPort());
	}

	public void StopServer() {
		Game.MyDebug ("Stopping server, disconnected all connections");
		Network.Disconnect();
		connectedClients = 0;
		lanBroadcastService.StopBroadCasting();
	}

	// --------------
	// ---- Client ----

	public void StartClient() {
        connectedClients = 0;
        deliberateStop = false;
		lanBroadcastService.ipAddress = Network.player.ipAddress;
        // ServerIPFound connects when the search reports a server; ServerStart is an empty
        // callback for the second delegate.
        LANBroadcastService.delJoinServer delJoin   = ServerIPFound;
        LANBroadcastService.delStartServer delStart = ServerStart;
        lanBroadcastService.StartSearchBroadCasting(delJoin, delStart);


		// Reports zero clients until OnConnectedToServer raises the count.
		game.SetConnectionStatus(connectedClients);
	}

    public void StopClient()
    {
        Game.MyDebug("Stopping client, disconnected all connections");
        connectedClients = 0;
        deliberateStop = true;
        if(netSync != null)
            Destroy(netSync.gameObject);
        // Disconnect triggers OnDisconnectedFromServer, where deliberateStop, already true, skips
        // the reconnect path.
        Network.Disconnect();
        lanBroadcastService.StopBroadCasting();
	}

	// --------------
	// ---- Both ----

	void OnServerInitialized() {
		Game.MyDebug("Server initialized and ready.");
		game.SetConnectionStatus(connectedClients);
		// Announcing starts only once the server is initialized, so a searching client only finds
		// a server that can accept it.
		lanBroadcastService.StartAnnounceBroadCasting();
	}

	void OnPlayerConnected(NetworkPlayer player) {
		Game.MyDebug("player connected " + player.ipAddress);
        connectedClients++;
		// Clears the server's own buffered RPCs and networked objects before instantiating a fresh
		// NetSync, so the server again holds a single instance and joiners replay only the new
		// instantiation.
		Network.RemoveRPCs(Network.player);
		Network.DestroyPlayerObjects(Network.player);
		Network.Instantiate(netSyncPrefab,Vector3.zero, Quaternion.identity, 0);
        game.SetConnectionStatus(connectedClients);
		// The new player immediately gets the video size and server version; NetSync sends both
		// with RPCMode.Others, so they reach every client.
		SendVideoDimension();
		SendServerVersion();
	}

	// only for the client!
	void OnConnectedToServer() {
        // A client counts its single server connection, which lets its own guarded Send wrappers
        // run.
        connectedClients++;
		game.SetConnectionStatus(connectedClients);
		Game.MyDebug ("Connected to server " + connectedClients);
	}

	void OnFailedToConnect(){
		Game.MyDebug("Connection to server failed");
	}

	void OnPlayerDisconnected(NetworkPlayer p)
	{
		string ip = p.ipAddress;
		Game.MyDebug("player disconnects " + ip);
		// Dropping the leaving player's buffered RPCs and objects keeps them from being replayed
		// to later joiners.
		Network.RemoveRPCs(p);
		Network.DestroyPlayerObjects(p);
        connectedClients--;
		game.SetConnectionStatus(connectedClients);
		game.CheckForOpenTalkToBabyConnection(ip);
	}

	void OnDisconnectedFromServer(NetworkDisconnection nD) {
		// On a client the shared NetSync is destroyed and forgotten. Unless StopClient asked for
		// the disconnect, the search restarts and a warning loop sounds. On the server only the
		// status display is refreshed.
		if (Network.isClient) {
            connectedClients--;
			if(netSync != null)
				Destroy(netSync.gameObject);
			netSync = null;
			lanBroadcastService.StopBroadCasting ();
            if (!deliberateStop)
            {
                StartClient();
                game.ActivateWarningSoundLoop();
            }
		} else {
			game.SetConnectionStatus(connectedClients);
		}
	}

	//delegate from lan broadcasting
	public void ServerIPFound(string ip){
		// Only NoError is logged here; the connection counts as made once OnConnectedToServer
		// fires.
		NetworkConnectionError connection = Network.Connect( ip, state.GetPreferenceServerPort(), NET_PASSWORD );
		if (connection == NetworkConnectionError.NoError) {
			Game.MyDebug ("Connected to server on port: " + state.GetPreferenceServerPort());
		}
	}

	//delegate from lan broadcasting
	public void ServerStart(){
	}

	/// <summary>
	/// Each guarded wrapper sends only while connectedClients is positive, so calls made with no
	/// peer are dropped.
	/// </summary>
	public void SendTrialTimerEnded(){ if(connectedClients > 0) netSync.SendTrialTimerEnded(); }

	public void SendBatteryRecordingState(Lamp.State s){ if(connectedClients > 0) netSync.SendBatteryRecordingState((int)s); }

	public void SendBatteryRecordingLevel(float level){  if(connectedClients > 0) netSync.SendBatteryRecordingLevel(level); }

	public void SendVideoDimension() {  if(connectedClients > 0) netSync.SendVideoDimension(); }

	public void SendServerVersion() {
		if (connectedClients > 0) {
			// Any exception from the RPC call is read as a peer lacking the matching method. Here
			// the server only warns, while SendClientVersion below makes the client abort.
			try {
				netSync.SendServerVersion ();
			} catch (Exception e) {
				Game.MyDebug ("No method available, client is older than server" + e.ToString ()); // client is older then server
				game.WarningDueToVersion ();
			}
		}
	} 

	public void SendClientVersion() {
		if (connectedClients > 0) {
			try {
				netSync.SendClientVersion ();
			} catch (Exception e) {
				Game.MyDebug ("No method SendClientVersion available, server is older than client " + e.ToString ()); // server is older then client
				game.AbortDueToVersion ();
			}
		}
	} 

	public void SendTransmissionAndImages() {
		if (connectedClients > 0) {
			try {
				// A failure here is only logged, with no warning or abort.
				netSync.SendTransmissionAndImages ();
			} catch (Exception e) {
				Game.MyDebug ("No method  SendTransmissionAndImages available, server is older than client " + e.ToString ()); // server is older then client
			}
		}
	} 

	/// <summary>
	/// These four forward without checking connectedClients, so callers must use them only while
	/// netSync is set.
	/// </summary>
	public void SendAudio(byte[] opusBytes){ netSync.SendAudio(opusBytes); }
	public void SendAudioTalkToBaby(byte[] opusBytes){ netSync.SendAudioTalkToBaby(opusBytes); }
    public void SendVideo(byte[] pixels) { netSync.SendVideo(pixels); }
	public void SendSensitivityKnobPos(int pos){
		// The server sends the knob position to all clients; a client sends it only to the server.
		if (Net.connectedClients> 0){
			if (Network.isServer)
				netSync.SendSensitivityKnobPosToClients(pos);
			else
				netSync.SendSensitivityKnobPosToServer(pos);
		}
	}
	public void SendContinueVideoToServer(){ if(connectedClients > 0) netSync.SendContinueVideoToServer(); }
	public void SendContinueVideoToClients(){ if(connectedClients > 0) netSync.SendContinueVideoToClients(); }
	public void SendPauseVideoToClients(){ if(connectedClients > 0) netSync.SendPauseVideoToClients(); }
	public void SendStartServerTalkToBaby(){ if(connectedClients > 0) netSync.SendStartServerTalkToBaby(); }
	public void SendStopServerTalkToBaby(){ if(connectedClients > 0) netSync.SendStopServerTalkToBaby(); }
}
