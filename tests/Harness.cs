/*
 * Test support shared by the test classes. Ui runs the bodies passed to Run one after another on a
 * single STA thread, and FakePc plays the PC over loopback TCP. Run blocks the calling test thread
 * until its body has finished there, then rethrows any error with the message-box texts it caught.
 * Get, Set, Call and Mouse reach the program's private fields and protected handlers through
 * reflection. FakePc's receive threads add frames under a lock, while Wait polls them from the UI
 * thread through Until, so the form keeps handling its messages while a test waits.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GRemote;
using Microsoft.Win32;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GRemote.Tests
{
	/// <summary>
	/// Runs each test body on one UI thread that lives for the whole run, pumps its messages
	/// while waiting, closes the message boxes the program shows with their button (keeping their
	/// texts) and closes every form afterwards.
	/// </summary>
	static class Ui
	{
		const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
		static BlockingCollection<Action> work = new BlockingCollection<Action>();
		/// <summary>
		/// Texts of the message boxes closed since the current Run began; Run clears it before each
		/// body.
		/// </summary>
		public static List<string> Messages = new List<string>();

		static Ui()
		{
			// GetConsumingEnumerable blocks while the queue is empty, so this thread lives for the
			// whole run and runs queued bodies strictly in order.
			Thread t = new Thread(delegate () { foreach (Action a in work.GetConsumingEnumerable()) a(); });
			t.IsBackground = true;
			t.SetApartmentState(ApartmentState.STA);
			t.Start();
		}

		public static void Run(Action test)
		{
			Exception error = null;
			ManualResetEvent done = new ManualResetEvent(false);
			work.Add(delegate ()
			{
				// The timer is created on the UI thread, so its ticks arrive through that thread's
				// message loop, including while a modal box or Until is pumping.
				System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer();
				try
				{
					// Saved settings are deleted so each test starts with no profiles; false means
					// no error when the key is absent.
					Registry.CurrentUser.DeleteSubKeyTree("SOFTWARE\\GRemote", false);
					Messages.Clear();
					closer.Interval = 50;
					closer.Tick += delegate { CloseMessages(); };
					closer.Start();
					test();
				}
				catch (Exception e) { error = e; }
				finally
				{
					// Forms are closed even after a failure, and a closing error is reported only
					// when the body itself passed.
					try { CloseForms(); } catch (Exception e) { if (error == null) error = e; }
					closer.Dispose();
					done.Set();
				}
			});
			done.WaitOne();
			if (error != null)
				throw new Exception(error.Message + " Messages: " + string.Join(" | ", Messages), error);
		}

		static void CloseMessages()
		{
			foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
				if (f.GetType().Name.Contains("MessageBox"))
				{
					// Takes the first string field whose name contains "text", so it depends on
					// that box type's own fields.
					FieldInfo text = f.GetType().GetFields(All).First(x => x.FieldType == typeof(string) && x.Name.Contains("text"));
					Messages.Add((string)text.GetValue(f));
					f.Controls.OfType<Button>().First().PerformClick();
				}
		}

		static void CloseForms()
		{
			// Disposing can leave forms open, so this makes at most five passes with 50 ms of
			// pumping after each.
			for (int i = 0; i < 5 && Application.OpenForms.Count > 0; i++)
			{
				foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
				{
					GRemote g = f as GRemote;
					if (g != null)
					{
						// The program's two timers are stopped before disposal, so none ticks into
						// the next test.
						g.CommTimer.Stop();
						g.TPadInfo.ClickStoper.Stop();
					}
					f.Dispose();
				}
				Pump(50);
			}
		}

		/// <summary>
		/// Returns false on timeout instead of throwing, so callers wrap it in Assert.True; it
		/// checks once before any wait.
		/// </summary>
		public static bool Until(Func<bool> condition, int ms = 5000)
		{
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			while (!condition())
			{
				if (DateTime.Now > end)
					return false;
				Application.DoEvents();
				Thread.Sleep(5);
			}
			return true;
		}

		public static void Pump(int ms)
		{
			// The condition is never true, so this always pumps for the full time.
			Until(() => false, ms);
		}

		public static T Get<T>(object o, string name)
		{
			return (T)Field(o, name).GetValue(o);
		}

		public static void Set(object o, string name, object value)
		{
			Field(o, name).SetValue(o, value);
		}

		static FieldInfo Field(object o, string name)
		{
			// Walks the base types because GetField does not return private fields declared on a
			// base class.
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, All);
				if (f != null)
					return f;
			}
			throw new MissingFieldException(o.GetType().Name, name);
		}

		public static object Call(object o, string name, params object[] args)
		{
			// Takes the first method with that name and parameter count, without comparing
			// parameter types.
			for (Type t = o.GetType(); t != null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(All))
					if (m.Name == name && m.GetParameters().Length == args.Length)
						return m.Invoke(o, args);
			throw new MissingMethodException(o.GetType().Name, name);
		}

		/// <summary>
		/// A press, move or release (what: "Down", "Move", "Up") as the control gets it.
		/// </summary>
		public static void Mouse(Control c, string what, int x, int y, MouseButtons button = MouseButtons.Left)
		{
			// Calls the protected OnMouseDown, OnMouseMove or OnMouseUp handler directly, with a
			// click count of 1 and a wheel delta of 0.
			Call(c, "OnMouse" + what, new MouseEventArgs(button, 1, x, y, 0));
		}

		public static void Tap(Control c, int x, int y)
		{
			Mouse(c, "Down", x, y);
			Mouse(c, "Up", x, y);
		}

		/// <summary>
		/// Profiles in the registry as Settings stores them: name, address, password, mac, isIP.
		/// </summary>
		public static void Profiles(params object[][] profiles)
		{
			RegistryKey key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\GRemote");
			for (int i = 0; i < profiles.Length; i++)
			{
				// Each profile's values are numbered by its index, and Default is set to the
				// first.
				key.SetValue("Name" + i, profiles[i][0]);
				key.SetValue("IP" + i, profiles[i][1]);
				key.SetValue("Password" + i, profiles[i][2]);
				key.SetValue("Mac" + i, profiles[i][3]);
				key.SetValue("isIP" + i, profiles[i][4]);
			}
			key.SetValue("Default", "0");
		}

		public static string Reg(string name)
		{
			// CreateSubKey creates the key when it is missing, so an absent value gives null
			// rather than an error.
			object v = Registry.CurrentUser.CreateSubKey("SOFTWARE\\GRemote").GetValue(name);
			return v == null ? null : v.ToString();
		}

		public static Welcome ShowWelcome()
		{
			Welcome w = new Welcome();
			w.Show();
			Until(() => w.Visible);
			return w;
		}
	}

	/// <summary>
	/// Plays the PC on 127.0.0.1: sends AuthReq with a fresh challenge to each connection, checks
	/// the answer with AuthUtils, answers keep-alives and keeps every frame the phone sends.
	/// </summary>
	class FakePc : IDisposable
	{
		/// <summary>
		/// Read afresh for each AuthRes, so a test can change it between connections.
		/// </summary>
		public string Password;
		/// <summary>
		/// When false, keep-alives are still recorded but not answered.
		/// </summary>
		public bool AnswerKeepAlive = true;
		List<byte[]> frames = new List<byte[]>();
		TcpListener listener;
		/// <summary>
		/// The latest connection; Send writes only to it.
		/// </summary>
		Socket client;
		/// <summary>
		/// Shared by every connection and rewritten when the newest one starts.
		/// </summary>
		byte[] challenge = new byte[33];

		public FakePc(string password, int port = 5656)
		{
			Password = password;
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Thread t = new Thread(Serve);
			t.IsBackground = true;
			t.Start();
		}

		void Serve()
		{
			try
			{
				while (true)
				{
					Socket s = listener.AcceptSocket();
					client = s;
					Thread t = new Thread(() => Read(s));
					t.IsBackground = true;
					t.Start();
				}
			}
			catch (SocketException) { }
		}

		void Read(Socket s)
		{
			// The phone's screen comes up before a PC across a network answers.
			Thread.Sleep(500);
			// A connection replaced within the delay gets no challenge and is never read.
			if (s != client)
				return;
			challenge[0] = (byte)FType.AuthReq;
			byte[] random = new byte[32];
			new Random().NextBytes(random);
			random.CopyTo(challenge, 1);
			Send(challenge);
			List<byte> pending = new List<byte>();
			byte[] buffer = new byte[1024];
			try
			{
				int n;
				while ((n = s.Receive(buffer)) > 0)
				{
					pending.AddRange(buffer.Take(n));
					// Byte 2 of each frame is its payload length; a whole frame is taken once its
					// 3 header bytes and payload have arrived, and the rest stays for the next
					// read.
					while (pending.Count >= 3 && pending.Count >= pending[2] + 3)
					{
						byte[] payload = pending.Skip(3).Take(pending[2]).ToArray();
						pending.RemoveRange(0, payload.Length + 3);
						Got(payload);
					}
				}
			}
			catch (SocketException) { }
			catch (ObjectDisposedException) { }
		}

		void Got(byte[] payload)
		{
			// Every payload is recorded after any reply, including keep-alives and AuthRes.
			if (payload[0] == 5 && AnswerKeepAlive)
				Send(6);
			if (payload[0] == (byte)FType.AuthRes)
			{
				byte[] hash = new AuthUtils().GenerateHashedPass(challenge, Password);
				Send((byte)(hash.SequenceEqual(payload.Skip(1)) ? FType.AuthAck : FType.AuthRej));
			}
			lock (frames)
				frames.Add(payload);
		}

		public void Send(params byte[] payload)
		{
			// A send error is dropped, so a test sees it only as a missing answer.
			byte[] frame = new byte[] { 0x66, 0x55, (byte)payload.Length }.Concat(payload).ToArray();
			try { client.Send(frame); } catch (SocketException) { }
		}

		/// <summary>
		/// Waits, pumping the UI, for the next frame of that type and takes it with the frames
		/// before it.
		/// </summary>
		public byte[] Wait(FType type, int ms = 5000)
		{
			byte[] found = null;
			Ui.Until(delegate
			{
				lock (frames)
				{
					// The first frame of that type is taken, and every frame before it is
					// discarded; null comes back when none arrives in time.
					int i = frames.FindIndex(f => f[0] == (byte)type);
					if (i < 0)
						return false;
					found = frames[i];
					frames.RemoveRange(0, i + 1);
					return true;
				}
			}, ms);
			return found;
		}

		public bool Has(FType type)
		{
			lock (frames)
				return frames.Any(f => f[0] == (byte)type);
		}

		public void Clear()
		{
			lock (frames)
				frames.Clear();
		}

		public void Dispose()
		{
			// Stopping the listener makes AcceptSocket throw, which ends Serve; closing the client
			// ends Read the same way.
			listener.Stop();
			if (client != null)
				client.Close();
		}
	}
}
