/*
 * Wakes a PC with a Wake-on-LAN magic packet over UDP: getMacBytes parses the stored MAC, and
 * SendMagic builds the packet and sends it to the stored address, then to wider broadcasts derived
 * from it.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace GRemote
{
    class WOL
    {
        /// <summary>
        /// 9 is the discard port commonly used for Wake-on-LAN.
        /// </summary>
        public static int PORT = 9;

        private string mIP;
        private string mMAC;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ip">IP address of PC to wake up. Use "auto" for the general broadcast address.</param>
        /// <param name="mac">MAC address of PC to wake up.</param>
        public WOL(string ip, string mac)
        {
            mIP = ip;
            mMAC = mac;
        }

        /// <summary>
        /// Send a WOL magic packet
        /// </summary>
        public void SendMagic()
        {
            // Any failure, such as a null result from getMacBytes or an address without four
            // dotted parts, ends the method silently.
            try
            {
                byte[] macBytes = getMacBytes(mMAC);

                // Six 0xFF bytes, then the MAC 16 times: 6 + 16*6 = 102 bytes.
                byte[] bytes = new byte[6 + 16 * macBytes.Length];

                for (int i = 0; i < 6; i++)
                {
                    bytes[i] = 0xff;
                }

                for (int i = 6; i < bytes.Length; i += macBytes.Length)
                {
                    Array.Copy(macBytes, 0, bytes, i, macBytes.Length);
                }

                // This overwrites the field, so later calls also use the broadcast address.
                if (mIP == "auto")
                    mIP = "255.255.255.255";

                string[] parts = mIP.Split('.');
                for (int index = 4; index >= 0; index--)
                {
                    string ip = parts[0] + "." + parts[1] + "." + parts[2] + "." + parts[3];
                    IPAddress address = IPAddress.Parse(ip);
                    Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    IPEndPoint ep = new IPEndPoint(address, PORT);
                    s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
                    s.SendTo(bytes, ep);
                    s.Close();
                    if (index > 0)
                        parts[index - 1] = "255";
                }
            }
            catch {}
        }

        private static byte[] getMacBytes(string macStr)
        {
            byte[] bytes = new byte[6];
            string[] hex = macStr.Split(':');
            // Expects six colon-separated hex fields, e.g. "00:1A:2B:3C:4D:5E".
            if (hex.Length != 6)
            {
                return null;
            }
            try
            {
                for (int i = 0; i < 6; i++)
                {
                    bytes[i] = (byte)Convert.ToInt32(hex[i], 16);
                }
            }
            catch(Exception)
            {
                return null;
            }

            return bytes;
        }
    }
}
