using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GRemote
{
    /// <summary>
    /// TCP connection to the computer on port 5656. Received chunks are raised on the read thread.
    /// </summary>
    public class TCPComm
    {
        private string Address;
        private Socket Socket;
        private Thread ReciveThread;
        public event ReceivedHandler OnDataReceived;

        public TCPComm(string address)
        {
            Address = address;
        }

        private void ReciveIdle()
        {
            byte[] buffer = new byte[1024];
            Socket socket = Socket;

            // A failed connect or read ends the thread; the session's own timeout reports it.
            try
            {
                socket.Connect(Address, 5656);
                while (true)
                {
                    int i = socket.Receive(buffer);
                    if (i <= 0)
                        break;
                    if (OnDataReceived != null)
                        OnDataReceived(null, new ReceivedEventArgs(socket.RemoteEndPoint, buffer, i));
                }
            }
            catch { }
        }

        public void StartListen()
        {
            if (ReciveThread == null)
            {
                Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                ReciveThread = new Thread(new ThreadStart(ReciveIdle));
                ReciveThread.Name = "TCPReciveThread";
                ReciveThread.IsBackground = true;
                ReciveThread.Start();
            }
        }

        public void StopListen()
        {
            if (Socket != null)
                Socket.Close();
            Socket = null;
            ReciveThread = null;
        }

        /// <summary>
        /// A failed write is dropped.
        /// </summary>
        public void Send(byte[] buff, int len)
        {
            try
            {
                Socket.Send(buff, len, SocketFlags.None);
            }
            catch { }
        }
    }
}
