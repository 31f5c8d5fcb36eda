/*
 * Drives a GRemote session as a user would, through the Welcome form, covering connect,
 * authentication, keep-alive, timeout, Bluetooth and disconnect, against a FakePc on the loopback
 * address or against raw UDP sockets. Connect needs Welcome to be in front before it taps, checks
 * the exact ConnectReq bytes, and then clears pc's frames, so a test's later waits see only frames
 * sent after the session started. Press is also used by the other test classes to tap touch
 * buttons. Tests that set GREMOTE_BT put it back to null in a finally block.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using mirabyte.Mobile.TouchControls2;
using Xunit;
using static GRemote.Tests.Ui;

namespace GRemote.Tests
{
	public class SessionTests
	{
		/// <summary>
		/// Connects the selected profile from Welcome as a user does, once Welcome is in front, and
		/// waits for the init frame that follows AuthAck.
		/// </summary>
		internal static GRemote Connect(FakePc pc, Welcome welcome)
		{
			WaitInFront(welcome);
			Call(welcome, "goButton_Click", welcome, EventArgs.Empty);
			GRemote g = Get<GRemote>(welcome, "gremote");
			// The connect request must carry exactly these bytes, and a mismatch fails here before
			// the session is awaited.
			Assert.Equal(new byte[] { (byte)FType.ConnectReq, 1, 5, 5, 112 }, pc.Wait(FType.ConnectReq));
			Assert.True(Until(() => Get<bool>(g, "isActive")));
			// Clearing drops the handshake frames, so the caller's next pc.Wait matches only
			// frames sent after Connect returns.
			pc.Clear();
			return g;
		}

		/// <summary>
		/// Waits, as a user would before tapping, until Welcome is active for Mono and the X server.
		/// </summary>
		static void WaitInFront(Welcome welcome)
		{
			Assert.True(Until(() => Get<bool>(welcome, "is_active") && Form.ActiveForm == welcome));
		}

		internal static GRemote Connect(FakePc pc)
		{
			// The values are name, address, password, MAC and isIP, the order SettingsTests reads
			// back from the registry; isIP 1 marks an address profile.
			Profiles(new object[] { "Desk", "127.0.0.1", pc.Password, "", 1 });
			return Connect(pc, ShowWelcome());
		}

		internal static void Press(Control c)
		{
			// A down followed by an up at (5, 5) in the control's own coordinates gives a touch
			// button a whole tap.
			Mouse(c, "Down", 5, 5);
			Mouse(c, "Up", 5, 5);
		}

		[Fact]
		public void ConnectAuthenticatesThenLosesTheServerOnlyWhenKeepAlivesGoUnanswered()
		{
			Run(delegate
			{
				using (FakePc pc = new FakePc("secret"))
				{
					GRemote g = Connect(pc);
					// A frame of type 5 arriving within 3000 ms shows that the session sends
					// traffic on its own once connected.
					Assert.NotNull(pc.Wait((FType)5, 3000));

					// Answered keep-alives restart the count, well before the limit is reached.
					g.CommTimer.CoutFromStart = 200;
					// CoutFromStart is set by hand, so seeing it fall below 200 proves an answer
					// reset it.
					Assert.True(Until(() => g.CommTimer.CoutFromStart < 200));
					Assert.Empty(Messages);

					// With answers off, Pump(1500) keeps the UI loop running while frames go
					// unanswered; pushing the count to 290 then ends the session with the
					// lost-connection message and hides g.
					pc.AnswerKeepAlive = false;
					Pump(1500);
					g.CommTimer.CoutFromStart = 290;
					Assert.True(Until(() => Messages.Count > 0));
					Assert.Equal("Lost connection to server!!!", Messages[0]);
					Assert.False(g.Visible);
				}
			});
		}

		[Fact]
		public void ConnectCountsDownAndTimesOutOrIsCancelled()
		{
			Run(delegate
			{
				// No FakePc listens here, so nothing answers and the wait button counts down.
				Profiles(new object[] { "Nobody", "127.0.0.1", "", "", 1 });
				Welcome welcome = ShowWelcome();
				Call(welcome, "goButton_Click", welcome, EventArgs.Empty);
				GRemote g = Get<GRemote>(welcome, "gremote");
				TouchPictureButton wait = Get<TouchPictureButton>(g, "btPleaseWait");
				Assert.True(Until(() => wait.Text == "Connecting (14)... (tap to cancel)", 3000));

				// Setting CoutFromStart to 290 skips the rest of the countdown, so the timeout
				// message appears without waiting for it.
				g.CommTimer.CoutFromStart = 290;
				Assert.True(Until(() => Messages.Count > 0));
				Assert.Equal("Connection timeout!!!", Messages[0]);
				Assert.True(welcome.Visible);

				// The second attempt reuses g; tapping the wait button while the session is active
				// cancels it back to Welcome.
				Call(welcome, "goButton_Click", welcome, EventArgs.Empty);
				Assert.True(Until(() => Get<bool>(g, "isActive")));
				Call(wait, "OnClick", EventArgs.Empty);
				Assert.False(g.Visible);
				Assert.True(welcome.Visible);
			});
		}

		[Fact]
		public void WrongPasswordAsksForItThenCancelOrOkWithTheRightOne()
		{
			Run(delegate
			{
				using (FakePc pc = new FakePc("secret"))
				{
					// The stored password differs from pc's "secret", so the server refuses it and
					// GRemote shows edPassword.
					Profiles(new object[] { "Desk", "127.0.0.1", "wrong", "", 1 });
					Welcome welcome = ShowWelcome();
					Call(welcome, "goButton_Click", welcome, EventArgs.Empty);
					GRemote g = Get<GRemote>(welcome, "gremote");
					TextBox password = Get<TextBox>(g, "edPassword");
					Assert.True(Until(() => password.Visible));

					Call(Get<Control>(g, "btCancel"), "OnClick", EventArgs.Empty);
					Assert.True(welcome.Visible);
					Assert.False(g.Visible);
					WaitInFront(welcome);

					// Clearing drops the refused request, so the Wait below matches only the
					// request made with the corrected password.
					pc.Clear();
					Call(welcome, "goButton_Click", welcome, EventArgs.Empty);
					Assert.True(Until(() => password.Visible));
					password.Text = "secret";
					Call(Get<Control>(g, "btOK"), "OnClick", EventArgs.Empty);
					// After OK the typed password is stored as Password0 and a new ConnectReq
					// reaches pc.
					Assert.Equal("secret", Reg("Password0"));
					Assert.NotNull(pc.Wait(FType.ConnectReq));
				}
			});
		}

		[Fact]
		public void AutoAddressRunsTheSessionOverUdpToWhoAnswersTheQuery()
		{
			Run(delegate
			{
				tGComm comm = new tGComm();
				byte[] got = null;
				comm.OnRecive += (buff, len) => got = new byte[] { buff[0], (byte)len };
				// With the address "auto", whoever answers on UDP port 5656 becomes the remote
				// endpoint.
				comm.SetEP("auto", "Desk", tGCommTransport.TCPIP);
				try
				{
					using (UdpClient pc = new UdpClient())
					{
						Thread.Sleep(200);
						byte[] reply = { 0x66, 0x55, 1, 38 };
						pc.Send(reply, reply.Length, new IPEndPoint(IPAddress.Loopback, 5656));
						Assert.True(Until(() => Get<object>(Get<object>(comm, "UDPComm"), "RemoteEP") != null));
						// Finding the endpoint does not raise OnRecive, so got is still null.
						Assert.Null(got);

						// The endpoint is the answerer's address at port 5656, here this very socket.
						comm.Send(new byte[] { (byte)FType.AnyMouseUp, 0, 255, 0, 0 }, 5);
						Assert.True(Until(() => got != null));
						// The handler keeps only the first byte and the length, so {AnyMouseUp, 5}
						// shows the whole 5-byte frame came back in a single receive.
						Assert.Equal(new byte[] { (byte)FType.AnyMouseUp, 5 }, got);
					}
				}
				finally { comm.Reset(); }
			});
		}

		[Fact]
		public void BluetoothProfileConnectsToTheDevicesServiceOrFailsWithoutARadio()
		{
			Run(delegate
			{
				tGComm failed = new tGComm();
				// With GREMOTE_BT unset, SetEP on the Bluetooth transport returns BT_ERROR, and
				// the following Resume must not throw.
				Assert.Equal(tGCommErrors.BT_ERROR, failed.SetEP("00A0C6112233", "Desk", tGCommTransport.Bluetooth));
				failed.Resume();
				Environment.SetEnvironmentVariable("GREMOTE_BT", "00A0C6112233=127.0.0.1:5657=Desk PC");
				try
				{
					using (FakePc pc = new FakePc("", 5657))
					{
						Profiles(new object[] { "Desk PC", "00A0C6112233", "", "", 0 });
						GRemote g = Connect(pc, ShowWelcome());
						// A SwitchToPanel frame with 1 gets an ExListSwitchPlayer back, so frames
						// flow both ways over the Bluetooth path.
						pc.Send((byte)FType.SwitchToPanel, 1);
						Assert.NotNull(pc.Wait(FType.ExListSwitchPlayer));

						// A lost connection ends the read thread.
						pc.Dispose();
						Assert.True(Until(() => !Get<Thread>(g.GComm, "BTThread").IsAlive, 2000));
					}
				}
				finally { Environment.SetEnvironmentVariable("GREMOTE_BT", null); }
			});
		}

		[Fact]
		public void ServerMessagesEndTheSessionAndWelcomeConnectsAgain()
		{
			Run(delegate
			{
				using (FakePc pc = new FakePc(""))
				{
					Profiles(new object[] { "Desk", "127.0.0.1", "", "", 1 });
					Welcome welcome = ShowWelcome();
					GRemote g = Connect(pc, welcome);
					// A DemoFrame makes the client send Exit2Welcome, show the demo message and
					// return to Welcome.
					pc.Send((byte)FType.DemoFrame);
					Assert.NotNull(pc.Wait(FType.Exit2Welcome));
					Assert.True(Until(() => Messages.Count > 0));
					Assert.Equal("This is a DEMO version", Messages[0]);
					Assert.True(welcome.Visible);

					// Connect again at once: the session keeps alive and sends touches again.
					Assert.Same(g, Connect(pc, welcome));
					Assert.NotNull(pc.Wait((FType)5, 3000));
					// A touch down at (50, 50) on the bg picture box must reach pc as
					// AnyMouseDown.
					Mouse(Get<PictureBox>(g, "bg"), "Down", 50, 50);
					Assert.NotNull(pc.Wait(FType.AnyMouseDown));
					// When the server sends Exit2Welcome, the session hides without a message box;
					// Assert.Single shows that the demo message is still the only message.
					pc.Send((byte)FType.Exit2Welcome);
					Assert.True(Until(() => !g.Visible));
					Assert.True(welcome.Visible);
					Assert.Single(Messages);

					// Settings makes the next connect reload the applets.
					Call(welcome, "menuKey_MouseDown", Get<Control>(welcome, "btSettings"), null);
					Call(welcome, "menuKey_MouseUp", Get<Control>(welcome, "btSettings"), null);
					Call(welcome.profiles, "OptionsLeft_Click");
					Assert.Same(g, Connect(pc, welcome));
				}
			});
		}
	}
}
