// Stand-ins for the phone's device drivers and shell: the HTC multitouch driver (htcMT), the
// display rotation (ScreenMode) and the Windows Mobile shell and power calls (Shell).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GRemote
{
	/// <summary>
	/// Multitouch driver: raises its events for the middle button (the two-finger tap) and the
	/// right button (the second finger) pressed on the form or any of its controls, in form
	/// coordinates.
	/// </summary>
	public class htcMT
	{
		public delegate void tMouseEventHandler(object sender, MouseEventArgs e);

		public event tMouseEventHandler MouseDown;
		public event tMouseEventHandler MouseMove;
		public event tMouseEventHandler MouseUp;

		private Form form;

		public void CatchWndProc(Form form, int arg1, int arg2)
		{
			this.form = form;
			Catch(form);
		}

		private void Catch(Control control)
		{
			control.MouseDown += delegate(object sender, MouseEventArgs e) { Raise(MouseDown, sender, e); };
			control.MouseMove += delegate(object sender, MouseEventArgs e) { Raise(MouseMove, sender, e); };
			control.MouseUp += delegate(object sender, MouseEventArgs e) { Raise(MouseUp, sender, e); };
			foreach (Control child in control.Controls)
				Catch(child);
		}

		private void Raise(tMouseEventHandler handler, object sender, MouseEventArgs e)
		{
			if (handler == null || (e.Button & (MouseButtons.Middle | MouseButtons.Right)) == 0)
				return;
			Point p = form.PointToClient(((Control)sender).PointToScreen(e.Location));
			handler(this, new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta));
		}
	}

	/// <summary>
	/// Display rotation: 0 is the screen's own orientation, 90 and 270 the other. The open forms
	/// are resized to the rotated screen, so their Resize handlers run as on the phone.
	/// </summary>
	public class ScreenMode
	{
		public void ChangeMode(int angle)
		{
			Size size = Screen.PrimaryScreen.Bounds.Size;
			if (angle == 90 || angle == 270)
				size = new Size(size.Height, size.Width);

			foreach (Form form in new System.Collections.ArrayList(Application.OpenForms))
			{
				if (form.Size == size)
					continue;
				form.WindowState = FormWindowState.Normal;
				form.Bounds = new Rectangle(Point.Empty, size);
			}
		}
	}
}

namespace WindowsMobile
{
	/// <summary>
	/// The phone's shell (full screen, task bar, SIP button) and power calls. There is no such
	/// shell here, so they change nothing visible; the foreground window calls act on this
	/// program's forms.
	/// </summary>
	public static class Shell
	{
		public static bool SHFullScreen(IntPtr hwnd, int flags)
		{
			return true;
		}

		public static void ShowTaskbar(bool show)
		{
		}

		public static IntPtr GetForegroundWindow()
		{
			Form active = Form.ActiveForm;
			return active == null ? IntPtr.Zero : active.Handle;
		}

		public static bool SetForegroundWindow(IntPtr hWnd)
		{
			Form form = Control.FromHandle(hWnd) as Form;
			if (form == null)
				return false;
			if (form != Form.ActiveForm)
				form.Activate();
			return true;
		}

		public static int PowerPolicyNotify(int message, bool on)
		{
			return 1;
		}

		public static int SetSystemPowerState(string state, int flags, int options)
		{
			return 0;
		}
	}
}
