/*
 * Exercises the Settings screen that Welcome's btSettings opens (welcome.profiles): adding
 * computers by hand or from a search, deleting checked ones, choosing the default and auto-load,
 * picking skins and showing About, then checks what reaches the registry and Welcome. OpenSettings
 * waits until the five-row menu is listed. TapRow turns a row index into a tap in the middle of a
 * 40-pixel row. ProfilesList shows the menu, the computers and the skins in turn, so RightIcon
 * reads a row's icon on whichever page is open. Tests that create sockets, folders or environment
 * variables undo them in finally.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using mirabyte.Mobile.TouchControls2;
using Microsoft.Win32;
using Xunit;
using static GRemote.Tests.Ui;

namespace GRemote.Tests
{
	public class SettingsTests
	{
		/// <summary>
		/// Welcome, then Settings, as the user opens it.
		/// </summary>
		static Profiles OpenSettings(out Welcome welcome)
		{
			welcome = ShowWelcome();
			SessionTests.Press(Get<Control>(welcome, "btSettings"));
			Profiles p = welcome.profiles;
			// Across these tests the five menu rows are: 0 add a computer, 1 the saved computers,
			// 2 the page with LoadChb, 3 skins and 4 About.
			Assert.True(Until(() => p.Visible && Get<TouchListBox>(p, "ProfilesList").Items.Count == 5));
			return p;
		}

		static TouchListBox List(Form f)
		{
			return Get<TouchListBox>(f, "ProfilesList");
		}

		static void TapRow(Form f, int row)
		{
			// Rows are 40 pixels high, so row 3, for example, is tapped at (20, 140), the middle
			// of that row.
			Tap(List(f), 20, row * 40 + 20);
		}

		static AlphaImage RightIcon(Form f, int row)
		{
			return Get<AlphaImage>(List(f).Items[row], "RightIcon");
		}

		static IPProfile OpenAddComputer(Profiles p)
		{
			TapRow(p, 0);
			// ipProfile is created when row 0 is tapped and goes back to null on Cancel, as the
			// next test checks.
			Assert.True(Until(() => p.ipProfile != null && p.ipProfile.Visible));
			return p.ipProfile;
		}

		[Fact]
		public void AddComputerByHandNeedsANameAndAnAddress()
		{
			Run(delegate
			{
				Welcome welcome;
				Profiles p = OpenSettings(out welcome);
				IPProfile add = OpenAddComputer(p);
				TextBox name = Get<TextBox>(add, "edName"), address = Get<TextBox>(add, "edIP");
				Control btAdd = Get<Control>(add, "btAdd");
				// The boxes start with placeholder texts, and btAdd stays disabled until both the
				// name and the address have been changed.
				Assert.Equal("(profile name)", name.Text);
				Assert.Equal("(address)", address.Text);
				Assert.Equal("(mac address)", Get<TextBox>(add, "edMac").Text);
				Assert.False(btAdd.Enabled);
				name.Text = "Desk";
				Assert.False(btAdd.Enabled);
				address.Text = "10.0.0.5";
				Assert.True(btAdd.Enabled);

				// Clearing the name afterwards leaves btAdd enabled, so the empty name is caught
				// only when Add is pressed, and it shows a message.
				name.Text = "";
				SessionTests.Press(btAdd);
				Assert.True(Until(() => Messages.Count > 0));
				Assert.Equal("Please enter profile name!!!", Messages[0]);
				// Cancel closes the form without adding a profile.
				SessionTests.Press(Get<Control>(add, "btCancel"));
				Assert.Null(p.ipProfile);
				Assert.Empty(Get<ArrayList>(p, "TabProfiles"));

				add = OpenAddComputer(p);
				Get<TextBox>(add, "edName").Text = "Desk";
				Get<TextBox>(add, "edIP").Text = "10.0.0.5";
				SessionTests.Press(Get<Control>(add, "btAdd"));
				// The new profile stores an empty Mac rather than the placeholder, has isIP 1 for
				// an address, and is the default because it is the only profile; the menu still
				// has its five rows.
				sProfile added = (sProfile)Get<ArrayList>(p, "TabProfiles")[0];
				Assert.Equal("Desk", added.Name);
				Assert.Equal("10.0.0.5", added.Address);
				Assert.Equal("", added.Mac);
				Assert.Equal(1, added.isIP);
				Assert.True(added.iSdefault);
				Assert.Equal(5, List(p).Items.Count);
			});
		}

		[Fact]
		public void FindListsAnsweringServersAndBluetoothServicesAndAddKeepsTheType()
		{
			// The middle entry has no endpoint, and it is the one missing from the four results
			// below.
			Environment.SetEnvironmentVariable("GREMOTE_BT", "00A0C6112233=127.0.0.1:5657=Desk BT;112233445566==Phone;00A0C6445566=127.0.0.1:5657=Laptop BT");
			// This listener on 5657 gives the two Bluetooth entries that have an endpoint a
			// service to reach.
			TcpListener service = new TcpListener(IPAddress.Loopback, 5657);
			service.Start();
			bool searching = true;
			// Until searching turns false, the thread sends both answers to UDP port 5656 every
			// 100 ms, so they arrive whenever the search starts listening.
			Thread answers = new Thread(delegate ()
			{
				using (UdpClient pc = new UdpClient())
					while (searching)
					{
						foreach (string answer in new[] { "\u0009PC1!00:11:22:33:44:55", "\u000AAutoPC" })
						{
							byte[] data = Encoding.ASCII.GetBytes(answer);
							pc.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, 5656));
						}
						Thread.Sleep(100);
					}
			});
			answers.Start();
			try
			{
				Run(delegate
				{
					Welcome welcome;
					Profiles p = OpenSettings(out welcome);
					IPProfile add = OpenAddComputer(p);
					// SearchList is read right after this call without waiting, so the search must
					// be finished when btSearch_Click returns.
					Call(add, "btSearch_Click", null, EventArgs.Empty);
					searching = false;
					ArrayList found = Get<ArrayList>(add, "SearchList");
					Assert.Equal(4, found.Count);
					Assert.Equal(4, List(add).Items.Count);
					Assert.Equal("Laptop BT", ((sProfile)found[3]).Name);
					sProfile pc = (sProfile)found[0], auto = (sProfile)found[1], bt = (sProfile)found[2];
					// The first answer becomes a profile at the sender's address, with the name
					// and MAC split at '!'; the second answer is listed with the address "auto".
					Assert.Equal(new[] { "127.0.0.1", "PC1", "00:11:22:33:44:55" }, new[] { pc.Address, pc.Name, pc.Mac });
					Assert.Equal(new[] { "auto", "AutoPC" }, new[] { auto.Address, auto.Name });
					Assert.Equal(new object[] { "00A0C6112233", "Desk BT", 0 }, new object[] { bt.Address, bt.Name, bt.isIP });

					// Tapping a found row copies it into edName and edIP, and Add keeps its isIP
					// of 0.
					TapRow(add, 2);
					Assert.Equal("Desk BT", Get<TextBox>(add, "edName").Text);
					Assert.Equal("00A0C6112233", Get<TextBox>(add, "edIP").Text);
					SessionTests.Press(Get<Control>(add, "btAdd"));
					Assert.Equal(0, ((sProfile)Get<ArrayList>(p, "TabProfiles")[0]).isIP);
				});
			}
			finally
			{
				// searching is also reset here, so the thread ends even if Run fails before the
				// search.
				searching = false;
				service.Stop();
				Environment.SetEnvironmentVariable("GREMOTE_BT", null);
			}
		}

		[Fact]
		public void DeleteRemovesTheCheckedComputersAndMovesTheDefault()
		{
			Run(delegate
			{
				object[][] computers = new object[8][];
				for (int i = 0; i < 8; i++)
					computers[i] = new object[] { "PC" + i, "10.0.0." + i, "", "", 1 };
				Profiles(computers);
				Welcome welcome;
				Profiles p = OpenSettings(out welcome);
				// The last-used session belongs to PC7 (ProfileIdx 7), which is among the rows
				// deleted below.
				welcome.gremote = new GRemote("10.0.0.7", "PC7", "", 1, false);
				welcome.gremote.ProfileIdx = 7;
				// Row 1 lists the eight computers, and each tap toggles a row's check: row 0 and
				// row 1 end checked, while row 2 is tapped twice and ends unchecked.
				TapRow(p, 1);
				Assert.Equal(8, List(p).Items.Count);
				TapRow(p, 0);
				TapRow(p, 2);
				TapRow(p, 2);
				TapRow(p, 1);

				// The list is longer than the screen: a drag brings its last row into view.
				Mouse(List(p), "Down", 20, 200);
				Mouse(List(p), "Move", 20, -200);
				Mouse(List(p), "Up", 20, -200);
				// After the drag, a tap 10 pixels above the list's bottom edge lands on the last
				// row, PC7.
				Tap(List(p), 20, List(p).Height - 10);
				AlphaImage check = Get<AlphaImage>(p, "CheckboxIcon"), uncheck = Get<AlphaImage>(p, "CheckboxUnIcon");
				Assert.Same(check, RightIcon(p, 0));
				Assert.Same(check, RightIcon(p, 1));
				Assert.Same(uncheck, RightIcon(p, 2));
				Assert.Same(check, RightIcon(p, 7));

				// btRight deletes the three checked rows, which leaves five; PC2 is now first and
				// becomes the default.
				SessionTests.Press(Get<Control>(p, "btRight"));
				ArrayList left = Get<ArrayList>(p, "TabProfiles");
				Assert.Equal(5, left.Count);
				Assert.Equal("PC2", ((sProfile)left[0]).Name);
				Assert.True(((sProfile)left[0]).iSdefault);
				Assert.Equal(5, List(p).Items.Count);

				// Welcome comes back, and is activated, without the profile last used.
				SessionTests.Press(Get<Control>(p, "btLeft"));
				Assert.True(Until(() => Form.ActiveForm == welcome));
				// OnActivated is called by hand so that Welcome reloads now; cbEdit shows PC2, the
				// new default, instead of the deleted PC7.
				Call(welcome, "OnActivated", EventArgs.Empty);
				Assert.Equal("PC2 (IP:10.0.0.2)", Get<Control>(welcome, "cbEdit").Text);
			});
		}

		[Fact]
		public void DefaultFollowsTheTapSaveKeepsItBackRestoresItAndAutoLoadIsSaved()
		{
			Run(delegate
			{
				Profiles(new object[] { "A", "10.0.0.1", "", "", 1 }, new object[] { "B", "10.0.0.2", "", "", 1 });
				Welcome welcome;
				Profiles p = OpenSettings(out welcome);
				// Row 2 opens the page with LoadChb, and tapping row 1 there, B, moves the default
				// icon from A to B.
				TapRow(p, 2);
				Assert.True(Get<Control>(p, "LoadChb").Visible);
				TapRow(p, 1);
				Assert.Null(RightIcon(p, 0));
				Assert.Same(Get<AlphaImage>(p, "DefaultIcon"), RightIcon(p, 1));
				// btLeft leaves without saving, so the stored default stays on A, the first
				// profile.
				SessionTests.Press(Get<Control>(p, "btLeft"));
				Assert.True(((sProfile)Get<ArrayList>(p, "TabProfiles")[0]).iSdefault);

				// The same choice is made again with LoadChb checked; btRight saves it and btLeft
				// writes Default and AutoLoad as "1".
				TapRow(p, 2);
				TapRow(p, 1);
				TouchCheckBox load = Get<TouchCheckBox>(p, "LoadChb");
				Call(load, "OnClick", EventArgs.Empty);
				Assert.True(load.Checked);
				SessionTests.Press(Get<Control>(p, "btRight"));
				SessionTests.Press(Get<Control>(p, "btLeft"));
				Assert.Equal("1", Reg("Default"));
				Assert.Equal("1", Reg("AutoLoad"));
			});
		}

		[Fact]
		public void SkinsAreListedPreviewedWithTheirFitAndApplied()
		{
			// The skin folders are created next to the program's assembly: VGA at 480x640 and
			// WQVGA at 240x400, each with 0.png and 0-mask.png, and NoPreview left empty.
			string skins = Path.Combine(Path.GetDirectoryName(typeof(GRemote).Assembly.Location), "skins");
			string[] made = { Path.Combine(skins, "VGA"), Path.Combine(skins, "WQVGA"), Path.Combine(skins, "NoPreview") };
			Size[] sizes = { new Size(480, 640), new Size(240, 400) };
			Directory.CreateDirectory(made[2]);
			for (int i = 0; i < 2; i++)
			{
				Directory.CreateDirectory(made[i]);
				using (Bitmap b = new Bitmap(sizes[i].Width, sizes[i].Height))
				{
					b.Save(Path.Combine(made[i], "0.png"));
					b.Save(Path.Combine(made[i], "0-mask.png"));
				}
			}
			try
			{
				Run(delegate
				{
					Welcome welcome;
					Profiles p = OpenSettings(out welcome);
					TapRow(p, 3);
					TouchListBox list = List(p);
					// The four skins are QVGA, already marked as the default, plus the three
					// folders created above; their order is not assumed, so each index is found by
					// name.
					Assert.Equal(4, list.Items.Count);
					int vga = -1, wqvga = -1, none = -1;
					for (int i = 0; i < 4; i++)
					{
						string name = Get<string>(list.Items[i], "Text");
						if (name == "QVGA")
						{
							Assert.Equal("Designed for QVGA devices (320x240)", Get<string>(list.Items[i], "SubText"));
							Assert.Same(Get<AlphaImage>(p, "DefaultIcon"), RightIcon(p, i));
						}
						if (name == "VGA") vga = i;
						if (name == "WQVGA") wqvga = i;
						if (name == "NoPreview") none = i;
					}
					Label info = Get<Label>(p, "labSkinInfo"), device = Get<Label>(p, "labThisDevice");

					// A skin without 0.png is previewed with no picture.
					TapRow(p, none);
					Assert.Null(Get<PictureBox>(p, "pbPreview").Image);
					SessionTests.Press(Get<Control>(p, "btLeft"));

					// The WQVGA preview keeps its 240x400 size and its info text turns red as
					// unsuited to this QVGA device, while VGA stays DimGray as workable.
					TapRow(p, wqvga);
					Assert.Equal(new Size(240, 400), Get<PictureBox>(p, "pbPreview").Image.Size);
					Assert.Equal("but device has a QVGA.", device.Text);
					Assert.Equal(Color.Red, info.ForeColor);
					SessionTests.Press(Get<Control>(p, "btLeft"));

					TapRow(p, vga);
					Assert.Equal("Designed for VGA display, but", info.Text);
					Assert.Equal("should work on this (QVGA) device.", device.Text);
					Assert.Equal(Color.DimGray, info.ForeColor);
					// btRight applies VGA and moves the default icon to it; the two btLeft presses
					// leave the preview and then Settings, which writes Skin.
					SessionTests.Press(Get<Control>(p, "btRight"));
					Assert.Same(Get<AlphaImage>(p, "DefaultIcon"), RightIcon(p, vga));
					SessionTests.Press(Get<Control>(p, "btLeft"));
					SessionTests.Press(Get<Control>(p, "btLeft"));
					Assert.Equal("VGA", Reg("Skin"));
				});
			}
			finally
			{
				foreach (string dir in made)
					Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void AboutShowsTheAboutPicture()
		{
			Run(delegate
			{
				Welcome welcome;
				Profiles p = OpenSettings(out welcome);
				// Row 4 shows About as a 480x640 picture in pbPreview, titled About, and btLeft
				// hides it again.
				TapRow(p, 4);
				PictureBox picture = Get<PictureBox>(p, "pbPreview");
				Assert.True(picture.Visible);
				Assert.Equal(new Size(480, 640), picture.Image.Size);
				Assert.Equal("About", Get<Control>(p, "Title").Text);
				SessionTests.Press(Get<Control>(p, "btLeft"));
				Assert.False(picture.Visible);
			});
		}

		[Fact]
		public void BackWritesTheRegistryAndWelcomeReloadsIt()
		{
			Run(delegate
			{
				Welcome welcome;
				Profiles p = OpenSettings(out welcome);
				IPProfile add = OpenAddComputer(p);
				Get<TextBox>(add, "edName").Text = "Desk";
				Get<TextBox>(add, "edIP").Text = "127.0.0.1";
				Get<TextBox>(add, "edMac").Text = "00:11:22:33:44:55";
				SessionTests.Press(Get<Control>(add, "btAdd"));
				SessionTests.Press(Get<Control>(p, "btLeft"));
				// A single btLeft from Settings writes the profile as index 0, with an empty
				// password, isIP 1, Default 0, AutoLoad 0 and the QVGA skin.
				Assert.Equal(new[] { "Desk", "127.0.0.1", "00:11:22:33:44:55", "", "1", "0", "0", "QVGA" },
					new[] { Reg("Name0"), Reg("IP0"), Reg("Mac0"), Reg("Password0"), Reg("isIP0"), Reg("Default"), Reg("AutoLoad"), Reg("Skin") });
				// Welcome drops its Profiles and reloads, showing the new profile and wolButton,
				// because the profile has a MAC.
				Assert.Null(welcome.profiles);
				Assert.Equal("Desk (IP:127.0.0.1)", Get<Control>(welcome, "cbEdit").Text);
				Assert.True(Get<Control>(welcome, "wolButton").Visible);
			});
		}
	}
}
