using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static GRemote.Tests.Ui;

namespace GRemote.Tests
{
	public class SessionTests
	{
		/// <summary>
		/// Connects the first profile from Welcome as a user does and waits for the init frame.
		/// </summary>
		internal static GRemote Connect(FakePc pc, out Welcome welcome)
		{
			welcome = ShowWelcome();
			Call(welcome, "goButton_Click", welcome, EventArgs.Empty);
			GRemote g = Get<GRemote>(welcome, "gremote");
			Assert.Equal(new byte[] { (byte)FType.ConnectReq, 1, 5, 5, 112 }, pc.Wait(FType.ConnectReq));
			return g;
		}

		[Fact]
		public void ConnectAnswersTheChallengeAndKeepsTheSessionAlive()
		{
			Run(delegate
			{
				using (FakePc pc = new FakePc("secret"))
				{
					Profiles(new object[] { "Desk", "127.0.0.1", "secret", "", 1 });
					Welcome welcome;
					GRemote g = Connect(pc, out welcome);
					Assert.True(g.Visible);
					Assert.NotNull(pc.Wait((FType)5, 3000));
				}
			});
		}
	}
}
