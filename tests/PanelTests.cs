/*
 * Drives a connected phone form panel by panel on the shipped skin. Session gives each test a
 * fresh FakePc with an empty password and a GRemote that SessionTests.Connect has connected. PC
 * frames go out through pc.Send, and touches, keys and clicks are fed straight into the program's
 * protected handlers. Results are checked on the frames pc.Wait catches or on the form's private
 * fields. Because Wait returns the first frame of a type, an assertion on it also shows that no
 * earlier frame of that type was sent.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using mirabyte.Mobile.TouchControls2;
using Xunit;
using static GRemote.Tests.Ui;

namespace GRemote.Tests
{
	/// <summary>
	/// A connected session on the shipped skin (panel 0: touchpad red, scroll green; panel 1
	/// the player, 2 the explorer, 3 landscape).
	/// </summary>
	public class PanelTests
	{
		static void Session(Action<FakePc, GRemote, PictureBox> test)
		{
			Run(delegate
			{
				using (FakePc pc = new FakePc(""))
				{
					GRemote g = SessionTests.Connect(pc);
					// The background picture box takes every touch on the panels.
					test(pc, g, Get<PictureBox>(g, "bg"));
				}
			});
		}

		static void Switch(FakePc pc, GRemote g, byte panel)
		{
			pc.Send((byte)FType.SwitchToPanel, panel);
			// The wait for ActivePanel keeps later steps from racing the switch.
			Assert.True(Until(() => Get<int>(g, "ActivePanel") == panel));
		}

		[Fact]
		public void PanelsSwitchGoBackAndRotateForLandscape()
		{
			Session(delegate (FakePc pc, GRemote g, PictureBox bg)
			{
				Switch(pc, g, 1);
				// Entering the player sends ExListSwitchPlayer with 0; the explorer test expects
				// 1.
				Assert.Equal(new byte[] { (byte)FType.ExListSwitchPlayer, 0 }, pc.Wait(FType.ExListSwitchPlayer));
				// Panel 4 is not among the shipped skin's panels; going back later lands on 1 and
				// then 0, never 4.
				pc.Send((byte)FType.SwitchToPanel, 4);
				pc.Send((byte)FType.KeyboardMode, 0);
				Switch(pc, g, 3);
				// Landscape panel 3 turns the form to 270 and swaps the 240x320 size.
				Assert.Equal(270, Get<int>(g, "Orientation"));
				Assert.Equal(new Size(320, 240), g.Size);

				pc.Send((byte)FType.SwitchToPrevApplet);
				Assert.True(Until(() => Get<int>(g, "ActivePanel") == 1));
				Assert.Equal(new Size(240, 320), g.Size);
				pc.Send((byte)FType.SwitchToPrevApplet);
				Assert.True(Until(() => Get<int>(g, "ActivePanel") == 0));
				Assert.False(Get<Control>(g, "ExList").Visible);

				// Touches still land on the mask after the screen came back.
				Mouse(bg, "Down", 50, 50);
				Assert.Equal(new byte[] { (byte)FType.AnyMouseDown, 0, 255, 0, 0 }, pc.Wait(FType.AnyMouseDown));
			});
		}

		[Fact]
		public void MaskColoursAreSentWhiteIsNotAndOutsideTheMaskIsAnError()
		{
			Session(delegate (FakePc pc, GRemote g, PictureBox bg)
			{
				// A touch at (3,3) is expected to send nothing, so the first AnyMouseDown caught
				// is the one at (100,230).
				Mouse(bg, "Down", 3, 3);
				Mouse(bg, "Up", 3, 3);
				Mouse(bg, "Down", 100, 230);
				Assert.Equal(new byte[] { (byte)FType.AnyMouseDown, 0, 255, 255, 0 }, pc.Wait(FType.AnyMouseDown));
				// The press alone sends no release.
				Assert.False(pc.Has(FType.AnyMouseUp));
				Mouse(bg, "Up", 100, 230);
				Assert.Equal(new byte[] { (byte)FType.AnyMouseUp, 0, 255, 255, 0 }, pc.Wait(FType.AnyMouseUp));

				// x 250 is past the 240-pixel-wide portrait form, so it is outside the mask.
				Mouse(bg, "Down", 250, 50);
				Assert.True(Until(() => Messages.Count > 0));
				Assert.Equal("This skin is not for this device!", Messages[0]);
			});
		}

		[Fact]
		public void TouchpadMovesRelativeThenAbsoluteAndClicks()
		{
			Session(delegate (FakePc pc, GRemote g, PictureBox bg)
			{
				// The trailing bytes set the touchpad's mask colour; the pump lets the frame
				// arrive before touching.
				pc.Send((byte)FType.TouchPadEn, 0, 255, 0, 0, 0);
				Pump(200);
				Mouse(bg, "Down", 50, 50);
				Assert.NotNull(pc.Wait(FType.StartFrameCnt));
				Mouse(bg, "Move", 70, 40);
				byte[] move = pc.Wait(FType.MouseMove);
				// The moved bytes are 128 plus the movement: 128+20 for x going from 50 to 70, and
				// 128-10 for y going from 50 to 40.
				Assert.Equal(new byte[] { 148, 118 }, move.Skip(1).Take(2));
				Mouse(bg, "Up", 70, 40);
				// A release on the touchpad sends a two-byte MouseClick.
				Assert.Equal(2, pc.Wait(FType.MouseClick).Length);

				// IbmTP 1 switches to absolute moves, sent as mRawMoveXY.
				pc.Send((byte)FType.IbmTP, 1);
				Pump(200);
				Mouse(bg, "Down", 50, 50);
				Mouse(bg, "Move", 200, 30);
				Assert.Equal(new byte[] { (byte)FType.mRawMoveXY, 248, 108 }, pc.Wait(FType.mRawMoveXY).Take(3));
			});
		}

		[Fact]
		public void ScrollSendsAStepPer25PixelsAfter50()
		{
			Session(delegate (FakePc pc, GRemote g, PictureBox bg)
			{
				pc.Send((byte)FType.ScrollEn, 0, 0, 255, 0, 0);
				Pump(200);
				Mouse(bg, "Down", 215, 150);
				Mouse(bg, "Move", 215, 110);
				Mouse(bg, "Move", 215, 90);
				// The drag goes 40 pixels and then 60 pixels up from 150 before the first step is
				// expected; dragging back down past the start gives a step with a value on the
				// other side of 128.
				Assert.Equal(new byte[] { (byte)FType.AnyMouseScroll, 130 }, pc.Wait(FType.AnyMouseScroll));
				Mouse(bg, "Move", 215, 150);
				Assert.Equal(new byte[] { (byte)FType.AnyMouseScroll, 126 }, pc.Wait(FType.AnyMouseScroll));
			});
		}

		[Fact]
		public void KeyboardSendsTextKeysAndEnter()
		{
			Session(delegate (FakePc pc, GRemote g, PictureBox bg)
			{
				TextBox kh = Get<TextBox>(g, "kh");
				// Setting Text sends the typed text as UTF-8: 104 for h, then 0xC3 0xA9 for é, and
				// the box is cleared afterwards.
				kh.Text = "hé";
				Assert.Equal(new byte[] { (byte)FType.ActiveKeyboardListener, 104, 0xC3, 0xA9 }, pc.Wait(FType.ActiveKeyboardListener));
				Assert.Equal("", kh.Text);

				// A plain A press is expected to send nothing, so the first KeyboardPress caught
				// is Left with Shift, whose key code is 37.
				Call(kh, "OnKeyDown", new KeyEventArgs(Keys.A));
				Call(kh, "OnKeyDown", new KeyEventArgs(Keys.Left | Keys.Shift));
				Assert.Equal(new byte[] { (byte)FType.KeyboardPress, 37, 0, 0, 1, 0 }, pc.Wait(FType.KeyboardPress));
				Call(kh, "OnKeyUp", new KeyEventArgs(Keys.Left | Keys.Shift));
				Assert.Equal(new byte[] { (byte)FType.KeyboardRelease, 37, 0, 0, 1, 0 }, pc.Wait(FType.KeyboardRelease));
				// Enter arrives as a KeyPress of '\r' and goes out as KeyboardAuto 13.
				Call(kh, "OnKeyPress", new KeyPressEventArgs('\r'));
				Assert.Equal(new byte[] { (byte)FType.KeyboardAuto, 13, 0 }, pc.Wait(FType.KeyboardAuto));

				pc.Send((byte)FType.OpenSipKeyboard);
				Assert.True(Until(() => Get<Microsoft.WindowsCE.Forms.InputPanel>(g, "SIP").Enabled));
			});
		}

		[Fact]
		public void TiltSendsTheSensorVectorAsMouseOrRace()
		{
			string file = Path.GetTempFileName();
			File.WriteAllText(file, "0.5 -0.2 1.0");
			// The sensor vector is read from the file this variable names; the finally block
			// clears it and deletes the file.
			Environment.SetEnvironmentVariable("GREMOTE_GSENSOR", file);
			try
			{
				Session(delegate (FakePc pc, GRemote g, PictureBox bg)
				{
					Mouse(bg, "Down", 3, 3);
					// A touch at (3,3) sends the current vector as GMouseBase.
					Assert.Equal(new byte[] { (byte)FType.GMouseBase, 133, 126, 138 }, pc.Wait(FType.GMouseBase));
					pc.Send((byte)FType.GMouseEn, 1);
					Assert.Equal(new byte[] { (byte)FType.MouseMove, 133, 126, 138 }, pc.Wait(FType.MouseMove));
					File.WriteAllText(file, "0 0 0");
					// Wait gives null on timeout, and the fallback's byte 1 of 0 keeps Until
					// polling until a move reports 128 for the zero vector.
					Assert.True(Until(() => (pc.Wait(FType.MouseMove) ?? new byte[2])[1] == 128));
					pc.Send((byte)FType.GRaceEn, 1);
					Assert.Equal(new byte[] { (byte)FType.GRaceXYZ, 128, 128, 128 }, pc.Wait(FType.GRaceXYZ));
					pc.Clear();
					// Once race mode is on, no MouseMove is expected during the 300 ms pump.
					Pump(300);
					Assert.False(pc.Has(FType.MouseMove));
				});
			}
			finally
			{
				Environment.SetEnvironmentVariable("GREMOTE_GSENSOR", null);
				File.Delete(file);
			}
		}

		[Fact]
		public void TwoFingersSendTheirDistanceAsPinch()
		{
			Session(delegate (FakePc pc, GRemote g, PictureBox bg)
			{
				// The middle and right buttons stand for two fingers; moving the second one
				// changes their distance.
				Mouse(bg, "Down", 50, 50, MouseButtons.Middle);
				Mouse(bg, "Down", 150, 50, MouseButtons.Right);
				Mouse(bg, "Move", 150, 150, MouseButtons.Right);
				Assert.Equal(new byte[] { (byte)FType.URawScale, 18 }, pc.Wait(FType.URawScale));
				Mouse(bg, "Up", 150, 150, MouseButtons.Right);
				// Lifting a finger sends a scale of 0.
				Assert.Equal(new byte[] { (byte)FType.URawScale, 0 }, pc.Wait(FType.URawScale));
			});
		}

		[Fact]
		public void PlayerListsNumberedTracksAndRollsTheTitle()
		{
			Session(delegate (FakePc pc, GRemote g, PictureBox bg)
			{
				Switch(pc, g, 1);
				TouchListBox list = Get<TouchListBox>(g, "ExList");
				TouchTitleBar title = Get<TouchTitleBar>(g, "ExListTitle");
				// A list is sent as Begin, entries and End, and each Begin and entry is
				// acknowledged before the next is sent.
				pc.Send((byte)FType.ExListBegin, 1, 2);
				Assert.NotNull(pc.Wait(FType.ExListAck));
				pc.Send(new byte[] { (byte)FType.ExListEntry, 0 }.Concat(System.Text.Encoding.UTF8.GetBytes("Song")).ToArray());
				Assert.NotNull(pc.Wait(FType.ExListAck));
				pc.Send((byte)FType.ExListEnd);
				Assert.True(Until(() => list.Items.Count == 1 && title.TitleText == ""));
				// Entry 0 of this list is expected to show as "3. Song".
				Assert.Equal("3. Song", Get<string>(list.Items[0], "Text"));

				pc.Send(new byte[] { (byte)FType.ExListTitle }.Concat(System.Text.Encoding.UTF8.GetBytes("Track")).ToArray());
				// 5 and 185 seconds show as 00:05 and 03:05.
				pc.Send((byte)FType.ExListEntryPos, 5, 0, 185, 0);
				// The rolling title is "Track 00:05/03:05 *** " moved left by one character.
				Assert.True(Until(() => title.TitleText == "rack 00:05/03:05 *** T", 3000));
				pc.Send(new byte[] { (byte)FType.ExListTitle }.Concat(System.Text.Encoding.UTF8.GetBytes("Paused")).ToArray());
				// A new title replaces the old one in the roll, checked here also one character
				// in.
				Assert.True(Until(() => title.TitleText.Contains("Paused - Tap here to play *** ".Substring(1)), 3000));
			});
		}

		[Fact]
		public void ExplorerListsFoldersAndFilesAndSendsTapsSwipesAndTitleClicks()
		{
			Session(delegate (FakePc pc, GRemote g, PictureBox bg)
			{
				Switch(pc, g, 2);
				Assert.Equal(new byte[] { (byte)FType.ExListSwitchPlayer, 1 }, pc.Wait(FType.ExListSwitchPlayer));
				TouchListBox list = Get<TouchListBox>(g, "ExList");
				TouchTitleBar title = Get<TouchTitleBar>(g, "ExListTitle");
				pc.Send((byte)FType.ExListBegin, 0, 0);
				string[] names = { "\u0001Music", "\u0002a.mp3", "\u0002b.AVI", "\u0002c.txt" };
				foreach (string name in names)
					pc.Send(new byte[] { (byte)FType.ExListEntry }.Concat(System.Text.Encoding.UTF8.GetBytes(name)).ToArray());
				pc.Send((byte)FType.ExListEnd);
				Assert.True(Until(() => list.Items.Count == 4 && title.TitleText == "Explorer"));
				Assert.Equal("[Music]", Get<string>(list.Items[0], "Text"));
				string[] icons = { "FolderIcon", "SoundIcon", "VideoIcon", "FileIcon" };
				for (int i = 0; i < 4; i++)
					Assert.Same(Get<AlphaImage>(g, icons[i]), Get<AlphaImage>(list.Items[i], "Icon"));

				// This tap falls on the second entry, index 1: the first tap only requests it, and
				// the second selects it.
				Tap(list, 20, 60);
				Assert.Equal(new byte[] { (byte)FType.ExListRequest, 1 }, pc.Wait(FType.ExListRequest));
				Assert.False(pc.Has(FType.ExListSelect));
				Tap(list, 20, 60);
				Assert.Equal(new byte[] { (byte)FType.ExListSelect, 1 }, pc.Wait(FType.ExListSelect));

				Mouse(list, "Down", 10, 30);
				Mouse(list, "Up", 150, 40);
				Assert.NotNull(pc.Wait(FType.ExListLeftSwipe));
				Mouse(list, "Down", 150, 30);
				Mouse(list, "Up", 10, 40);
				Assert.NotNull(pc.Wait(FType.ExListRightSwipe));
				// A swipe sends no ExListRequest even though it starts on an entry.
				Assert.False(pc.Has(FType.ExListRequest));

				Call(title, "OnClick", EventArgs.Empty);
				Assert.NotNull(pc.Wait(FType.ExListSingleClick));
				Call(title, "OnDoubleClick", EventArgs.Empty);
				Assert.NotNull(pc.Wait(FType.ExListDoubleClick));

				pc.Send(new byte[] { (byte)FType.ExListExplorerTitle, 1 }.Concat(System.Text.Encoding.UTF8.GetBytes("C:\\")).ToArray());
				Assert.True(Until(() => title.TitleText == "C:\\"));
				// The folder title reverts to "Explorer" within three seconds.
				Assert.True(Until(() => title.TitleText == "Explorer", 3000));

				pc.Send((byte)FType.ExListExplorerNoFavs);
				Assert.True(Until(() => Messages.Count > 0));
				Assert.Equal("No favourite folders defined.", Messages[0]);
			});
		}
	}
}
