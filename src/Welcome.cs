/*
 * Shows a start screen that lists connection profiles stored under the current user's registry key
 * SOFTWARE\GRemote. The user steps through them with arrow images and then connects, wakes the PC,
 * opens the Profiles settings form or exits. TabProfiles and ProfilesIdx hold the shared
 * selection, and UpdateSelectedProfile must run after either changes so the label and the wake
 * button match. Activation hides the taskbar and stops the GRemote timer. Deactivation restores
 * the taskbar unless Connect or Settings cleared unhideTaskBar just before showing another form.
 * Opening Settings sets ForceReloadApplet, so the next connect through an existing GRemote reloads
 * its applets first.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using Microsoft.Win32;
using mirabyte.Mobile.TouchControls2;

namespace GRemote
{
	public class Welcome : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.PictureBox Tlo;
		private TouchButtonBar buttonBar1;
		private TouchPictureButton goButton;
		private TouchPictureButton cbEdit;
		private PictureBox cbLeft;
		private PictureBox cbRight;
		private TouchTitleBar TouchTitleBar1;
		private TouchPictureButton TouchTitleBar;
		private TouchPictureButton wolButton;
		private TouchPictureButton btExit;
		private TouchPictureButton btSettings;

		/// <summary>
		/// Created on the first successful path through goButton_Click and reused afterwards; its
		/// ProfileIdx records which profile it was shown for.
		/// </summary>
		public GRemote gremote;
		public Profiles profiles;

		public bool AuthFail;
		public bool AutoReconnect;

		/// <summary>
		/// Holds sProfile values in registry order, so list index t matches the numeric suffix of
		/// the registry value names.
		/// </summary>
		ArrayList TabProfiles = new ArrayList();
		/// <summary>
		/// -1 means no profile is selected; UpdateSelectedProfile then shows the placeholder text.
		/// </summary>
		int ProfilesIdx = -1;

		/// <summary>
		/// Cleared just before another form of the app is shown, so Welcome_Deactivate leaves the
		/// taskbar hidden; Welcome_Activated sets it back.
		/// </summary>
		bool unhideTaskBar = true;
		bool ForceReloadApplet = false;
		/// <summary>
		/// Shared by btExit and btSettings, so a MouseUp acts only after a MouseDown on one of
		/// them.
		/// </summary>
		bool MouseIsDown = false;

		public Welcome()
		{
			
			// The menu buttons start with the same unpressed image that menuKey_MouseUp puts back.
			InitializeComponent();
			this.btExit.BackgroundImage = Properties.Resources.menuButton;
			this.btSettings.BackgroundImage = Properties.Resources.menuButton;
			// Mono scales the form before its controls, so they are laid out again at the scaled size.
			Welcome_Resize(this, EventArgs.Empty);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Lays the form out for a 480x640 client at 192 DPI; Welcome_Load and Welcome_Resize adapt
		/// it to the real screen afterwards.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Welcome));
			this.buttonBar1 = new TouchButtonBar();
			this.TouchTitleBar1 = new TouchTitleBar();
			this.wolButton = new TouchPictureButton();
			this.TouchTitleBar = new TouchPictureButton();
			this.cbRight = new System.Windows.Forms.PictureBox();
			this.cbLeft = new System.Windows.Forms.PictureBox();
			this.cbEdit = new TouchPictureButton();
			this.goButton = new TouchPictureButton();
			this.Tlo = new System.Windows.Forms.PictureBox();
			this.btExit = new TouchPictureButton();
			this.btSettings = new TouchPictureButton();
			this.SuspendLayout();
			// 
			// buttonBar1
			// 
			this.buttonBar1.BackgroundImage = global::GRemote.Properties.Resources.empty;
			this.buttonBar1.ButtonsVisible = true;
			this.buttonBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.buttonBar1.HorizontalAlignment = TouchButtonBar.HorizontalButtonAlignment.Center;
			this.buttonBar1.Location = new System.Drawing.Point(0, 560);
			this.buttonBar1.Name = "buttonBar1";
			this.buttonBar1.Size = new System.Drawing.Size(480, 80);
			this.buttonBar1.SpaceBetweenButtons = 0;
			this.buttonBar1.SpaceBottom = 0;
			this.buttonBar1.SpaceLeft = 0;
			this.buttonBar1.SpaceRight = 0;
			this.buttonBar1.SpaceTop = 0;
			this.buttonBar1.TabIndex = 56;
			this.buttonBar1.Text = "buttonBar1";
			this.buttonBar1.VerticalAlignment = TouchButtonBar.VerticalButtonAlignment.Middle;
			// 
			// TouchTitleBar1
			// 
			this.TouchTitleBar1.BackgroundImage = global::GRemote.Properties.Resources.empty;
			this.TouchTitleBar1.Dock = System.Windows.Forms.DockStyle.Top;
			this.TouchTitleBar1.HorizontalAlignment = System.Drawing.StringAlignment.Near;
			this.TouchTitleBar1.LeftButtonShow = false;
			this.TouchTitleBar1.LeftButtonTextSpacing = 0;
			this.TouchTitleBar1.Location = new System.Drawing.Point(0, 0);
			this.TouchTitleBar1.Name = "TouchTitleBar1";
			this.TouchTitleBar1.RightButtonShow = false;
			this.TouchTitleBar1.RightButtonTextSpacing = 0;
			this.TouchTitleBar1.Size = new System.Drawing.Size(480, 80);
			this.TouchTitleBar1.SpaceLeft = 0;
			this.TouchTitleBar1.SpaceRight = 0;
			this.TouchTitleBar1.TabIndex = 22;
			this.TouchTitleBar1.Text = "TouchTitleBar1";
			this.TouchTitleBar1.TitleText = "";
			this.TouchTitleBar1.VerticalAlignment = System.Drawing.StringAlignment.Near;
			// 
			// wolButton
			// 
			this.wolButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("wolButton.BackgroundImage")));
			this.wolButton.Font = new System.Drawing.Font("Tahoma", 11F);
			this.wolButton.ForeColor = System.Drawing.Color.Gainsboro;
			this.wolButton.Location = new System.Drawing.Point(8, 275);
			this.wolButton.Name = "wolButton";
			this.wolButton.ShowBackgroundImage = true;
			this.wolButton.ShowIcon = true;
			this.wolButton.Size = new System.Drawing.Size(225, 67);
			this.wolButton.SpaceBottom = 4;
			this.wolButton.SpaceIcon = 2;
			this.wolButton.SpaceLeft = 4;
			this.wolButton.SpaceRight = 4;
			this.wolButton.SpaceTop = 4;
			this.wolButton.TabIndex = 27;
			this.wolButton.Text = "Wake up PC";
			this.wolButton.TextAlignmentH = System.Drawing.StringAlignment.Center;
			this.wolButton.TextAlignmentV = System.Drawing.StringAlignment.Center;
			this.wolButton.TransparentBackgroundImage = false;
			this.wolButton.Visible = false;
			this.wolButton.Click += new System.EventHandler(this.wolButton_Click);
			// 
			// TouchTitleBar
			// 
			this.TouchTitleBar.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.TouchTitleBar.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("TouchTitleBar.BackgroundImage")));
			this.TouchTitleBar.Enabled = false;
			this.TouchTitleBar.Font = new System.Drawing.Font("Tahoma", 13F);
			this.TouchTitleBar.ForeColor = System.Drawing.Color.Silver;
			this.TouchTitleBar.Location = new System.Drawing.Point(0, 0);
			this.TouchTitleBar.Name = "TouchTitleBar";
			this.TouchTitleBar.ShowBackgroundImage = true;
			this.TouchTitleBar.ShowIcon = true;
			this.TouchTitleBar.Size = new System.Drawing.Size(480, 80);
			this.TouchTitleBar.SpaceBottom = 4;
			this.TouchTitleBar.SpaceIcon = 2;
			this.TouchTitleBar.SpaceLeft = 4;
			this.TouchTitleBar.SpaceRight = 4;
			this.TouchTitleBar.SpaceTop = 4;
			this.TouchTitleBar.TabIndex = 23;
			this.TouchTitleBar.Text = "Welcome";
			this.TouchTitleBar.TextAlignmentH = System.Drawing.StringAlignment.Center;
			this.TouchTitleBar.TextAlignmentV = System.Drawing.StringAlignment.Center;
			this.TouchTitleBar.TransparentBackgroundImage = false;
			// 
			// cbRight
			// 
			this.cbRight.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.cbRight.Image = ((System.Drawing.Image)(resources.GetObject("cbRight.Image")));
			this.cbRight.Location = new System.Drawing.Point(409, 201);
			this.cbRight.Name = "cbRight";
			this.cbRight.Size = new System.Drawing.Size(64, 64);
			this.cbRight.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.cbRight.Click += new System.EventHandler(this.cbRight_Click);
			// 
			// cbLeft
			// 
			this.cbLeft.Image = ((System.Drawing.Image)(resources.GetObject("cbLeft.Image")));
			this.cbLeft.Location = new System.Drawing.Point(8, 201);
			this.cbLeft.Name = "cbLeft";
			this.cbLeft.Size = new System.Drawing.Size(64, 64);
			this.cbLeft.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.cbLeft.Click += new System.EventHandler(this.cbLeft_Click);
			// 
			// cbEdit
			// 
			this.cbEdit.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.cbEdit.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("cbEdit.BackgroundImage")));
			this.cbEdit.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.cbEdit.ForeColor = System.Drawing.Color.LightGray;
			this.cbEdit.Location = new System.Drawing.Point(7, 200);
			this.cbEdit.Name = "cbEdit";
			this.cbEdit.ShowBackgroundImage = true;
			this.cbEdit.ShowIcon = true;
			this.cbEdit.Size = new System.Drawing.Size(469, 66);
			this.cbEdit.SpaceBottom = 4;
			this.cbEdit.SpaceIcon = 2;
			this.cbEdit.SpaceLeft = 4;
			this.cbEdit.SpaceRight = 4;
			this.cbEdit.SpaceTop = 4;
			this.cbEdit.TabIndex = 20;
			this.cbEdit.TextAlignmentH = System.Drawing.StringAlignment.Center;
			this.cbEdit.TextAlignmentV = System.Drawing.StringAlignment.Center;
			this.cbEdit.TransparentBackgroundImage = false;
			// 
			// goButton
			// 
			this.goButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.goButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("goButton.BackgroundImage")));
			this.goButton.Font = new System.Drawing.Font("Tahoma", 11F);
			this.goButton.ForeColor = System.Drawing.Color.Gainsboro;
			this.goButton.Location = new System.Drawing.Point(250, 275);
			this.goButton.Name = "goButton";
			this.goButton.ShowBackgroundImage = true;
			this.goButton.ShowIcon = true;
			this.goButton.Size = new System.Drawing.Size(225, 67);
			this.goButton.SpaceBottom = 4;
			this.goButton.SpaceIcon = 2;
			this.goButton.SpaceLeft = 4;
			this.goButton.SpaceRight = 4;
			this.goButton.SpaceTop = 4;
			this.goButton.TabIndex = 18;
			this.goButton.Text = "Connect";
			this.goButton.TextAlignmentH = System.Drawing.StringAlignment.Center;
			this.goButton.TextAlignmentV = System.Drawing.StringAlignment.Center;
			this.goButton.TransparentBackgroundImage = false;
			this.goButton.Click += new System.EventHandler(this.goButton_Click);
			// 
			// Tlo
			// 
			this.Tlo.Image = ((System.Drawing.Image)(resources.GetObject("Tlo.Image")));
			this.Tlo.Location = new System.Drawing.Point(0, 80);
			this.Tlo.Name = "Tlo";
			this.Tlo.Size = new System.Drawing.Size(480, 696);
			this.Tlo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// btExit
			// 
			this.btExit.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btExit.BackgroundImage")));
			this.btExit.Font = new System.Drawing.Font("Tahoma", 12F);
			this.btExit.ForeColor = System.Drawing.Color.Silver;
			this.btExit.Location = new System.Drawing.Point(0, 560);
			this.btExit.Name = "btExit";
			this.btExit.ShowBackgroundImage = true;
			this.btExit.ShowIcon = true;
			this.btExit.Size = new System.Drawing.Size(240, 80);
			this.btExit.SpaceBottom = 4;
			this.btExit.SpaceIcon = 2;
			this.btExit.SpaceLeft = 4;
			this.btExit.SpaceRight = 4;
			this.btExit.SpaceTop = 4;
			this.btExit.TabIndex = 58;
			this.btExit.Text = "Exit";
			this.btExit.TextAlignmentH = System.Drawing.StringAlignment.Center;
			this.btExit.TextAlignmentV = System.Drawing.StringAlignment.Center;
			this.btExit.TransparentBackgroundImage = false;
			this.btExit.MouseDown += new System.Windows.Forms.MouseEventHandler(this.menuKey_MouseDown);
			this.btExit.MouseUp += new System.Windows.Forms.MouseEventHandler(this.menuKey_MouseUp);
			// 
			// btSettings
			// 
			this.btSettings.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btSettings.BackgroundImage")));
			this.btSettings.Font = new System.Drawing.Font("Tahoma", 12F);
			this.btSettings.ForeColor = System.Drawing.Color.Silver;
			this.btSettings.Location = new System.Drawing.Point(239, 560);
			this.btSettings.Name = "btSettings";
			this.btSettings.ShowBackgroundImage = true;
			this.btSettings.ShowIcon = true;
			this.btSettings.Size = new System.Drawing.Size(240, 80);
			this.btSettings.SpaceBottom = 4;
			this.btSettings.SpaceIcon = 2;
			this.btSettings.SpaceLeft = 4;
			this.btSettings.SpaceRight = 4;
			this.btSettings.SpaceTop = 4;
			this.btSettings.TabIndex = 59;
			this.btSettings.Text = "Settings";
			this.btSettings.TextAlignmentH = System.Drawing.StringAlignment.Center;
			this.btSettings.TextAlignmentV = System.Drawing.StringAlignment.Center;
			this.btSettings.TransparentBackgroundImage = false;
			this.btSettings.MouseDown += new System.Windows.Forms.MouseEventHandler(this.menuKey_MouseDown);
			this.btSettings.MouseUp += new System.Windows.Forms.MouseEventHandler(this.menuKey_MouseUp);
			// 
			// Welcome
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.SystemColors.ControlDark;
			this.ClientSize = new System.Drawing.Size(480, 640);
			this.Controls.Add(this.btSettings);
			this.Controls.Add(this.btExit);
			this.Controls.Add(this.wolButton);
			this.Controls.Add(this.TouchTitleBar);
			this.Controls.Add(this.TouchTitleBar1);
			this.Controls.Add(this.cbRight);
			this.Controls.Add(this.cbLeft);
			this.Controls.Add(this.cbEdit);
			this.Controls.Add(this.goButton);
			this.Controls.Add(this.buttonBar1);
			this.Controls.Add(this.Tlo);
			this.Location = new System.Drawing.Point(0, 0);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "Welcome";
			this.Text = "GRemote Pro";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Deactivate += new System.EventHandler(this.Welcome_Deactivate);
			this.Load += new System.EventHandler(this.Welcome_Load);
			this.Activated += new System.EventHandler(this.Welcome_Activated);
			this.Resize += new System.EventHandler(this.Welcome_Resize);
			this.ResumeLayout(false);

		}

		#endregion

		private void Welcome_Load(object sender, System.EventArgs e)
		{
			Util.GetForegroundWindow();
			ScreenMode ScrMod = new ScreenMode();

			ProfilesLoad();
			// Fits the background to known screen widths, and any other width keeps the designer
			// size. On a 320x240 screen the selector row and Connect button move up to fit the
			// short height.
			switch (this.Width)
			{
				case 240:
					this.Tlo.Width = 240;
					this.Tlo.Height = 348;
					break;
				case 320:
					this.Tlo.Width = 320;
					this.Tlo.Height = 462;
					if (this.Height == 240)
					{
						this.Tlo.Top = -50;
						cbEdit.Top = 75;
						this.cbLeft.Top = 75;
						this.cbRight.Top = 75;
						this.goButton.Top = 130;
					}
					break;
				case 480:
					this.Tlo.Width = 480;
					this.Tlo.Height = 696;
					break;
			}
			// WOL Button
			this.wolButton.Top = this.goButton.Top;
		}

		public void ProfilesLoad()
		{
			// CreateSubKey opens the key, or creates it empty on first run, so RegKey is not null
			// here.
			RegistryKey RegKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\GRemote");

			sProfile TempProfile = new sProfile();
			TabProfiles.Clear();
			int t = 0;

			// Reads numbered profiles until the first index with an empty or missing IP value. For
			// example, IP0 and IP1 set with no IP2 gives two profiles and t = 2.
			while(true)
			{
				try
				{
					TempProfile.Address = RegKey.GetValue("IP" + t.ToString(), "").ToString();
					TempProfile.Name = RegKey.GetValue("Name" + t.ToString(), "").ToString();
					TempProfile.Pass = RegKey.GetValue("Password" + t.ToString(), "").ToString();
					TempProfile.Mac = RegKey.GetValue("Mac" + t.ToString(), "").ToString();
					TempProfile.isIP = (int) RegKey.GetValue("isIP" + t.ToString(), 1);
				}
				catch
				{
					// Runs when a value of index t can't be read or cast, for example an isIP that
					// isn't stored as an integer.
					RegKey.DeleteValue("IP" + t.ToString());
					RegKey.DeleteValue("Name" + t.ToString());
					RegKey.DeleteValue("Mac" + t.ToString());
					RegKey.DeleteValue("Password" + t.ToString());
					RegKey.DeleteValue("isIP" + t.ToString());
				}

				if (TempProfile.Address != "")
				{
					TabProfiles.Add(TempProfile);
					t++;
				}
				else
					break;
			}
			try
			{
				// A "Default" value that isn't a number leaves the current index unchanged. With no
				// Default stored the first profile is taken, as Settings makes it the default.
				ProfilesIdx= Int32.Parse(RegKey.GetValue("Default", "0").ToString());
			}
			catch
			{
			}
			// With no profiles any stored Default is ignored.
			if (t == 0)
				ProfilesIdx = -1;
			RegKey.Close();
			UpdateSelectedProfile();
		}

		private void UpdateSelectedProfile()
		{
			if (ProfilesIdx == -1 || TabProfiles.Count == 0)
			{
				cbEdit.Text = "- no profiles defined -";
				return;
			}
			// Clamps a stale Default; for example, Default 5 with three profiles selects index 2.
			if (ProfilesIdx >= TabProfiles.Count)
				ProfilesIdx = TabProfiles.Count - 1;

			string TempStr;
			// isIP 1 labels the address as IP; any other value labels it BT, matching the
			// transport choice in goButton_Click.
			if (((sProfile)TabProfiles[ProfilesIdx]).isIP == 1)
				TempStr = ((sProfile)TabProfiles[ProfilesIdx]).Name + " (IP:" + ((sProfile)TabProfiles[ProfilesIdx]).Address + ")";
			else
				TempStr = ((sProfile)TabProfiles[ProfilesIdx]).Name + " (BT:" + ((sProfile)TabProfiles[ProfilesIdx]).Address + ")";

			// Caps the label at 22 characters; a 25-character text becomes its first 19 characters
			// plus "...".
			if (TempStr.Length >= 22)
				TempStr = TempStr.Substring(0, 19) + "...";
			// A MAC of 12 or more characters makes the wake button available for this profile.
			if (((sProfile)TabProfiles[ProfilesIdx]).Mac.Length >= 12)
			{
				// WOL Button
				this.wolButton.Visible = true;
				this.wolButton.Top = this.goButton.Top;
			}
			else
			{
				// WOL Button
				this.wolButton.Visible = false;
			}

			cbEdit.Text = TempStr;
			cbEdit.Refresh();
		}

		private void Welcome_Activated(object sender, System.EventArgs e)
		{
			ScreenMode ScrMode = new ScreenMode();

			// The communication timer is stopped while this screen is in front.
			if (gremote != null)
				if (gremote.CommTimer != null)
					// Stop communication timer
					gremote.CommTimer.Stop();

			ScrMode.ChangeMode(0);

			this.unhideTaskBar = true;

			Util.SetForegroundWindow(this.Handle);
			Util.SHFullScreen(this.Handle, Util.SHFS.HIDESIPBUTTON | Util.SHFS.HIDESTARTICON);
			Util.HideTaskbar();

			if (gremote != null)
			{
				// Settings may have deleted the profile last used.
				if (gremote.ProfileIdx != -1 && gremote.ProfileIdx < TabProfiles.Count)
				{
					int t = gremote.ProfileIdx;
					sProfile TempProfile = (sProfile) TabProfiles[t];

					RegistryKey RegKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\GRemote");
					TempProfile.Pass = RegKey.GetValue("Password" + t.ToString(), "").ToString();
					RegKey.Close();
					TabProfiles.RemoveAt(t);
					TabProfiles.Insert(t, TempProfile);
				}
			}
			this.TouchTitleBar.Text = "Welcome";
			// AutoReconnect is cleared before connecting, so it triggers only once.
			if (this.AutoReconnect)
			{
				this.AutoReconnect = false;
				this.goButton_Click(sender, e);
			}
		}

		private void goButton_Click(object sender, System.EventArgs e)
		{
			tGCommTransport commtr;

			int t = ProfilesIdx;
			// Keeps Welcome_Deactivate from restoring the taskbar when GRemote or Profiles takes
			// the foreground.
			unhideTaskBar = false;

			if (TabProfiles.Count <= 0)
			{
				// The last argument tells ShowNiceMessage whether the form runs at 192 DPI scale.
				Util.ShowNiceMessage("No profiles defined. Please add new profile.", "Warning", (this.CurrentAutoScaleDimensions.Height == 192));
				if (profiles == null)
				{
					profiles = new Profiles();
					profiles.ParentForm = this;
				}
				profiles.Show();
				ForceReloadApplet = true;
				return;
			}

			if (((sProfile)TabProfiles[t]).isIP == 1)
				commtr = tGCommTransport.TCPIP;
			else
				commtr = tGCommTransport.Bluetooth;
			
			this.TouchTitleBar.Text = "Please wait...";
			this.TouchTitleBar.Refresh();
			Cursor.Current = Cursors.WaitCursor;
			// Lets the "Please wait..." title and wait cursor paint before the connection work
			// blocks the UI thread.
			Application.DoEvents();
			if (gremote == null)
			{
				// For a Bluetooth profile on the Microsoft stack, the radio is made connectable
				// before connecting.
				if(((sProfile)TabProfiles[t]).isIP == 0)
				{
					if(InTheHand.Net.Bluetooth.BluetoothRadio.PrimaryRadio != null)
						if(InTheHand.Net.Bluetooth.BluetoothRadio.PrimaryRadio.SoftwareManufacturer == InTheHand.Net.Bluetooth.Manufacturer.Microsoft)
							InTheHand.Net.Bluetooth.BluetoothRadio.PrimaryRadio.Mode = InTheHand.Net.Bluetooth.RadioMode.Connectable;
				}
				this.Invalidate();
				gremote = new GRemote(((sProfile)TabProfiles[t]).Address, ((sProfile)TabProfiles[t]).Name, ((sProfile)TabProfiles[t]).Pass, ((sProfile)TabProfiles[t]).isIP, false);
				gremote.CommInit(((sProfile)TabProfiles[t]).Address, ((sProfile)TabProfiles[t]).Name, commtr);
				gremote.ParentForm = this;
			}
			else
			{
				// Address and password are copied from the selected profile, since the existing
				// GRemote may have been built for another one.
				gremote.Address = ((sProfile)TabProfiles[t]).Address;
				gremote.Password = ((sProfile)TabProfiles[t]).Pass;				
				if (this.ForceReloadApplet)
				{
					this.Invalidate();
					// A failed applet reload returns without showing GRemote, and
					// ForceReloadApplet stays set so the next attempt tries again.
					if (!gremote.LoadApplets())
					{
						Cursor.Current = Cursors.Default;
						return;
					}
					this.ForceReloadApplet = false;
				}
				gremote.CommInit(((sProfile)TabProfiles[t]).Address, ((sProfile)TabProfiles[t]).Name, commtr);
				gremote.Switch2Applet();
			}

			// ActivePanelMax of -1 signals that the connection failed.
			if (gremote.ActivePanelMax == -1)
			{
				// Connection fail
				this.TouchTitleBar.Text = "Welcome";
				TouchTitleBar.Refresh();
				Cursor.Current = Cursors.Default;
				return;
			}
			
			// Recorded so Welcome_Activated can reread this profile's password after Settings.
			gremote.ProfileIdx = ProfilesIdx;
			Cursor.Current = Cursors.Default;
			gremote.Show();
		} //goButton_Click

		private void cbLeft_Click(object sender, System.EventArgs e)
		{
			if (TabProfiles.Count <= 0)
				return;

			// Stepping left wraps from the first profile to the last; for example, index 0 of
			// three becomes 2.
			ProfilesIdx--;
			if (ProfilesIdx < 0)
				ProfilesIdx = TabProfiles.Count - 1;

			UpdateSelectedProfile();
		}

		private void cbRight_Click(object sender, System.EventArgs e)
		{
			if (TabProfiles.Count <= 0)
				return;

			// Stepping right wraps from the last profile back to index 0.
			ProfilesIdx++;
			if (ProfilesIdx >= TabProfiles.Count)
				ProfilesIdx = 0;

			UpdateSelectedProfile();
		}

		private void menuKey_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			((TouchPictureButton) sender).BackgroundImage = Properties.Resources.menuButton_pressed;
			((TouchPictureButton) sender).Refresh();
			this.MouseIsDown = true;
		}

		private void menuKey_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			((TouchPictureButton) sender).BackgroundImage = Properties.Resources.menuButton;
			((TouchPictureButton) sender).Refresh();
			
			if (!this.MouseIsDown)
				return;
			this.MouseIsDown = false;

			if (sender == this.btExit)
			{
				Cursor.Current = Cursors.WaitCursor;
				this.TouchTitleBar.Text = "Exiting, please wait...";
				this.TouchTitleBar.Refresh();
				if (gremote != null)
				{
					// Disposes the Mask bitmaps of applets with an index below ActivePanelMax
					// before the taskbar is restored and the application exits.
					for (int i=0;i < this.gremote.ActivePanelMax;i++)  // Release all bitmaps resources
						if (gremote.Applets[i].Mask != null)
							gremote.Applets[i].Mask.Dispose();
				}
				
				// Restore taskbar
				IntPtr hWndCurrent = Util.GetForegroundWindow();
				Util.SHFullScreen(hWndCurrent, Util.SHFS.SHOWSIPBUTTON | Util.SHFS.SHOWSTARTICON);
				Util.UnhideTaskbar();

				Cursor.Current = Cursors.Default;
				Application.Exit();
			}
			if (sender == this.btSettings)
			{
				Cursor.Current = Cursors.WaitCursor;
				this.unhideTaskBar = false;
				this.TouchTitleBar.Text = "Please wait...";
				this.TouchTitleBar.Refresh();
				if (profiles == null)
				{
					profiles = new Profiles();
					profiles.ParentForm = this;
				}
				profiles.Show();
				// Makes the next connect through an existing GRemote reload its applets, since
				// profiles may have changed.
				ForceReloadApplet = true;
				Cursor.Current = Cursors.Default;
			}
		}

		private void Welcome_Resize(object sender, System.EventArgs e)
		{
			// Splits the bottom row into halves; at width 480 each button is 240 wide and Settings
			// starts at x = 240.
			this.btExit.Width = this.Width / 2;
			this.btSettings.Left = this.btExit.Width;
			this.btSettings.Width = this.btExit.Width;
			
			this.btExit.Top = this.Height - this.btExit.Height;
			this.btSettings.Top = this.btExit.Top;
			this.Tlo.Width = this.Width;

		}

		private void Welcome_Deactivate(object sender, System.EventArgs e)
		{
			if (unhideTaskBar)
			{
				// Restore taskbar
				IntPtr hWndCurrent = Util.GetForegroundWindow();
				Util.SHFullScreen(hWndCurrent, Util.SHFS.SHOWSIPBUTTON | Util.SHFS.SHOWSTARTICON);
				Util.UnhideTaskbar();
				unhideTaskBar = true;
			}
		}

		private void wolButton_Click(object sender, System.EventArgs e)
		{
			// Builds a WOL from the selected profile's address and MAC, then calls SendMagic.
			WOL wol = new WOL(((sProfile)TabProfiles[ProfilesIdx]).Address, ((sProfile)TabProfiles[ProfilesIdx]).Mac);
			wol.SendMagic();
		}
	} //class
}
