/*
 * Checks the layers beneath a session. tGComm's frame parser is fed chunks through its private
 * receive handler, and the tests also cover cStoper's tick and timeout events, AuthUtils' hash,
 * how IPProfile takes search answers, and the skin choice made by GRemote and Profiles. Parser and
 * stoper calls run on a separate thread whose error is rethrown once it ends. The Find and skin
 * tests go through Ui.Run, so the objects they build live on the UI thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Xunit;
using static GRemote.Tests.Ui;

namespace GRemote.Tests
{
	/// <summary>
	/// The rules the session jobs rest on: the frame parser, the tick counter, the password hash,
	/// Find's answers and the skin choice.
	/// </summary>
	public class ProtocolTests
	{
		/// <summary>
		/// On a thread of its own, as the transports' receive threads call the parser; what it
		/// throws is thrown again here.
		/// </summary>
		static void OnThread(Action action)
		{
			Exception error = null;
			Thread t = new Thread(() => { try { action(); } catch (Exception e) { error = e; } });
			t.Start();
			t.Join();
			if (error != null)
				throw error;
		}

		static void Receive(tGComm comm, byte[] chunk)
		{
			// A null endpoint is how a TCP or Bluetooth chunk arrives.
			OnThread(() => Call(comm, "OnMediaRecive", null, new ReceivedEventArgs(null, chunk, chunk.Length)));
		}

		static List<byte[]> Parse(tGComm comm, params byte[][] chunks)
		{
			List<byte[]> frames = new List<byte[]>();
			// Only the first len bytes of the buffer are copied, under a lock.
			comm.OnRecive += (buff, len) => { lock (frames) frames.Add(new List<byte>(buff).GetRange(0, len).ToArray()); };
			foreach (byte[] chunk in chunks)
				Receive(comm, chunk);
			return frames;
		}

		[Fact]
		public void ParserRebuildsFramesFromAnyChunks()
		{
			// Over TCP or Bluetooth a frame starting with 38 fixes no UDP endpoint.
			List<byte[]> frames = Parse(new tGComm(),
				new byte[] { 1, 2, 0x66, 0x55, 1, 38, 0x66, 0x55, 2, 14 },
				new byte[] { 3, 0x66, 0x55, 1, 15, 0x66, 0x55, 1, 6 });
			// The leading 1 and 2 are skipped, the frame of length 2 is completed by the next
			// chunk's 3, and the frames come out in order.
			Assert.Equal(new[] { new byte[] { 38 }, new byte[] { 14, 3 }, new byte[] { 15 }, new byte[] { 6 } }, frames);
		}

		[Fact]
		public void ParserDropsAPartialFrameAfterItsTimeout()
		{
			tGComm comm = new tGComm();
			// This frame announces 5 payload bytes but brings only 1.
			List<byte[]> frames = Parse(comm, new byte[] { 0x66, 0x55, 5, 14 });
			Thread.Sleep(1500);
			Receive(comm, new byte[] { 0x66, 0x55, 1, 15 });
			// After the wait, the stale partial frame has been dropped, so the new frame is parsed
			// alone.
			Assert.Equal(new[] { new byte[] { 15 } }, frames);
		}

		[Fact]
		public void StoperTicksAndKeepsReportingItsTimeoutUntilStopped()
		{
			cStoper stoper = new cStoper();
			int ticks = 0, timeouts = 0;
			stoper.OnTick += () => ticks++;
			stoper.OnTimeout += delegate
			{
				if (++timeouts == 2)
					stoper.Stop();
			};
			// Start returns at once and the stoper runs on by itself, so results are read after
			// sleeping.
			OnThread(() => stoper.Start(10, 3));
			Thread.Sleep(500);
			// The second timeout stops it, leaving 4 ticks and 2 timeouts.
			Assert.Equal(4, ticks);
			Assert.Equal(2, timeouts);
			Assert.Equal(4, stoper.CoutFromStart);

			OnThread(() => stoper.Start(10, 1000));
			Thread.Sleep(100);
			Assert.Equal(2, timeouts);
			// Raising the count by hand brings on a timeout that the 100 ms run did not reach.
			stoper.CoutFromStart = 1000;
			Assert.True(SpinWait.SpinUntil(() => timeouts > 2, 1000));
		}

		[Fact]
		public void HashAnswersOnlyThatChallengeWithThatPassword()
		{
			byte[] frame = new byte[33], other = new byte[33];
			new Random(1).NextBytes(frame);
			new Random(2).NextBytes(other);
			AuthUtils auth = new AuthUtils();
			// ä against a differs only in the password, and the second challenge differs only in
			// its bytes.
			byte[] hash = auth.GenerateHashedPass(frame, "pässword");
			Assert.Equal(32, hash.Length);
			Assert.Equal(hash, new AuthUtils().GenerateHashedPass(frame, "pässword"));
			Assert.NotEqual(hash, auth.GenerateHashedPass(frame, "password"));
			Assert.NotEqual(hash, auth.GenerateHashedPass(other, "pässword"));
		}

		[Fact]
		public void FindTakesNameAndMacAndDropsRepeatsAndOtherFrames()
		{
			Run(delegate
			{
				IPProfile add = new IPProfile();
				IPEndPoint from = new IPEndPoint(IPAddress.Parse("10.0.0.9"), 5656);
				foreach (string answer in new[] { "\u0009!odd", "\u0009PC!mac", "\u0009PC!mac", "\u0005PC", "\u000APC", "\u000APC" })
				{
					byte[] data = Encoding.ASCII.GetBytes(answer);
					Call(add, "FindUDPRecive", null, new ReceivedEventArgs(from, data, data.Length));
				}
				ArrayList found = Get<ArrayList>(add, "SearchList");
				Assert.Equal(3, found.Count);
				// A name with nothing before the ! is kept whole, with no MAC split off.
				Assert.Equal("!odd", ((sProfile)found[0]).Name);
				Assert.Equal(new[] { "10.0.0.9", "PC", "mac" }, new[] { ((sProfile)found[1]).Address, ((sProfile)found[1]).Name, ((sProfile)found[1]).Mac });
				// This kind of answer gives the address "auto" instead of the sender's.
				Assert.Equal("auto", ((sProfile)found[2]).Address);
			});
		}

		[Fact]
		public void SkinChoiceTakesTheExactSizeElseTheSameRatioElseNone()
		{
			string skins = Path.Combine(Path.GetDirectoryName(typeof(GRemote).Assembly.Location), "skins");
			string shipped = Path.Combine(skins, "QVGA"), aside = skins + "-aside";
			// The shipped skins folder is moved aside and restored in finally, even after a
			// failure.
			Directory.Move(skins, aside);
			try
			{
				Run(delegate
				{
					GRemote g = new GRemote("127.0.0.1", "Desk", "", 1, false);
					Profiles p = new Profiles();
					Assert.Equal("", g.GetBestSkin());
					Assert.Equal("", Call(p, "GetSkinName"));

					Directory.CreateDirectory(skins);
					foreach (string skin in new[] { "A-VGA:480x640", "B-WQVGA:240x400", "C-QVGA:240x320" })
					{
						string dir = Path.Combine(skins, skin.Split(':')[0]);
						Directory.CreateDirectory(dir);
						string[] size = skin.Split(':')[1].Split('x');
						using (Bitmap b = new Bitmap(int.Parse(size[0]), int.Parse(size[1])))
						{
							b.Save(Path.Combine(dir, "0.png"));
							// C is first written without a mask.
							if (!skin.StartsWith("C"))
								b.Save(Path.Combine(dir, "0-mask.png"));
						}
					}
					// Without C's mask, A wins: 480x640 has the same 3:4 ratio as the 240x320
					// window, while B's 240x400 does not.
					Assert.Equal("A-VGA", g.GetBestSkin());
					Assert.Equal("A-VGA", Call(p, "GetSkinName"));
					File.Copy(Path.Combine(skins, "C-QVGA", "0.png"), Path.Combine(skins, "C-QVGA", "0-mask.png"));
					// Once C has its mask, its exact size beats the ratio match.
					Assert.Equal("C-QVGA", g.GetBestSkin());
					Assert.Equal("C-QVGA", Call(p, "GetSkinName"));
				});
			}
			finally
			{
				if (Directory.Exists(skins))
					Directory.Delete(skins, true);
				Directory.Move(aside, skins);
			}
		}
	}
}
