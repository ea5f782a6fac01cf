/*
 * Carries all traffic as RPCs on one network-instantiated object. Each Send method calls
 * netView.RPC with the name of a Receive method, Unity runs that method on the chosen peers, and
 * the receiver hands the values to Monitor. On instantiation each peer finds the scene's Net and
 * Monitor and registers this instance with Net, and a client then reports its version and
 * transmission settings to the server. RPCMode.Others from the server reaches every client, while
 * RPCMode.Server from a client reaches only the server. The helpers at the end convert float
 * arrays to bytes and serialize objects with BinaryFormatter, limiting deserialization to one
 * expected type.
 */
using UnityEngine;
using System.IO; 
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary; 
using System;

//the instantiated object for RPC calls only
public class NetSync : MonoBehaviour {
	private NetworkView netView;
	private Net net;
	private Monitor monitor;

	void Awake() {
		netView = GetComponent<NetworkView>();
	}

	//this is called on Client and Server 
	//since the NetSync object is creater by the server we have to find the other instance for the client 
	void OnNetworkInstantiate(NetworkMessageInfo info) {
		// Looked up by absolute scene path, so objects named Net and Monitor must exist at the
		// scene root on every peer.
		net = GameObject.Find("/Net").GetComponent<Net>();
		monitor = GameObject.Find("/Monitor").GetComponent<Monitor>();

		// The server clears any RPCs buffered on this view, so joining players do not replay
		// earlier calls on it.
		if (Network.isServer)
			Network.RemoveRPCs(netView.viewID);

		net.netSync = this;

		// Only a client starts this handshake; the server's version and video size are sent by Net
		// when the player connects.
		if (Network.isClient){
			net.SendClientVersion(); // server should compare the version number to its own version
			net.SendTransmissionAndImages(); // synchronize client and server to same image transmission rate
		}
        
	}

	public void SendVideoDimension(){ netView.RPC("ReceiveVideoDimension", RPCMode.Others, monitor.GetVideoDimension()); }
	public void SendServerVersion(){ netView.RPC("ReceiveServerVersion", RPCMode.Others, Game.VERSION); }
	public void SendClientVersion(){ netView.RPC("ReceiveClientVersion", RPCMode.Server, Game.VERSION); }
	public void SendTransmissionAndImages(){ netView.RPC("ReceiveTransmissionAndImages", RPCMode.Server, 
		monitor.state.GetPreferenceTransmitTime(), monitor.state.GetPreferenceImagesPerSecond() );}

	/// <summary>
	/// The start call sends the client's address as an argument, while the stop call reads it from
	/// NetworkMessageInfo; either way Monitor receives the client's IP.
	/// </summary>
	public void SendStartServerTalkToBaby() {netView.RPC("ReceiveStartServerTalkToBaby", RPCMode.Server, Network.player.ipAddress ); }
	public void SendStopServerTalkToBaby()  {netView.RPC("ReceiveStopServerTalkToBaby", RPCMode.Server ); }

	[RPC] public void ReceiveStopServerTalkToBaby(NetworkMessageInfo info){ monitor.ReceiveStopServerTalkToBaby(info.sender.ipAddress); }

	[RPC] public void ReceiveStartServerTalkToBaby(string ipAddress){ monitor.ReceiveStartServerTalkToBaby(ipAddress); }

	[RPC]
	public void ReceiveVideoDimension(Vector3 dimension){ monitor.SetVideoDimension(dimension); }
	[RPC]
	//from Server
	public void ReceiveServerVersion(int version){ monitor.CompareServerVersion(version); }
	//from Client
	[RPC]
	public void ReceiveClientVersion(int version)	{ monitor.CompareClientVersion(version); }

	[RPC]
	public void ReceiveTransmissionAndImages(int transmitTimeOfClient, int imagesPerSecondOfClient){ 
		monitor.state.SetPreferenceTransmitTime(transmitTimeOfClient);
		monitor.state.SetPreferenceImagesPerSecond(imagesPerSecondOfClient);}

	// Sends the byte[] in the opus encoding format
	public void SendAudio(byte[] opusBytes){ netView.RPC("ReceiveAudioOpus", RPCMode.Others, opusBytes); }
	/// <summary>
	/// Talk-back audio goes to the same receiver as monitor audio, and Monitor gets the sender's
	/// address with every packet.
	/// </summary>
	public void SendAudioTalkToBaby(byte[] opusBytes){ netView.RPC("ReceiveAudioOpus", RPCMode.Server, opusBytes); }

    //this shouldnt be used because the float[] to byte[] conversion needs too long on the cpu time and blocks the unity thread
	public void SendAudio(float[] samples) {
		byte[] bytes = Serialize (samples);
		netView.RPC("ReceiveAudio", RPCMode.Others, bytes); 
	}
    
