/*
 * Stand-in for the engine: Unity 4's legacy networking (Network, NetworkView, RPCs) over TCP on
 * this machine. One peer per process: the server listens, clients connect with a password. Each
 * message is a length-prefixed frame. Socket threads only read frames and queue them; everything
 * that touches objects or scripts runs on the frame loop (Engine.BeforeUpdate). The server keeps
 * the network instantiations and replays them to a later joiner, and relays a client's RPCs for
 * Others to the other clients.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace UnityEngine {
	/// <summary>
	/// This stub has only Server and Others, so it never buffers an RPC; Unity's RPCMode also has
	/// All, OthersBuffered and AllBuffered.
	/// </summary>
	public enum RPCMode {
		Server, Others
	}

	public enum NetworkConnectionError {
		NoError, CreateSocketOrThreadFailure, AlreadyConnectedToAnotherServer, ConnectionFailed, TooManyConnectedPlayers, InvalidPassword
	}

	public enum NetworkDisconnection {
		LostConnection, Disconnected
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class RPCAttribute : Attribute {
	}

	/// <summary>A peer: the server is id 0, clients get 1, 2, … from the server.</summary>
	public struct NetworkPlayer {
		public string ipAddress;
		internal int id;

		internal NetworkPlayer(int id, string ipAddress) {
			this.id = id;
			this.ipAddress = ipAddress;
		}

		public override string ToString() {
			return id.ToString();
		}
	}

	public struct NetworkViewID {
		internal int id;
		internal int owner;

		public override string ToString() {
			return "ViewID " + id + " (owner " + owner + ")";
		}
	}

	public struct NetworkMessageInfo {
		public NetworkPlayer sender;
	}

	public class NetworkView : Behaviour {
		public NetworkViewID viewID;

		public void RPC(string name, RPCMode mode, params object[] args) {
			Network.SendRPC(this, name, mode, args);
		}
	}

	public static class Network {
		private const byte HELLO = 1, WELCOME = 2, REFUSED = 3, INSTANTIATE = 4, RPC = 5, DESTROY = 6;
		private const string LOCAL_ADDRESS = "127.0.0.1";

		private class Connection {
			public TcpClient tcp;
			public NetworkPlayer player;
			public volatile bool closed;
			public List<byte[]> held;                            // while the server's OnPlayerConnected runs
		}

		private class Buffered {
			public int owner;
			public byte[] frame;
		}

		public static float sendRate = 15f;
		public static string incomingPassword = "";
		public static bool isServer { get; private set; }
		public static bool isClient { get; private set; }
		public static NetworkPlayer player = new NetworkPlayer(0, LOCAL_ADDRESS);

		private static int maxConnections;
		private static TcpListener listener;
		private static Connection server;                            // on a client
		private static readonly List<Connection> clients = new List<Connection>(); // on the server
		private static readonly List<Buffered> buffer = new List<Buffered>();
		private static readonly Dictionary<int, NetworkView> views = new Dictionary<int, NetworkView>();
		private static readonly ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();
		private static int nextPlayerId, nextViewId;

		/// <summary>
		/// This stub ignores useNat; in Unity it turns on NAT punchthrough for the server.
		/// </summary>
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat) {
			Listen();
			try {
				listener = new TcpListener(IPAddress.Any, listenPort);
				listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
				listener.Start();
			} catch (SocketException) {
				listener = null;
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
			maxConnections = connections;
			isServer = true;
			player = new NetworkPlayer(0, LOCAL_ADDRESS);
			nextPlayerId = 1;
			TcpListener l = listener;
			Thread accept = new Thread(() => {
				try {
					while (true) {
						Connection c = new Connection { tcp = l.AcceptTcpClient() };
						c.player = new NetworkPlayer(-1, ((IPEndPoint)c.tcp.Client.RemoteEndPoint).Address.MapToIPv4().ToString());
						Read(c);
					}
				} catch (SocketException) {
				} catch (ObjectDisposedException) {
				} catch (InvalidOperationException) {
					// stopped before it listened
				}
			});
			accept.IsBackground = true;
			accept.Start();
			inbox.Enqueue(() => Engine.Broadcast("OnServerInitialized", null));
			return NetworkConnectionError.NoError;
		}

		/// <summary>
		/// Connects in the background; OnConnectedToServer or OnFailedToConnect follow on the frame loop.
		/// </summary>
		public static NetworkConnectionError Connect(string IP, int remotePort, string password) {
			if (isClient || server != null) {
				return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			}
			Listen();
			Connection c = new Connection { tcp = new TcpClient(), player = new NetworkPlayer(0, IP) };
			server = c;
			Thread connect = new Thread(() => {
				try {
					c.tcp.Connect(IP, remotePort);
				} catch (SocketException) {
					inbox.Enqueue(() => Handle(c, null));
					return;
				}
				MemoryStream ms = new MemoryStream();
				BinaryWriter w = new BinaryWriter(ms);
				w.Write(HELLO);
				w.Write(password);
				Send(c, ms.ToArray());
				ReadLoop(c);
			});
			connect.IsBackground = true;
			connect.Start();
			return NetworkConnectionError.NoError;
		}

		/// <summary>
		/// Closes every connection. A server or connected client gets OnDisconnectedFromServer
		/// (Disconnected) at once, while isServer/isClient still tell which it was.
		/// </summary>
		public static void Disconnect() {
			bool was = isServer || isClient;
			if (listener != null) {
				listener.Stop();
			}
			listener = null;
			foreach (Connection c in clients) {
				Close(c);
			}
			clients.Clear();
			if (server != null) {
				Close(server);
			}
			server = null;
			if (was) {
				Engine.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
			}
			isServer = false;
			isClient = false;
			buffer.Clear();
		}

		/// <summary>
		/// This stub ignores group; in Unity it sets the network group of the new object's view.
		/// </summary>
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group) {
			NetworkViewID id = new NetworkViewID { id = (player.id << 20) + ++nextViewId, owner = player.id };
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write(INSTANTIATE);
			w.Write(id.id);
			w.Write(id.owner);
			w.Write(prefab.name);
			WriteVector(w, position);
			w.Write(rotation.x);
			w.Write(rotation.y);
			w.Write(rotation.z);
			w.Write(rotation.w);
			byte[] frame = ms.ToArray();
			Forward(frame, null);
			Keep(id.owner, frame);
			return Create((GameObject)prefab, id, position, rotation, player);
		}

		/// <summary>Forgets the buffered instantiations of that player.</summary>
		public static void RemoveRPCs(NetworkPlayer playerToRemove) {
			buffer.RemoveAll(b => b.owner == playerToRemove.id);
		}

		/// <summary>Forgets the buffered RPCs on that view: none are kept, and its instantiation stays buffered.</summary>
		public static void RemoveRPCs(NetworkViewID viewID) {
		}

		/// <summary>Destroys the objects that player network-instantiated, here and on every client.</summary>
		public static void DestroyPlayerObjects(NetworkPlayer playerToDestroy) {
			foreach (NetworkView v in new List<NetworkView>(views.Values)) {
				if (v.viewID.owner != playerToDestroy.id) {
					continue;
				}
				MemoryStream ms = new MemoryStream();
				BinaryWriter w = new BinaryWriter(ms);
				w.Write(DESTROY);
				w.Write(v.viewID.id);
				if (isServer) {
					Forward(ms.ToArray(), null);
				}
				DestroyView(v.viewID.id);
			}
		}

		internal static void SendRPC(NetworkView view, string name, RPCMode mode, object[] args) {
			NetworkMessageInfo info = new NetworkMessageInfo { sender = player };
			if (mode == RPCMode.Server && isServer) {
				Invoke(view, name, args, info);
				return;
			}
			Forward(RpcFrame(view.viewID.id, info, mode, name, args), null);
		}

		private static byte[] RpcFrame(int view, NetworkMessageInfo info, RPCMode mode, string name, object[] args) {
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write(RPC);
			w.Write(view);
			w.Write(info.sender.id);
			w.Write(info.sender.ipAddress);
			w.Write((int)mode);
			w.Write(name);
			w.Write(args.Length);
			foreach (object a in args) {
				WriteArg(w, a);
			}
			return ms.ToArray();
		}

		// ---- frame loop ----

		private static void Listen() {
			Engine.BeforeUpdate -= Pump;
			Engine.BeforeUpdate += Pump;
		}

		private static void Pump() {
			Action a;
			while (inbox.TryDequeue(out a)) {
				try {
					a();
				} catch (Exception e) {
					Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
					Engine.Print("error: " + inner.GetType().Name + ": " + inner.Message);
				}
			}
		}

		/// <summary>One frame from c, or null when c closed; on the frame loop.</summary>
		private static void Handle(Connection c, byte[] frame) {
			if (c.closed) {
				return;
			}
			if (frame == null) {
				Close(c);
				if (isServer) {
					if (clients.Remove(c)) {
						Engine.Broadcast("OnPlayerDisconnected", c.player);
					}
				} else if (c == server) {
					server = null;
					if (isClient) {
						Engine.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.LostConnection);
					} else {
						Engine.Broadcast("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
					}
					isClient = false;
				}
				return;
			}
			BinaryReader r = new BinaryReader(new MemoryStream(frame));
			byte type = r.ReadByte();
			if (type == HELLO && isServer) {
				string password = r.ReadString();
				NetworkConnectionError refuse = password != incomingPassword ? NetworkConnectionError.InvalidPassword
					: clients.Count >= maxConnections ? NetworkConnectionError.TooManyConnectedPlayers : NetworkConnectionError.NoError;
				MemoryStream ms = new MemoryStream();
				BinaryWriter w = new BinaryWriter(ms);
				if (refuse != NetworkConnectionError.NoError) {
					w.Write(REFUSED);
					w.Write((int)refuse);
					Send(c, ms.ToArray());
					Close(c);
					return;
				}
				c.player.id = nextPlayerId++;
				w.Write(WELCOME);
				w.Write(c.player.id);
				w.Write(c.player.ipAddress);
				Send(c, ms.ToArray());
				// The joiner gets the buffered calls that OnPlayerConnected leaves in the buffer, then
				// what the server sent meanwhile.
				List<Buffered> before = new List<Buffered>(buffer);
				c.held = new List<byte[]>();
				clients.Add(c);
				Engine.Broadcast("OnPlayerConnected", c.player);
				List<byte[]> held = c.held;
				c.held = null;
				foreach (Buffered b in before) {
					if (buffer.Contains(b)) {
						Send(c, b.frame);
					}
				}
				foreach (byte[] f in held) {
					Send(c, f);
				}
			} else if (type == WELCOME) {
				player = new NetworkPlayer(r.ReadInt32(), r.ReadString());
				isClient = true;
				Engine.Broadcast("OnConnectedToServer", null);
			} else if (type == REFUSED) {
				Close(c);
				server = null;
				Engine.Broadcast("OnFailedToConnect", (NetworkConnectionError)r.ReadInt32());
			} else if (type == INSTANTIATE) {
				NetworkViewID id = new NetworkViewID { id = r.ReadInt32(), owner = r.ReadInt32() };
				string prefab = r.ReadString();
				Vector3 position = ReadVector(r);
				Quaternion rotation = new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
				if (isServer) {
					Forward(frame, c);
					Keep(id.owner, frame);
				}
				Create(Engine.FindAsset(prefab), id, position, rotation, isServer ? c.player : server.player);
			} else if (type == DESTROY) {
				DestroyView(r.ReadInt32());
			} else if (type == RPC) {
				int view = r.ReadInt32();
				NetworkMessageInfo info = new NetworkMessageInfo { sender = new NetworkPlayer(r.ReadInt32(), r.ReadString()) };
				RPCMode mode = (RPCMode)r.ReadInt32();
				string name = r.ReadString();
				object[] args = new object[r.ReadInt32()];
				for (int i = 0; i < args.Length; i++) {
					args[i] = ReadArg(r);
				}
				if (isServer) {
					// The server knows the true sender, and relays Others to the other clients.
					info.sender = c.player;
					if (mode != RPCMode.Server) {
						Forward(RpcFrame(view, info, mode, name, args), c);
					}
				}
				NetworkView v;
				if (views.TryGetValue(view, out v) && v != null) {
					Invoke(v, name, args, info);
				} else {
					Engine.Print("error: RPC " + name + " for a network view that does not exist here: " + view);
				}
			}
		}

		// ---- objects and scripts ----

		private static GameObject Create(GameObject prefab, NetworkViewID id, Vector3 position, Quaternion rotation, NetworkPlayer sender) {
			GameObject o = (GameObject)Object.Instantiate(prefab, position, rotation);
			NetworkView view = o.GetComponent<NetworkView>();
			view.viewID = id;
			views[id.id] = view;
			o.SendMessage("OnNetworkInstantiate", new NetworkMessageInfo { sender = sender });
			return o;
		}

		private static void DestroyView(int id) {
			NetworkView v;
			if (views.TryGetValue(id, out v)) {
				views.Remove(id);
				if (v != null) {
					Object.Destroy(v.gameObject);
				}
			}
		}

		/// <summary>Calls the [RPC] method of that name on the view's object, adding info when its last parameter takes it.</summary>
		private static void Invoke(NetworkView view, string name, object[] args, NetworkMessageInfo info) {
			foreach (MonoBehaviour script in view.gameObject.GetComponents<MonoBehaviour>()) {
				foreach (MethodInfo m in script.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
					if (m.Name != name || !m.IsDefined(typeof(RPCAttribute), true)) {
						continue;
					}
					ParameterInfo[] p = m.GetParameters();
					object[] call = args;
					if (p.Length == args.Length + 1 && p[p.Length - 1].ParameterType == typeof(NetworkMessageInfo)) {
						call = new object[p.Length];
						args.CopyTo(call, 0);
						call[args.Length] = info;
					}
					if (p.Length != call.Length) {
						continue;
					}
					m.Invoke(script, call);
					return;
				}
			}
			Engine.Print("error: RPC call failed because the function '" + name + "' does not exist in any script attached to '" + view.gameObject.name + "'");
		}

		// ---- sockets ----

		/// <summary>To the server (on a client), or to every client but except (on the server).</summary>
		private static void Forward(byte[] frame, Connection except) {
			if (isClient) {
				Send(server, frame);
			}
			foreach (Connection c in clients) {
				if (c != except) {
					Send(c, frame);
				}
			}
		}

		/// <summary>The server keeps a network instantiation for later joiners.</summary>
		private static void Keep(int owner, byte[] frame) {
			if (isServer) {
				buffer.Add(new Buffered { owner = owner, frame = frame });
			}
		}

		private static void Send(Connection c, byte[] frame) {
			if (c.held != null) {
				c.held.Add(frame);
				return;
			}
			try {
				lock (c) {
					NetworkStream s = c.tcp.GetStream();
					s.Write(BitConverter.GetBytes(frame.Length), 0, 4);
					s.Write(frame, 0, frame.Length);
				}
			} catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException || e is InvalidOperationException) {
				// A broken connection is reported by its reader.
			}
		}

		private static void Read(Connection c) {
			Thread t = new Thread(() => ReadLoop(c));
			t.IsBackground = true;
			t.Start();
		}

		private static void ReadLoop(Connection c) {
			try {
				BinaryReader r = new BinaryReader(c.tcp.GetStream());
				while (true) {
					byte[] frame = r.ReadBytes(r.ReadInt32());
					inbox.Enqueue(() => Handle(c, frame));
				}
			} catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException || e is InvalidOperationException) {
				inbox.Enqueue(() => Handle(c, null));
			}
		}

		private static void Close(Connection c) {
			c.closed = true;
			c.tcp.Close();
		}

		// ---- arguments ----

		private static void WriteVector(BinaryWriter w, Vector3 v) {
			w.Write(v.x);
			w.Write(v.y);
			w.Write(v.z);
		}

		private static Vector3 ReadVector(BinaryReader r) {
			return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
		}

		/// <summary>
		/// This stub encodes only int, float, string, byte[] and Vector3, and throws
		/// ArgumentException for any other type; Unity's legacy RPCs also take Quaternion,
		/// NetworkPlayer and NetworkViewID.
		/// </summary>
		private static void WriteArg(BinaryWriter w, object a) {
			if (a is int) {
				w.Write((byte)1);
				w.Write((int)a);
			} else if (a is float) {
				w.Write((byte)2);
				w.Write((float)a);
			} else if (a is string) {
				w.Write((byte)3);
				w.Write((string)a);
			} else if (a is byte[]) {
				w.Write((byte)4);
				w.Write(((byte[])a).Length);
				w.Write((byte[])a);
			} else if (a is Vector3) {
				w.Write((byte)5);
				WriteVector(w, (Vector3)a);
			} else {
				throw new ArgumentException("RPC argument type not supported: " + a.GetType());
			}
		}

		private static object ReadArg(BinaryReader r) {
			switch (r.ReadByte()) {
				case 1:
					return r.ReadInt32();
				case 2:
					return r.ReadSingle();
				case 3:
					return r.ReadString();
				case 4:
					return r.ReadBytes(r.ReadInt32());
				default:
					return ReadVector(r);
			}
		}
	}
}
