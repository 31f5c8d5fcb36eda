// Stand-in for the PC-side GRemote server, the host program the phone talks to. It listens on
// TCP 5656, UDP 5656 and UDP 9 (Wake-on-LAN) on all addresses, and with --bt-port N on TCP N for
// its Bluetooth service. It authenticates each connection with the program's own AuthUtils,
// answers keep-alives and searches, prints one line per frame received and per magic packet,
// and sends one frame per line read from standard input: a type name followed by byte values
// and/or quoted UTF-8 text, e.g. `SwitchToPanel 1` or `ExListEntry 1 "song.mp3"`.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace GRemote
{
	class Server
	{
		static string Name = Environment.MachineName;
		static string Password = "";
		static string Mac = "";
		static bool Auto;
		static List<Session> Sessions = new List<Session>();
		static UdpClient Udp;
		const int WOLPort = 9;

		static void Main(string[] args)
		{
			int btPort = 0;
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--name": Name = args[++i]; break;
					case "--password": Password = args[++i]; break;
					case "--mac": Mac = args[++i]; break;
					case "--auto": Auto = true; break;
					case "--bt-port": btPort = int.Parse(args[++i]); break;
					default:
						Console.Error.WriteLine("usage: GRemoteServer [--name N] [--password P] [--mac M] [--auto] [--bt-port N]");
						return;
				}
			}

			Udp = new UdpClient(new IPEndPoint(IPAddress.Any, 5656));
			Udp.EnableBroadcast = true;
			UdpClient wol = new UdpClient(new IPEndPoint(IPAddress.Any, WOLPort));
			StartThread(delegate { Accept(new TcpListener(IPAddress.Any, 5656), "tcp"); });
			if (btPort != 0)
				StartThread(delegate { Accept(new TcpListener(IPAddress.Any, btPort), "bt"); });
			StartThread(delegate { ReceiveUdp(); });
			StartThread(delegate { ReceiveWol(wol); });
			Console.WriteLine("listening as \"" + Name + "\"");

			string line;
			while ((line = Console.ReadLine()) != null)
			{
				byte[] frame;
				try
				{
					frame = ParseLine(line);
				}
				catch (Exception e)
				{
					Console.WriteLine("error: " + e.Message);
					continue;
				}
				if (frame == null)
					continue;
				lock (Sessions)
					foreach (Session s in Sessions)
						s.Send(frame);
			}
			// With standard input closed it goes on serving.
			Thread.Sleep(Timeout.Infinite);
		}

		static void StartThread(ThreadStart start)
		{
			Thread t = new Thread(start);
			t.IsBackground = true;
			t.Start();
		}

		/// <summary>
		/// "TypeName 1 2 \"text\"" gives the payload: the type byte, then the values and texts.
		/// </summary>
		public static byte[] ParseLine(string line)
		{
			List<byte> payload = new List<byte>();
			int i = 0;
			string word;
			while ((word = NextWord(line, ref i)) != null)
			{
				if (payload.Count == 0)
					payload.Add((byte)(FType)Enum.Parse(typeof(FType), word));
				else if (word.StartsWith("\""))
					payload.AddRange(Encoding.UTF8.GetBytes(word.Substring(1, word.Length - 2)));
				else
					payload.Add(byte.Parse(word));
			}
			return payload.Count == 0 ? null : payload.ToArray();
		}

		static string NextWord(string line, ref int i)
		{
			while (i < line.Length && line[i] == ' ')
				i++;
			if (i >= line.Length)
				return null;
			int start = i;
			if (line[i] == '"')
			{
				i = line.IndexOf('"', i + 1);
				if (i < 0)
					throw new FormatException("unterminated text");
				i++;
			}
			else
				while (i < line.Length && line[i] != ' ')
					i++;
			return line.Substring(start, i - start);
		}

		public static byte[] Frame(byte[] payload)
		{
			byte[] frame = new byte[payload.Length + 3];
			frame[0] = 0x66;
			frame[1] = 0x55;
			frame[2] = (byte)payload.Length;
			Array.Copy(payload, 0, frame, 3, payload.Length);
			return frame;
		}

		static void Accept(TcpListener listener, string transport)
		{
			listener.Start();
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				Console.WriteLine(transport + " connection from " + client.Client.RemoteEndPoint);
				TcpSession s = new TcpSession(client);
				StartThread(delegate { s.Run(); });
			}
		}

		static void ReceiveUdp()
		{
			UdpSession session = null;
			while (true)
			{
				IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
				byte[] data = Udp.Receive(ref from);
				if (data.Length == 0)
					continue;
				// Answers go to the phone's listening port, whatever port the query came from.
				IPEndPoint phone = new IPEndPoint(from.Address, 5656);

				if (data[0] == 0x66)
				{
					if (session != null)
						session.Receive(data, data.Length);
				}
				else if (data[0] == (byte)FType.EchoSearchQuery)
				{
					Console.WriteLine("EchoSearchQuery from " + from.Address);
					byte[] name = Encoding.ASCII.GetBytes(Mac.Length > 0 ? Name + "!" + Mac : Name);
					byte[] answer = new byte[name.Length + 1];
					answer[0] = (byte)(Auto ? FType.EchoSearchResAuto : FType.EchoSearchRes);
					name.CopyTo(answer, 1);
					Udp.Send(answer, answer.Length, phone);
				}
				else if (data[0] == (byte)FType.ConnectReq && Encoding.ASCII.GetString(data, 1, data.Length - 1) == Name)
				{
					Console.WriteLine("ConnectReq query from " + from.Address);
					if (session != null)
						session.Close();
					session = new UdpSession(phone);
					session.Send(new byte[] { (byte)FType.ConnectReq });
					session.Start();
				}
			}
		}

		static void ReceiveWol(UdpClient wol)
		{
			while (true)
			{
				IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
				byte[] data = wol.Receive(ref from);
				if (data.Length < 12)
					continue;
				Console.WriteLine("wol " + BitConverter.ToString(data, 6, 6).Replace('-', ':'));
			}
		}

		/// <summary>
		/// One phone connection: frame parsing, authentication and keep-alive answers.
		/// </summary>
		abstract class Session
		{
			private byte[] challenge = new byte[33];
			private List<byte> pending = new List<byte>();

			public abstract void SendRaw(byte[] frame);

			public abstract void Close();

			public void Send(byte[] payload)
			{
				try
				{
					SendRaw(Frame(payload));
				}
				catch (Exception e)
				{
					Console.WriteLine("send failed: " + e.Message);
				}
			}

			public void Start()
			{
				// The phone's screen comes up before a PC across a network answers.
				Thread.Sleep(500);
				lock (Sessions)
					Sessions.Add(this);
				challenge[0] = (byte)FType.AuthReq;
				using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
				{
					byte[] random = new byte[32];
					rng.GetBytes(random);
					random.CopyTo(challenge, 1);
				}
				Send(challenge);
			}

			public void Stop()
			{
				lock (Sessions)
					Sessions.Remove(this);
			}

			public void Receive(byte[] data, int len)
			{
				for (int i = 0; i < len; i++)
					pending.Add(data[i]);

				while (pending.Count >= 3)
				{
					if (pending[0] != 0x66 || pending[1] != 0x55)
					{
						pending.RemoveAt(0);
						continue;
					}
					int size = pending[2];
					if (pending.Count < size + 3)
						break;
					byte[] payload = pending.GetRange(3, size).ToArray();
					pending.RemoveRange(0, size + 3);
					if (size > 0)
						Handle(payload);
				}
			}

			private void Handle(byte[] payload)
			{
				string rest = payload.Length > 1 ? " " + BitConverter.ToString(payload, 1).Replace('-', ' ') : "";
				Console.WriteLine((FType)payload[0] + rest);

				if (payload[0] == 5)
					Send(new byte[] { 6 });
				else if (payload[0] == (byte)FType.AuthRes && payload.Length == 33)
				{
					byte[] expected = new AuthUtils().GenerateHashedPass(challenge, Password);
					bool ok = true;
					for (int i = 0; i < 32; i++)
						ok &= expected[i] == payload[i + 1];
					Send(new byte[] { (byte)(ok ? FType.AuthAck : FType.AuthRej) });
					Console.WriteLine(ok ? "password accepted" : "password rejected");
				}
			}
		}

		class TcpSession : Session
		{
			private TcpClient client;
			private Stream stream;

			public TcpSession(TcpClient client)
			{
				this.client = client;
				stream = client.GetStream();
			}

			public void Run()
			{
				Start();
				byte[] buffer = new byte[1024];
				try
				{
					int n;
					while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
						Receive(buffer, n);
				}
				catch (IOException) { }
				Stop();
				client.Close();
				Console.WriteLine("connection closed");
			}

			public override void SendRaw(byte[] frame)
			{
				stream.Write(frame, 0, frame.Length);
			}

			public override void Close()
			{
				client.Close();
			}
		}

		class UdpSession : Session
		{
			private IPEndPoint phone;

			public UdpSession(IPEndPoint phone)
			{
				this.phone = phone;
			}

			public override void SendRaw(byte[] frame)
			{
				Udp.Send(frame, frame.Length, phone);
			}

			public override void Close()
			{
				Stop();
			}
		}
	}
}