	[RPC]
	public void ReceiveAudioOpus(byte[] ba, NetworkMessageInfo info){
		// Unity fills in info itself, so senders pass only the byte array.
		monitor.AddOpusBytesToAudioBuffer(ba, info.sender.ipAddress);
	}

	// Send Image to other player
	public void SendVideo(byte[] ba){ netView.RPC("ReceiveVideo", RPCMode.Others, ba); }

	[RPC]
	public void ReceiveVideo(byte[] ba){ monitor.SetVideoFrame(ba); }

	// for knobs
	public void SendSensitivityKnobPosToClients(int pos){ netView.RPC("ReceiveSensitivityKnobPos", RPCMode.Others, pos); }
	public void SendSensitivityKnobPosToServer(int pos){ netView.RPC("ReceiveSensitivityKnobPos", RPCMode.Server, pos); }

	[RPC]
	public void ReceiveSensitivityKnobPos(int pos){ 
		monitor.ReceiveSensitivityKnobPos(pos);
	}

	[RPC] // client receives this call from the server
	public void ReceiveContinueVideoOnClients(){ monitor.ReceiveContinueVideoOnClients(); }
	[RPC] // server receives this call from any client
	public void ReceiveContinueVideoOnServer(){ monitor.ReceiveContinueVideoOnServer(); }

	[RPC]
	public void ReceivePauseVideoOnClients(){ monitor.ReceivePauseVideoOnClients(); }

    [RPC]
    public void ReceiveTrialTimerEnded() { monitor.ReceiveTrialTimerEnded(); }

	public void SendBatteryRecordingState(int s) { netView.RPC("ReceiveBatteryRecordingState", RPCMode.Others, s); }

	[RPC]
	public void ReceiveBatteryRecordingState(int s) { monitor.SetBatteryRecordingLamp((Lamp.State)s); }

	public void SendBatteryRecordingLevel(float s) { netView.RPC("ReceiveBatteryRecordingLevel", RPCMode.Others, s); }

	[RPC]
	public void ReceiveBatteryRecordingLevel(float level) { monitor.SetBatteryRecordingLamp(level); }

	// --- convinience method  ---
	public void SendContinueVideoToServer(){ netView.RPC("ReceiveContinueVideoOnServer", RPCMode.Server); }
	public void SendContinueVideoToClients(){ netView.RPC("ReceiveContinueVideoOnClients", RPCMode.Others); }
	public void SendPauseVideoToClients(){ netView.RPC("ReceivePauseVideoOnClients", RPCMode.Others); }
	public void SendTrialTimerEnded(){ netView.RPC("ReceiveTrialTimerEnded", RPCMode.Others);}

	///////Casting///
	////////////////
	private byte[] ToByteArray(float[] fa){
		// Four bytes per float: 256 samples become 1024 bytes, copied bit for bit in machine byte
		// order.
		byte[] bytes = new byte[fa.Length*4];
		Buffer.BlockCopy(fa, 0, bytes, 0, bytes.Length);
		return bytes;
	}

	private float[] ToFloatArray(byte[] ba){
		// The length must be a multiple of four. 1024 bytes give 256 floats, but 1026 bytes also
		// give 256 floats, and BlockCopy then throws because the two spare bytes do not fit.
		float[] floats = new float[ba.Length/4];
		Buffer.BlockCopy(ba, 0, floats, 0, ba.Length);
		return floats;
	}

	public static byte[] Serialize(object toSerialize) {
		BinaryFormatter bf = new BinaryFormatter(); 
		MemoryStream ms = new MemoryStream();
		// Writes the full BinaryFormatter stream, type information included, and returns it as a
		// new byte array.
		bf.Serialize(ms, toSerialize);
		return ms.ToArray();
	} 

	public static T Deserialize<T>(byte[] toDeserialize){
		BinaryFormatter bf = new BinaryFormatter(); 
		// With this binder, any type name other than T's full name throws SerializationException,
		// so only a stream holding T is accepted.
		bf.Binder = new SingleTypeBinder(typeof(T));
		MemoryStream ms = new MemoryStream(toDeserialize);
		return (T) bf.Deserialize(ms); 
	}

	// only lets the expected type through when deserializing
	private sealed class SingleTypeBinder : SerializationBinder {
		private readonly Type allowedType;

		public SingleTypeBinder(Type t){ allowedType = t; }

		public override Type BindToType(string assemblyName, string typeName){
			// Matches on the full type name alone and ignores assemblyName.
			if (typeName == allowedType.FullName)
				return allowedType;
			throw new SerializationException("Unexpected type: " + typeName);
		}
	}
	/////////////
}
