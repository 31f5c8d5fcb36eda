/*
 * Frames and unframes application messages over UDP, TCP or an RFCOMM Bluetooth stream. Send
 * prefixes each payload with two header bytes and a length byte and writes it to the active
 * transport. SetEP first tears down the previous connection through Reset, then opens the chosen
 * transport. Incoming bytes from every transport reach OnMediaRecive, which rebuilds frames in
 * RecBuff across calls and hands each payload to OnRecive subscribers. If a partial frame is left
 * waiting, a cStoper timeout discards it.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using InTheHand.Net.Sockets;
using InTheHand.Net;
using InTheHand.Net.Bluetooth;

namespace GRemote {
    public class tGComm {
        private cStoper Timer;
        private TCPComm TCPComm;
        private UDPComm UDPComm;

        private String mAddress;
        private String mHostname;
        public tGCommTransport CommType;

        // Bluetooth
        BluetoothClient BTClient;
        /// <summary>
        /// First two bytes of every frame in both directions. The receiver resynchronises by
        /// scanning for this pair.
        /// </summary>
        private readonly byte GCOMM_HEADER1 = 0x66;
        private readonly byte GCOMM_HEADER2 = 0x55;
        public Guid BTService = new Guid("{71D47FA1-87B6-4629-AB78-52656d6f7465}");
        private BluetoothAddress BTAddress;
        private System.IO.Stream BTStream;
        private delegateGCommOnRecive mOnRecive;
        /// <summary>
        /// Holds bytes not yet consumed as whole frames; RecBytes counts how many are valid from
        /// index 0. This state is shared between OnMediaRecive, Timer_OnTimeout and Reset.
        /// </summary>
        byte[] RecBuff = new byte[1024];
        int RecBytes;
        private Thread BTThread;
        private bool BTListening;

        public event delegateGCommOnRecive OnRecive {
            add { mOnRecive += value; }
            remove { mOnRecive -= value; }
        }

        public tGComm() {
            Timer = new cStoper();
            Timer.OnTimeout += new delegateOnTimerCallback(Timer_OnTimeout);

            // Bluetooth reads raise this private event, so they go through the same frame parser
            // as the TCP and UDP handlers attached in SetEP.
            OnDataReceived += OnMediaRecive;
            mOnRecive = null;
            RecBytes = 0;
        }

        /// <summary>
        /// A frame is header1, header2, the length byte, then len payload bytes, for len+3 bytes in
        /// total. For example, a 4-byte payload becomes 7 bytes.
        /// </summary>
        public void Send(byte[] buff, int len) {
            byte[] p = new byte[1024];
            p[0] = GCOMM_HEADER1;
            p[1] = GCOMM_HEADER2;
            p[2] = ((byte)(len));
            Array.Copy(buff, 0, p, 3, len);
            
            switch (CommType) {
                case tGCommTransport.TCPIP:
                    // On TCPIP, a UDP link is used in preference to TCP when both objects exist.
                    if (UDPComm != null) {
                        UDPComm.Send(p, len + 3);
                    }
                    else if (TCPComm != null) {
                        TCPComm.Send(p, len + 3);
                    }
                    break;

                case tGCommTransport.Bluetooth:
                    try {
                        // Write failures on the Bluetooth stream are swallowed, so Send reports
                        // nothing to its caller.
                        BTStream.Write(p, 0, len + 3);
                    }
                    catch { }
                    break;
            }

        }

        public void Resume() {
            // Reconnects with the endpoint and transport saved by the last SetEP call.
            SetEP(mAddress, mHostname, CommType);
        }
        public tGCommErrors SetEP(String Address, String Hostname, tGCommTransport type) {
            // Reset nulls both IP transports. So each SetEP builds a new UDPComm or TCPComm and
            // wires its handler again.
            Reset();

            CommType = type;
            mHostname = Hostname;
            mAddress = Address;

            switch (type) {
                case tGCommTransport.TCPIP:
                    // With "auto", no peer address is known. UDP listening starts and a query is
                    // sent, and OnMediaRecive later fixes the endpoint from the reply.
                    if (Address == "auto") {
                        if (UDPComm == null) {
                            UDPComm = new UDPComm(Hostname);
                            UDPComm.OnDataReceived += OnMediaRecive;
                        }
                        UDPComm.StartListen();
                        UDPComm.SendQueryMessage();
                    }
                    else {
                        if (TCPComm == null) {
                            TCPComm = new TCPComm(Address);
                            TCPComm.OnDataReceived += OnMediaRecive;
                        }
                        TCPComm.StartListen();
                    }
                    break;

                case tGCommTransport.Bluetooth:
                    // Reset BT client
                    try {
                        if (BTClient != null && BTClient.Connected)
                            BTClient.Close();
                    }
                    catch { }

                    try {
                        if (BluetoothRadio.PrimaryRadio != null) {
                            if (BluetoothRadio.PrimaryRadio.SoftwareManufacturer == Manufacturer.Microsoft)
                                BluetoothRadio.PrimaryRadio.Mode = RadioMode.Connectable;
                        }

                        BTClient = new BluetoothClient();
                        // For Bluetooth, Address is read as a hexadecimal device address. A parse
                        // or connect failure falls into the catch below and returns BT_ERROR
                        // instead of throwing.
                        BTAddress = new BluetoothAddress(Int64.Parse(Address, System.Globalization.NumberStyles.HexNumber));

                        BTClient.Connect(new BluetoothEndPoint(BTAddress, BTService));
                        
                        BTStream = BTClient.GetStream();

                        // Create listen thread
                        BTThread = new Thread(new ThreadStart(BTReciveIdle));
                        // Set before Start so the reader loop does not exit at once.
                        BTListening = true;
                        BTThread.Start();
                    }
                    catch {
                        return tGCommErrors.BT_ERROR;
                    }
                    break;
            }

            return tGCommErrors.OK;
        }

        private event ReceivedHandler OnDataReceived;

        private void OnMediaRecive(Object sender, ReceivedEventArgs e) {
            Timer.Stop();
            // Input longer than the buffer is cut to 1024 bytes. If the new data will not fit
            // after the pending bytes, the pending bytes are dropped before appending.
            int len = Math.Min(e.Len, RecBuff.Length);
            if (len > RecBuff.Length - RecBytes)
                RecBytes = 0; // Pending bytes cannot form a frame with this data, drop them
            Array.Copy(e.Data, 0, RecBuff, RecBytes, len);
            RecBytes += len;
            int x = 0;

            // Scans for a header; each byte that does not start one is skipped. Example: buffer 66
            // 55 02 AA BB with RecBytes 5. At x=0 a header is found, 5-0 >= 2+3, so the two
            // payload bytes are delivered and x moves to 5.
            while (x < RecBytes - 3) {
                if (RecBuff[x] == GCOMM_HEADER1 && RecBuff[x + 1] == GCOMM_HEADER2 && RecBytes >= 4) {
                    if (RecBytes - x >= RecBuff[x + 2] + 3) {// Data complete
                        // Each delivered payload gets its own 255-byte array. Subscribers receive
                        // it with the real length from the frame's length byte.
                        byte[] NewBuff = new byte[255];
                        Array.Copy(RecBuff, x + 3, NewBuff, 0, RecBuff[x + 2]);

                        // Over UDP a payload starting with 38 is the discovery reply. Its sender's IP
                        // with port 5656 becomes the UDP endpoint, and it is not passed to OnRecive.
                        if (RecBuff[x + 3] == 38 && UDPComm != null) {
                            string[] s = e.RemoteHost.ToString().Split(':');
                            UDPComm.SetEP(new IPEndPoint(IPAddress.Parse(s[0]), 5656));
                        }
                        else if (mOnRecive != null) mOnRecive(NewBuff, RecBuff[x + 2]);

                        // Jumps past the whole frame, header and length byte included.
                        x = x + RecBuff[x + 2] + 3;
                    }
                    else
                        break; // Not all recived, wait for it until the timeout
                }
                else
                    x++;
            }

            // Moves any unconsumed tail, such as an incomplete frame or stray bytes, to the front
            // so the next call appends after it.
            if (RecBytes - x > 0) {
                Array.Copy(RecBuff, x, RecBuff, 0, RecBytes - x);
                RecBytes -= x;
            }
            else
                RecBytes = 0;
            
            // Pending byte in stream, setup timeout
            if (RecBytes > 0) {
                // Timer
                Timer.Start(2, 250);
            }
        }

        /// <summary>
        /// Runs on its own thread, so received data is parsed on this thread. Reading goes on until
        /// BTListening is cleared or the connection is lost (a read error or the end of the stream).
        /// </summary>
        private void BTReciveIdle() {
            int RecvBytes = 0;
            byte[] RecvData = new byte[1024];

            while (BTListening) {
                try {
                    // The same array is reused for every read; each event reports how many of its
                    // bytes are valid.
                    RecvBytes = BTStream.Read(RecvData, 0, RecvData.Length);
                }
                catch {
                    break;
                }

                if (RecvBytes == 0)
                    break;
                if (OnDataReceived != null)
                    OnDataReceived(null, new ReceivedEventArgs(null, RecvData, RecvBytes));
            }
        }

        private void Timer_OnTimeout() {
            // Fires when a partial frame waited too long. The leftovers are discarded so the next
            // header starts clean.
            Timer.Stop();
            RecBytes = 0;
        }

        public void Reset() {
            // Stopped first so a pending timeout cannot clear data that arrives on the new
            // connection.
            Timer.Stop();

            switch (CommType) {
                case tGCommTransport.Bluetooth:
                    if (BTClient != null)
                        BTClient.Close();
                    if (BTThread != null && BTListening) {
                        // The flag is cleared before Abort so the reader loop's condition also
                        // ends it.
                        BTListening = false;
                        BTThread.Abort();
                    }
                    break;
            }
            
            if (TCPComm != null) {
                TCPComm.StopListen();
                TCPComm = null;
            }
            if (UDPComm != null) {
                UDPComm.StopListen();
                UDPComm = null;
            }
            // Drops any partial frame left from the old connection.
            RecBytes = 0;
        }
    }
}
