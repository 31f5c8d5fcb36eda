/*
 * Opens a UDP socket on port 5656, listens on a background thread and raises OnDataReceived for
 * each datagram with the sender's endpoint. Send replies from that same socket once SetEP has
 * named the peer. The two broadcast methods each use their own short-lived socket aimed at port
 * 5656. StartListen must run before Send, because Send uses the socket StartListen creates.
 */
using System;
using System.Text;
using System.Threading;
using System.Net;
using System.Net.Sockets;

namespace GRemote
{
    public class UDPComm
    {
        private Socket Socket;
        private EndPoint RemoteEP;
        /// <summary>
        /// ReceiveFrom takes this by ref, so after each receive it holds the sender's address
        /// rather than the local bind address.
        /// </summary>
        private EndPoint LocalEP;
        private Thread ReciveThread;
        public IPAddress AddressIP;
        public string ServerName;
        public event ReceivedHandler OnDataReceived;

        /// <summary>
        /// Listens on any address, UDP port 5656.
        /// </summary>
        public UDPComm(string serverName)
        {
            ServerName = serverName;
            AddressIP = IPAddress.Any;
        }

        public void SetEP(IPEndPoint ep)
        {
            RemoteEP = ep;
        }

        /// <summary>
        /// Sends from the listening socket to the endpoint given by SetEP; nothing goes out before.
        /// </summary>
        public void Send(byte[] buff, int len)
        {
            try
            {
                if (RemoteEP != null)
                    Socket.SendTo(buff, len, SocketFlags.None, RemoteEP);
            }
            catch { }
        }

        private void ReciveIdle()
        {
            // One buffer serves every datagram, and handlers get it together with the byte count,
            // so they must copy the data before the next receive overwrites it.
            byte[] buffer = new byte[1024];

            while (true)
            {
                // Blocks until a datagram arrives.
                int i = this.Socket.ReceiveFrom(buffer, ref LocalEP);
                if (OnDataReceived != null)
                    OnDataReceived(null, new ReceivedEventArgs(LocalEP, buffer, i));
            }
        }

        public void StartListen()
        {
            // A second call while listening does nothing; after StopListen clears the thread, a
            // new call binds a fresh socket.
            if (ReciveThread == null)
            {
                // Bound before this returns, so a reply to what the caller sends next is not missed.
                LocalEP = new IPEndPoint(AddressIP, 5656);

                Socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                Socket.Bind(LocalEP);

                ReciveThread = new Thread(new ThreadStart(ReciveIdle));
                ReciveThread.Name = "UDPReciveThread";
                ReciveThread.IsBackground = true;
                ReciveThread.Start();
            }
        }

        public void StopListen()
        {
            if (ReciveThread != null)
                ReciveThread.Abort();
            if (Socket != null)
                Socket.Close();
            // The Socket field keeps the closed socket, so a Send after this throws and the empty
            // catch swallows it.
            ReciveThread = null;
        }

        public static byte[] StrToByteArray(string str)
        {
            ASCIIEncoding asc = new ASCIIEncoding();
            return asc.GetBytes(str);
        }

        public void SendBroadcastMessage()
        {
            Socket socket = null;
            try
            {
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                IPEndPoint ep = new IPEndPoint(IPAddress.Broadcast, 5656);
                // Without this option the socket refuses to send to the broadcast address.
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);

                // The search query is one byte, the EchoSearchQuery code.
                byte[] sendbytes = new byte[1];
                sendbytes[0] = Convert.ToByte(FType.EchoSearchQuery);
                socket.SendTo(sendbytes, ep);
            }
            catch {
            }
            finally {
                if (socket != null)
                    socket.Close();
            }
        }

        public void SendQueryMessage()
        {
            Socket socket = null;
            try
            {
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                IPEndPoint ep = new IPEndPoint(IPAddress.Broadcast, 5656);
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);

                byte[] sendbytes = new byte[255];
                sendbytes[0] = Convert.ToByte(FType.ConnectReq);
                // The frame is the ConnectReq code followed by the ASCII name, one byte per
                // character, so a 10-character name sends 11 bytes. A name over 254 characters
                // overflows the array, and nothing is sent.
                Array.Copy(StrToByteArray(ServerName), 0, sendbytes, 1, ServerName.Length);
                socket.SendTo(sendbytes, ServerName.Length + 1, SocketFlags.None, ep);
            }
            catch{
            }
            finally {
                if (socket != null)
                    socket.Close();
            }
        }
    }
}
