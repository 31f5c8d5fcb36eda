/*
 * Starts the program through Program.Main on a thread of its own, or shows Welcome directly, to
 * check start-up auto-load, profile cycling in cbEdit, the wake-up packet and shutdown. Main is
 * not public, so Start finds it by reflection. Open polls Application.OpenForms for the first
 * visible form of the requested type. Each test that starts Main ends it with Application.Exit or
 * btExit and expects the thread to finish within 5000 ms.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using InTheHand.Net.Bluetooth;
using mirabyte.Mobile.TouchControls2;
using Microsoft.Win32;
using Xunit;
using static GRemote.Tests.Ui;

namespace GRemote.Tests
{
	public class WelcomeTests
	{
		/// <summary>
		/// Runs Program.Main on a thread of its own, as the program starts.
		/// </summary>
		static Thread Start()
		{
			MethodInfo main = typeof(GRemote).Assembly.GetType("GRemote.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
			Thread t = new Thread(() => main.Invoke(null, null));
			t.Start();
			return t;
		}

		static T Open<T>() where T : Form
		{
			T form = null;
			Assert.True(Until(() => (form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible)) != null));
			return form;
		}

		[Fact]
		public void StartWithAutoLoadConnectsStraightToTheDefaultProfile()
		{
			Run(delegate
			{
				using (FakePc pc = new FakePc("pw"))
				{
					Profiles(new object[] { "First", "10.9.9.9", "", "", 1 }, new object[] { "Desk", "127.0.0.1", "pw", "", 1 });
					// Default "1" selects Desk, the second profile, and AutoLoad "1" makes
					// start-up connect without a tap.
					Registry.CurrentUser.CreateSubKey("SOFTWARE\\GRemote").SetValue("Default", "1");
					Registry.CurrentUser.CreateSubKey("SOFTWARE\\GRemote").SetValue("AutoLoad", "1");
					Thread main = Start();
					Assert.NotNull(pc.Wait(FType.ConnectReq));
					GRemote g = Open<GRemote>();
					Assert.Equal(1, g.ProfileIdx);
					// Application.Exit runs on g's UI thread, so Main returns and Join succeeds.
					g.Invoke(new Action(Application.Exit));
					Assert.True(main.Join(5000));
				}
			});
		}

		[Fact]
		public void ProfilesCycleWithNamesCutAndWakeUpForAMac()
		{
			Run(delegate
			{
				Welcome empty = ShowWelcome();
				// No profiles are stored yet, so cbEdit shows its placeholder.
				Assert.Equal("- no profiles defined -", Get<Control>(empty, "cbEdit").Text);

				Profiles(new object[] { "Desk", "127.0.0.1", "", "", 1 },
					new object[] { "Living room PC", "00A0C6112233", "", "", 0 },
					new object[] { "Laptop", "10.0.0.7", "", "00:11:22:33:44:55", 1 });
				Welcome w = ShowWelcome();
				Control edit = Get<Control>(w, "cbEdit"), wol = Get<Control>(w, "wolButton");
				Assert.Equal("Desk (IP:127.0.0.1)", edit.Text);
				Assert.False(wol.Visible);
				Call(Get<Control>(w, "cbRight"), "OnClick", EventArgs.Empty);
				// The Bluetooth profile is shown with "BT:", and its text is cut with "...".
				Assert.Equal("Living room PC (BT:...", edit.Text);
				Call(Get<Control>(w, "cbRight"), "OnClick", EventArgs.Empty);
				// wolButton appears only for Laptop, the one profile with a MAC; one more cbRight
				// wraps to Desk, and cbLeft wraps back to Laptop.
				Assert.True(wol.Visible);
				Call(Get<Control>(w, "cbRight"), "OnClick", EventArgs.Empty);
				Assert.Equal("Desk (IP:127.0.0.1)", edit.Text);
				Call(Get<Control>(w, "cbLeft"), "OnClick", EventArgs.Empty);
				Assert.Equal("Laptop (IP:10.0.0.7)", edit.Text);

				// With no Default stored the first profile is the one selected.
				Registry.CurrentUser.CreateSubKey("SOFTWARE\\GRemote").DeleteValue("Default");
				Assert.Equal("Desk (IP:127.0.0.1)", Get<Control>(ShowWelcome(), "cbEdit").Text);
			});
		}

		[Fact]
		public void WakeUpSendsTheMagicPacketToTheProfilesAddress()
		{
			Run(delegate
			{
				// Binding loopback port 9 catches the packet sent to the profile's address.
				using (UdpClient pc = new UdpClient(new IPEndPoint(IPAddress.Loopback, 9)))
				{
					Profiles(new object[] { "Desk", "127.0.0.1", "", "00:11:22:33:44:5F", 1 });
					Welcome w = ShowWelcome();
					Call(Get<Control>(w, "wolButton"), "OnClick", EventArgs.Empty);
					IPEndPoint from = null;
					byte[] magic = pc.Receive(ref from);
					byte[] mac = { 0, 0x11, 0x22, 0x33, 0x44, 0x5F };
					// A Wake-on-LAN magic packet is six 0xFF bytes followed by the MAC repeated 16
					// times, 102 bytes in all.
					Assert.Equal(Enumerable.Repeat((byte)0xFF, 6).Concat(Enumerable.Repeat(mac, 16).SelectMany(m => m)), magic);
				}
			});
		}

		[Fact]
		public void ExitReleasesTheMasksAndMainRestoresTheRadio()
		{
			Environment.SetEnvironmentVariable("GREMOTE_BT", "00A0C6112233==Desk PC");
			try
			{
				Run(delegate
				{
					// The radio starts as Connectable and is switched to Discoverable on the UI
					// thread, and after exit Main must have set it back to Connectable.
					BluetoothRadio.PrimaryRadio.Mode = RadioMode.Connectable;
					Thread main = Start();
					Welcome w = Open<Welcome>();
					GRemote g = null;
					w.Invoke(new Action(delegate
					{
						BluetoothRadio.PrimaryRadio.Mode = RadioMode.Discoverable;
						g = w.gremote = new GRemote("127.0.0.1", "Desk", "", 1, false);
						SessionTests.Press(Get<Control>(w, "btExit"));
					}));
					Assert.True(main.Join(5000));
					Assert.Equal(RadioMode.Connectable, BluetoothRadio.PrimaryRadio.Mode);
					// Exit disposes the applet masks, so reading Width throws ArgumentException.
					Assert.Throws<ArgumentException>(() => g.Applets[0].Mask.Width);
				});
			}
			finally { Environment.SetEnvironmentVariable("GREMOTE_BT", null); }
		}
	}
}
