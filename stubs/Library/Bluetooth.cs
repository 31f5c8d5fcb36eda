// Stand-in for the 32feet.NET 3.x Bluetooth API (InTheHand.Net). This machine has no radio:
// the radio exists only when the environment variable GREMOTE_BT lists devices in range, as
// "ADDRESS=host:port=Name;..." (address in hex, where the device's GRemote service listens over
// TCP, empty when it has none), e.g. "00A0C6112233=127.0.0.1:5657=Desk PC;112233445566==Phone".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;

namespace InTheHand.Net
{
	public class BluetoothAddress
	{
		public readonly long Value;

		public BluetoothAddress(long address)
		{
			Value = address;
		}

		public override string ToString()
		{
			return Value.ToString("X12");
		}
	}

	public class BluetoothEndPoint
	{
		public readonly BluetoothAddress Address;
		public readonly Guid Service;

		public BluetoothEndPoint(BluetoothAddress address, Guid service)
		{
			Address = address;
			Service = service;
		}
	}
}

namespace InTheHand.Net.Bluetooth
{
	public enum RadioMode { PowerOff, Connectable, Discoverable }

	public enum Manufacturer { Unknown, Microsoft }

	public class BluetoothRadio
	{
		private static BluetoothRadio primary;

		public RadioMode Mode = RadioMode.Connectable;

		public Manufacturer SoftwareManufacturer
		{
			get { return Manufacturer.Microsoft; }
		}

		public static BluetoothRadio PrimaryRadio
		{
			get
			{
				if (primary == null && BluetoothDevices.InRange().Count > 0)
					primary = new BluetoothRadio();
				return primary;
			}
		}
	}

	static class BluetoothDevices
	{
		/// <summary>
		/// The devices GREMOTE_BT lists: address, service endpoint ("" for none) and name.
		/// </summary>
		public static List<string[]> InRange()
		{
			List<string[]> devices = new List<string[]>();
			string list = Environment.GetEnvironmentVariable("GREMOTE_BT");
			if (list == null)
				return devices;
			foreach (string device in list.Split(';'))
			{
				string[] parts = device.Split(new char[] { '=' }, 3);
				if (parts.Length == 3)
					devices.Add(parts);
			}
			return devices;
		}
	}
}

namespace InTheHand.Net.Sockets
{
	public class BluetoothDeviceInfo
	{
		public BluetoothAddress DeviceAddress;
		public string DeviceName;
	}

	public class BluetoothClient
	{
		private TcpClient client;
		private bool closed;

		/// <summary>
		/// Fails, as on a phone without a Bluetooth stack, when no device is in range.
		/// </summary>
		public BluetoothClient()
		{
			if (BluetoothDevices.InRange().Count == 0)
				throw new PlatformNotSupportedException("No Bluetooth radio");
		}

		public bool Connected
		{
			get { return client != null && client.Connected; }
		}

		public BluetoothDeviceInfo[] DiscoverDevices(int maxDevices)
		{
			List<BluetoothDeviceInfo> found = new List<BluetoothDeviceInfo>();
			foreach (string[] device in BluetoothDevices.InRange())
			{
				if (found.Count == maxDevices)
					break;
				BluetoothDeviceInfo info = new BluetoothDeviceInfo();
				info.DeviceAddress = new BluetoothAddress(long.Parse(device[0], System.Globalization.NumberStyles.HexNumber));
				info.DeviceName = device[2];
				found.Add(info);
			}
			return found.ToArray();
		}

		/// <summary>
		/// Reaches the device's service over TCP; fails for a device that is not in range or has
		/// no service, and once the client is closed.
		/// </summary>
		public void Connect(BluetoothEndPoint remoteEP)
		{
			if (closed)
				throw new ObjectDisposedException(GetType().FullName);
			foreach (string[] device in BluetoothDevices.InRange())
			{
				if (long.Parse(device[0], System.Globalization.NumberStyles.HexNumber) != remoteEP.Address.Value || device[1].Length == 0)
					continue;
				int colon = device[1].LastIndexOf(':');
				client = new TcpClient();
				client.Connect(device[1].Substring(0, colon), int.Parse(device[1].Substring(colon + 1)));
				return;
			}
			throw new SocketException((int)SocketError.HostNotFound);
		}

		public Stream GetStream()
		{
			return client.GetStream();
		}

		public void Close()
		{
			closed = true;
			if (client != null)
				client.Close();
		}
	}
}
