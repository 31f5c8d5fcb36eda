using System;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using WindowsMobile;

namespace GRemote
{
	/// <summary>
	/// Device helpers: messages to the user, the Bluetooth stack check, and the shell and power
	/// calls of the phone.
	/// </summary>
	public class Util
	{
		[Flags]
		public enum SHFS
		{
			SHOWTASKBAR = 0x1,
			HIDETASKBAR = 0x2,
			SHOWSIPBUTTON = 0x4,
			HIDESIPBUTTON = 0x8,
			SHOWSTARTICON = 0x10,
			HIDESTARTICON = 0x20
		}

		/// <summary>
		/// Shows the message and returns when the user closes it.
		/// </summary>
		public static void ShowNiceMessage(string text, string caption, bool bigScreen)
		{
			// On the phone a form is deactivated as it hides. Under X the window manager activates
			// the form below a moment later and Mono hears of it by an event; had the box disabled
			// the forms by then, the hidden one would ignore its deactivation and raise no Activated
			// at its next Show. So the box waits, a second at most, until a shown form is active.
			for (int i = 0; i < 100 && (Form.ActiveForm == null || !Form.ActiveForm.Visible); i++)
			{
				Thread.Sleep(10);
				Application.DoEvents();
			}
			Application.DoEvents();
			MessageBox.Show(text, caption);
		}

		/// <summary>
		/// The Widcomm Bluetooth stack registers itself under SOFTWARE\WIDCOMM.
		/// </summary>
		public static bool isWidcommStack()
		{
			RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WIDCOMM");
			if (key == null)
				return false;
			key.Close();
			return true;
		}

		public static bool SHFullScreen(IntPtr hwnd, SHFS flags)
		{
			return Shell.SHFullScreen(hwnd, (int)flags);
		}

		public static void HideTaskbar()
		{
			Shell.ShowTaskbar(false);
		}

		public static void UnhideTaskbar()
		{
			Shell.ShowTaskbar(true);
		}

		public static IntPtr GetForegroundWindow()
		{
			return Shell.GetForegroundWindow();
		}

		public static bool SetForegroundWindow(IntPtr hWnd)
		{
			return Shell.SetForegroundWindow(hWnd);
		}

		public static int PowerPolicyNotify(int message, bool on)
		{
			return Shell.PowerPolicyNotify(message, on);
		}

		public static int SetSystemPowerState(string state, int flags, int options)
		{
			return Shell.SetSystemPowerState(state, flags, options);
		}
	}
}
