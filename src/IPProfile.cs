/*
 * A full-screen form for adding a remote-computer profile: the user types a name, address and
 * optional MAC, or runs a search and picks a found host to fill them in. The search runs on the UI
 * thread. It broadcasts UDP probes and collects the replies through FindUDPRecive into SearchList,
 * then probes nearby Bluetooth devices for one service. It then rebuilds ProfilesList from
 * SearchList in the same order, so a list index is also a SearchList index. Empty text fields show
 * gray hint strings, and Add or Cancel hands control back to ParentForm.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using mirabyte.Mobile.TouchControls2;
using Microsoft.WindowsCE.Forms;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace GRemote
{
	/// <summary>
	/// Добавление нового профайла
	/// </summary>
	public class IPProfile : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TextBox edMac;
		private System.Windows.Forms.TextBox edName;
		private System.Windows.Forms.TextBox edIP;
		private TouchListBox ProfilesList;
		private TouchTitleBar TitleBar;
		private TouchButtonBar buttonBar1;
		private InputPanel SIP;
		private System.Windows.Forms.PictureBox findBg;
		private System.Windows.Forms.Label labInfo;
		private TouchPictureButton btSearch;
		private TouchPictureButton btCancel;
		private TouchPictureButton btAdd;
		private TouchPictureButton btKbd;
		private TouchPictureButton Title;
		public Profiles ParentForm;
		/// <summary>
		/// Entries found by the last search, in the order the list rows are built from them, so the
		/// selected row index picks the matching entry here.
		/// </summary>
		private ArrayList SearchList = new ArrayList();
		/// <summary>
		/// Row height in pixels for list items; the constructor sets it from the screen DPI.
		/// </summary>
		private int ItemHeight = 80;
		/// <summary>
		/// Recreated for each Bluetooth device probed, and null when creating it throws.
		/// </summary>
		private InTheHand.Net.Sockets.BluetoothClient bluetoothClient;

		private AlphaImage BTIcon;
		private AlphaImage IPIcon;
		private AlphaImage Background;
		private AlphaImage BackgroundSelected;

		public struct sIPProfile
		{
			public string Address;
			public string CompName;
			public int isIP;	//0 - BT, 1 - IP
		}

		public IPProfile()
		{
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();

			this.SearchList.Clear();

			// Every field starts out showing its hint text, which the focus handlers and
			// edName_TextChanged treat as empty.
			edName.Text = HintName;
			edIP.Text = HintAddress;
			edMac.Text = HintMac;
			// Add starts disabled, as for any hint text.
			edName_TextChanged(this, EventArgs.Empty);

			//Загрузка графики
			btAdd.BackgroundImage = global::GRemote.Properties.Resources.menuButton;
			btCancel.BackgroundImage = global::GRemote.Properties.Resources.menuButton;
			btKbd.BackgroundImage = global::GRemote.Properties.Resources.menuKbd;
			btSearch.BackgroundImage = global::GRemote.Properties.Resources.FindButtton;
			Title.BackgroundImage = global::GRemote.Properties.Resources.Title;
			BTIcon = AlphaImage.FromByteArray(global::GRemote.Properties.Resources.bt_icon);
			IPIcon = AlphaImage.FromByteArray(global::GRemote.Properties.Resources.ip_icon);

			//dpi loader
			if (this.CurrentAutoScaleDimensions.Height == 192)
			{
				// At 192 DPI, the design DPI, rows are 80 px high and the large backgrounds are
				// used. At any other DPI the small backgrounds are used, with rows of 50 px at 128
				// DPI and 40 px otherwise.
				ItemHeight = 80;
				Background = AlphaImage.FromByteArray(global::GRemote.Properties.Resources.profileBackground);
				BackgroundSelected = AlphaImage.FromByteArray(global::GRemote.Properties.Resources.profileBackground_selected);
			}
			else
			{
				Background = AlphaImage.FromByteArray(global::GRemote.Properties.Resources.profileBackground_small);
				BackgroundSelected = AlphaImage.FromByteArray(global::GRemote.Properties.Resources.profileBackground_small_selected);
				btSearch.SpaceBottom = 15;
				if (this.CurrentAutoScaleDimensions.Height == 128)
					ItemHeight = 50;
				else
					ItemHeight = 40;

				//low res small device
				if (this.Height == 240)
				{
					// On a 240-pixel-high form the title is dropped. Each control below it moves
					// up by the title height h and the list grows by h, so its bottom edge stays
					// put; for h = 40 the list top rises 40 and its height gains 40.
					int h = Title.Height;
					Title.Visible = false;
					TitleBar.Visible = false;
					edIP.Top -= h;
					edName.Top -= h;
					edMac.Top -= h;
					findBg.Top -= h;
					btSearch.Top -= h;
					ProfilesList.Top -= h;
					ProfilesList.Height += h;
				}
			}

			ProfilesList.Focus();
			// Mono scales the form before its controls, so they are laid out again at the scaled size.
			IPProfile_Resize(this, EventArgs.Empty);

		}

		private void btSearch_Click(object sender, System.EventArgs e)
		{
			int i;

			// The buttons stay disabled for the whole blocking search. Search and Cancel come back
			// at the end, but Add stays disabled until a row is picked or valid text is typed.
			btSearch.ForeColor = Color.Gray;
			btSearch.Enabled = false;
			btAdd.Enabled = false;
			btAdd.ForeColor = Color.DimGray;
			btCancel.Enabled = false;
			btSearch.Refresh();

			Cursor.Current = Cursors.WaitCursor;

			labInfo.Text = "Searching network...";
			labInfo.Visible = true;
			labInfo.Refresh();

			UDPComm fComm = new UDPComm("");

			try
			{
				// If creating the client throws, it stays null and every Bluetooth step below is
				// skipped.
				bluetoothClient = new InTheHand.Net.Sockets.BluetoothClient();
			}
			catch
			{
				bluetoothClient = null;
			}

			InTheHand.Net.Sockets.BluetoothDeviceInfo[] peers = new InTheHand.Net.Sockets.BluetoothDeviceInfo[] {};
			InTheHand.Net.Bluetooth.RadioMode prevBtMode = InTheHand.Net.Bluetooth.RadioMode.PowerOff;

			// The radio is switched to discoverable only on the Microsoft stack. Its previous mode
			// is saved and is put back at the end under the same test.
			if ((bluetoothClient != null) && (InTheHand.Net.Bluetooth.BluetoothRadio.PrimaryRadio != null) && (InTheHand.Net.Bluetooth.BluetoothRadio.PrimaryRadio.SoftwareManufacturer == InTheHand.Net.Bluetooth.Manufacturer.Microsoft))
			{
				prevBtMode = InTheHand.Net.Bluetooth.BluetoothRadio.PrimaryRadio.Mode;
				InTheHand.Net.Bluetooth.BluetoothRadio.PrimaryRadio.Mode = InTheHand.Net.Bluetooth.RadioMode.Discoverable;
			}
			

			// Replies reach FindUDPRecive while listening. Ten broadcasts 300 ms apart keep the
			// listener open for about 3 seconds.
			fComm.OnDataReceived += new ReceivedHandler(this.FindUDPRecive);
			fComm.StartListen();
			SearchList.Clear();
			for (i = 0; i < 10; i++)
			{
				System.Threading.Thread.Sleep(300);
				fComm.SendBroadcastMessage();
			}
			fComm.StopListen();

			//Если есть блютус, то поспреашиваем
			if ((bluetoothClient != null) && (InTheHand.Net.Bluetooth.BluetoothRadio.PrimaryRadio != null))
			{
				labInfo.Text = "Discovering bluetooth devices...";
				labInfo.Refresh();

				// Asks for at most 10 devices, then tries each one in turn.
				peers = bluetoothClient.DiscoverDevices(10);

				labInfo.Text = "Checking bluetooth services...";
				labInfo.Refresh();

				for (i = 0; i < peers.Length; i++)
				{
					sProfile p = new sProfile();

					p.Address = peers[i].DeviceAddress.ToString();
					p.Name = peers[i].DeviceName;
					p.isIP = 0;

					try
					{
						// The device address text is parsed back as a hex number. A device is
						// listed only if a connect to the fixed service GUID succeeds; any failure
						// skips it silently.
						InTheHand.Net.BluetoothAddress addr = new InTheHand.Net.BluetoothAddress(long.Parse(p.Address, System.Globalization.NumberStyles.HexNumber));
						bluetoothClient.Connect(new InTheHand.Net.BluetoothEndPoint(addr, new Guid("{71D47FA1-87B6-4629-AB78-52656d6f7465}")));

						SearchList.Add(p);
					}
					catch 
					{
					}
					finally
					{
						// The client is closed after each try; a closed client cannot connect again, so
						// the next device gets a new one.
						bluetoothClient.Close();
						bluetoothClient = new InTheHand.Net.Sockets.BluetoothClient();
					}

				}
			}

			// The list is rebuilt from SearchList in order, keeping row indices aligned with
			// SearchList entries.
			ProfilesList.PrepareAnimation();
			ProfilesList.Items.Clear();

			for (i = 0; i < SearchList.Count; i++)
				AddProfileToList(((sProfile)SearchList[i]).Name, ((sProfile)SearchList[i]).Address, ((sProfile)SearchList[i]).isIP);

			btSearch.ForeColor = Color.Gainsboro;
			btSearch.Enabled = true;
			btCancel.Enabled = true;
			btSearch.Refresh();

			// Same test as when the mode was saved, so the restore only happens if the mode was
			// actually changed.
			if ((bluetoothClient != null) && (InTheHand.Net.Bluetooth.BluetoothRadio.PrimaryRadio != null) && (InTheHand.Net.Bluetooth.BluetoothRadio.PrimaryRadio.SoftwareManufacturer == InTheHand.Net.Bluetooth.Manufacturer.Microsoft))
			{
				labInfo.Text = "Restoring bluetooth state...";
				labInfo.Refresh();
				InTheHand.Net.Bluetooth.BluetoothRadio.PrimaryRadio.Mode = prevBtMode;
			}
			if (bluetoothClient != null)
				bluetoothClient.Close();
			labInfo.Text = "";
			labInfo.Visible = false;
			Cursor.Current = Cursors.Default;
			ProfilesList.UpdateList(AnimationDirection.FadeIn);
		}

		/// <summary>
		/// Uses the IP icon when isIP is 1 and the Bluetooth icon otherwise; the row's second line
		/// is "Address:" followed by the address.
		/// </summary>
		private void AddProfileToList(string name, string address, int isIP)
		{
			AlphaImage aimg;

			if (isIP == 1)
				aimg = IPIcon;
			else
				aimg = BTIcon;

			SettingsItem si = new SettingsItem(ProfilesList, name, "Address:" + address, aimg, null, Background, BackgroundSelected, ItemHeight);
			ProfilesList.Items.Add(si);
		}

		/// <summary>
		/// Runs for each UDP reply during a search and may append to SearchList. An EchoSearchRes
		/// reply stores the sender's host, taken from the RemoteHost text before the first ':' (so
		/// "host:port" gives "host"), and is skipped when the same host and name are already
		/// stored. An EchoSearchResAuto reply stores the address "auto" and is skipped when that
		/// name is already stored as "auto". For example, "PC!AB" splits into name "PC" and mac
		/// "AB".
		/// </summary>
		private void FindUDPRecive(object sender, ReceivedEventArgs e)
		{
			string text, address, name;

			string[] parts;

			string mac = "";
			byte[] data = e.Data;

			// The first byte is the reply type; the rest is ASCII, either "name" or
			// "name!mac". A '!' at index 0 is not treated as a separator, so the whole text
			// becomes the name.
			if (data[0] == System.Convert.ToByte(FType.EchoSearchRes))
			{
				text = e.RemoteHost.ToString();
				address = text.Substring(0, text.IndexOf(':'));
				text = System.Text.Encoding.ASCII.GetString(data, 1, e.Len - 1);
				if (text.IndexOf('!') > 0)
				{
					parts = text.Split(new char[] { '!' });
					name = parts[0];
					mac = parts[1];
				}
				else
				{
					name = text;
				}

				for (int i = 0; i < SearchList.Count; i++)
					if ((((sProfile)SearchList[i]).Address == address) && (((sProfile)SearchList[i]).Name == name))
						return;

				sProfile newProfile = new sProfile();
				newProfile.Address = address;
				newProfile.Name = name;
				newProfile.Mac = mac;
				newProfile.isIP = 1;
				SearchList.Add(newProfile);
			}

			if (data[0] == System.Convert.ToByte(FType.EchoSearchResAuto))
			{
				text = e.RemoteHost.ToString();
				address = text.Substring(0, text.IndexOf(':'));
				text = System.Text.Encoding.ASCII.GetString(data, 1, e.Len - 1);
				if (text.IndexOf('!') > 0)
				{
					parts = text.Split(new char[] { '!' });
					name = parts[0];
					mac = parts[1];
				}
				else
				{
					name = text;
				}

				for (int i = 0; i < SearchList.Count; i++)
					if ((((sProfile)SearchList[i]).Address == "auto") && (((sProfile)SearchList[i]).Name == name))
						return;

				sProfile newProfile = new sProfile();
				newProfile.Address = "auto";
				newProfile.Name = name;
				newProfile.Mac = mac;
				newProfile.isIP = 1;
				SearchList.Add(newProfile);
			}

		}

		/// <summary>
		/// Handles TextChanged for both edName and edIP. Add needs a non-empty, non-hint name and
		/// address, while the MAC is optional; for example, name "Den" with address "(address)"
		/// leaves Add disabled.
		/// </summary>
		private void edName_TextChanged(object sender, System.EventArgs e)
		{
			if ((edName.Text.Length > 0) && (edIP.Text.Length > 0) && (edName.Text != HintName) && (edIP.Text != HintAddress))
			{
				btAdd.Enabled = true;
				btAdd.ForeColor = Color.Silver;
			}
			else
			{
				btAdd.Enabled = false;
				btAdd.ForeColor = Color.DimGray;
			}

			// A new font is made only when the field switches between its hint and a real text.
			if (edName.Text == HintName && edName.Font.Bold)
				edName.Font = new Font(edName.Font.Name, edName.Font.Size, FontStyle.Regular);
			else if (edName.Text != HintName && !edName.Font.Bold)
				edName.Font = new Font(edName.Font.Name, edName.Font.Size, FontStyle.Bold);

			if (edMac.Text == HintMac && edMac.Font.Bold)
				edMac.Font = new Font(edMac.Font.Name, edMac.Font.Size, FontStyle.Regular);
			else if (edMac.Text != HintMac && !edMac.Font.Bold)
				edMac.Font = new Font(edMac.Font.Name, edMac.Font.Size, FontStyle.Bold);

			if (edIP.Text == HintAddress && edIP.Font.Bold)
				edIP.Font = new Font(edIP.Font.Name, edIP.Font.Size, FontStyle.Regular);
			else if (edIP.Text != HintAddress && !edIP.Font.Bold)
				edIP.Font = new Font(edIP.Font.Name, edIP.Font.Size, FontStyle.Bold);
	
		}
		
		/// <summary>
		/// Shows the pressed image while the button is held; MouseUp restores the image and
		/// performs the action.
		/// </summary>
		private void menuKey_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			((TouchPictureButton)sender).BackgroundImage = global::GRemote.Properties.Resources.menuButton_pressed;
			((TouchPictureButton)sender).Refresh();
		}
		/// <summary>
		/// Кнопка меню было отпущена
		/// </summary>
		private void menuKey_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			((TouchPictureButton)sender).BackgroundImage = global::GRemote.Properties.Resources.menuButton;
			((TouchPictureButton)sender).Refresh();

			if (sender==btAdd)
			{
				// The selected row index doubles as the SearchList index.
				int idx = ProfilesList.SelectedIndex;

				// These checks catch only empty text; hint text already keeps Add disabled through
				// edName_TextChanged.
				if (edName.Text.Length <= 0)
				{
					Util.ShowNiceMessage("Please enter profile name!!!", "Error", this.CurrentAutoScaleDimensions.Height == 192);
					return;
				}

				if (edIP.Text.Length <= 0)
				{
					Util.ShowNiceMessage("Please enter address!!!", "Error", this.CurrentAutoScaleDimensions.Height == 192);
					return;
				}

				// The connection type comes from the selected entry, even if the fields were
				// edited afterwards. With no selection it is 1 (IP).
				int bt;
				if (idx != -1)
					bt = ((sProfile)SearchList[idx]).isIP;
				else
					bt = 1;

				string mac = "";
				// The hint text is never saved; an untouched MAC field becomes "".
				if (edMac.Text != HintMac)
					mac = edMac.Text;

				// The parent stores the profile. This form then closes and disposes, and the
				// parent is shown, its ipProfile reference cleared and its options reloaded with a
				// leftward animation.
				ParentForm.AddProfile(edName.Text, edIP.Text, mac, bt);
				Close();
				Dispose();
				this.ParentForm.BringToFront();
				this.ParentForm.Show();
				this.ParentForm.ipProfile = null;
				this.ParentForm.LoadProfileOptions(AnimationDirection.Left);
			}
			// Cancel does the same hand-back to the parent without saving anything.
			if (sender == btCancel)
			{
				Close();
				Dispose();
				this.ParentForm.BringToFront();
				this.ParentForm.Show();
				this.ParentForm.ipProfile = null;
				this.ParentForm.LoadProfileOptions(AnimationDirection.Left);
			}
		}

		private void btKbd_Click(object sender, System.EventArgs e)
		{
			// Shows the soft input panel.
			SIP.Enabled = true;
		}

		/// <summary>
		/// Each field's GotFocus and LostFocus pair keeps the placeholder rule. Focus clears a
		/// hint, and leaving a field empty puts its hint back in gray.
		/// </summary>
		private void edName_GotFocus(object sender, System.EventArgs e)
		{
			if (edName.Text == HintName)
				edName.Text = "";
			edName.ForeColor = Color.Black;
		}

		private void edName_LostFocus(object sender, System.EventArgs e)
		{
			if (edName.Text == "")
			{
				edName.Text = HintName;
				edName.ForeColor = Color.Gray;
			}
			else
			{
				edName.ForeColor = Color.Black;
			}
			// Setting SelectionStart to 50 places the caret at index 50, which for shorter text
			// means its end.
			edName.SelectionStart = 50;
		}

		private void edIP_GotFocus(object sender, System.EventArgs e)
		{
			if (edIP.Text == HintAddress)
				edIP.Text = "";
			edIP.ForeColor = Color.Black;
		}

		private void edIP_LostFocus(object sender, System.EventArgs e)
		{
			if (edIP.Text == "")
			{
				edIP.Text = HintAddress;
				edIP.ForeColor = Color.Gray;
			}
			else
			{
				edIP.ForeColor = Color.Black;
			}
			edIP.SelectionStart = 50;
		}

		private void edMac_GotFocus(object sender, System.EventArgs e)
		{
			if (edMac.Text == HintMac)
				edMac.Text = "";
			edMac.ForeColor = Color.Black;
		}

		private void edMac_LostFocus(object sender, System.EventArgs e)
		{
			if (edMac.Text == "")
			{
				edMac.Text = HintMac;
				edMac.ForeColor = Color.Gray;
			}
			else
			{
				edMac.ForeColor = Color.Black;
			}

			edMac.SelectionStart = 50;
		}

		private void IPProfile_Resize(object sender, EventArgs e)
		{
			// Cancel sits at the left, the keyboard button in the middle and Add at the right,
			// with Add and Cancel sharing what the keyboard button leaves. On a 480-wide form with
			// a 96-wide keyboard button, each gets 192: Cancel spans 0–192, Kbd 192–288 and Add
			// 288–480.
			btAdd.Width = (this.Width - btKbd.Width) / 2;
			btCancel.Width = btAdd.Width;

			btKbd.Left = btCancel.Width;
			btAdd.Left = btKbd.Left + btKbd.Width;

			// All three buttons are pinned to the bottom edge whatever their height.
			btAdd.Top = this.Height - btAdd.Height;
			btKbd.Top = this.Height - btKbd.Height;
			btCancel.Top = this.Height - btCancel.Height;
		}

		private void ProfilesList_OnSelectedIndexChanged(object sender, int oldIndex, int newIndex)
		{
			// A deselection (-1) leaves the fields as they are.
			if (newIndex == -1)
				return;

			// Setting edName.Text runs edName_TextChanged, which updates the fonts. Add is then
			// enabled outright.
			edName.Text = ((sProfile)SearchList[newIndex]).Name;
			edIP.Text = ((sProfile)SearchList[newIndex]).Address;
			edMac.Text = ((sProfile)SearchList[newIndex]).Mac;

			edName.ForeColor = Color.Black;
			edIP.ForeColor = Color.Black;
			edMac.ForeColor = Color.Black;

			btAdd.Enabled = true;
			btAdd.ForeColor = Color.Silver;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Disposes designer components only on an explicit dispose.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Designer layout for a 480x640 client at 192 DPI. AutoScaleMode.Dpi rescales it on other
		/// screens, and the constructor and IPProfile_Resize adjust it further. edIP shares
		/// edName's TextChanged handler, while edMac has none.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IPProfile));
			this.edMac = new System.Windows.Forms.TextBox();
			this.edName = new System.Windows.Forms.TextBox();
			this.edIP = new System.Windows.Forms.TextBox();
			this.ProfilesList = new TouchListBox();
			this.TitleBar = new TouchTitleBar();
			this.buttonBar1 = new TouchButtonBar();
			this.SIP = new InputPanel();
			this.findBg = new System.Windows.Forms.PictureBox();
			this.labInfo = new System.Windows.Forms.Label();
			this.btSearch = new TouchPictureButton();
			this.btCancel = new TouchPictureButton();
			this.btAdd = new TouchPictureButton();
			this.btKbd = new TouchPictureButton();
			this.Title = new TouchPictureButton();
			this.SuspendLayout();
			// 
			// edMac
			// 
			this.edMac.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.edMac.BackColor = System.Drawing.Color.White;
			this.edMac.Font = new System.Drawing.Font("Courier New", 10F, System.Drawing.FontStyle.Regular);
			this.edMac.ForeColor = System.Drawing.Color.Gray;
			this.edMac.Location = new System.Drawing.Point(9, 192);
			this.edMac.Name = "edMac";
			this.edMac.Size = new System.Drawing.Size(311, 43);
			this.edMac.TabIndex = 37;
			this.edMac.Text = "(passwd-optional)";
			this.edMac.GotFocus += new System.EventHandler(this.edMac_GotFocus);
			this.edMac.LostFocus += new System.EventHandler(this.edMac_LostFocus);
			// 
			// edName
			// 
			this.edName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.edName.BackColor = System.Drawing.Color.White;
			this.edName.Font = new System.Drawing.Font("Courier New", 10F, System.Drawing.FontStyle.Regular);
			this.edName.ForeColor = System.Drawing.Color.Gray;
			this.edName.Location = new System.Drawing.Point(9, 88);
			this.edName.Name = "edName";
			this.edName.Size = new System.Drawing.Size(311, 43);
			this.edName.TabIndex = 35;
			this.edName.Text = HintName;
			this.edName.TextChanged += new System.EventHandler(this.edName_TextChanged);
			this.edName.GotFocus += new System.EventHandler(this.edName_GotFocus);
			this.edName.LostFocus += new System.EventHandler(this.edName_LostFocus);
			// 
			// edIP
			// 
			this.edIP.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.edIP.BackColor = System.Drawing.Color.White;
			this.edIP.Font = new System.Drawing.Font("Courier New", 10F, System.Drawing.FontStyle.Regular);
			this.edIP.ForeColor = System.Drawing.Color.Gray;
			this.edIP.Location = new System.Drawing.Point(9, 140);
			this.edIP.Name = "edIP";
			this.edIP.Size = new System.Drawing.Size(311, 43);
			this.edIP.TabIndex = 36;
			this.edIP.Text = HintAddress;
			this.edIP.TextChanged += new System.EventHandler(this.edName_TextChanged);
			this.edIP.GotFocus += new System.EventHandler(this.edIP_GotFocus);
			this.edIP.LostFocus += new System.EventHandler(this.edIP_LostFocus);
			// 
			// ProfilesList
			// 
			this.ProfilesList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.ProfilesList.BackColor = System.Drawing.Color.Gainsboro;
			this.ProfilesList.CacheDistance = 100;
			this.ProfilesList.Location = new System.Drawing.Point(0, 249);
			this.ProfilesList.Name = "ProfilesList";
			this.ProfilesList.ScrollBarColor = System.Drawing.Color.Gray;
			this.ProfilesList.SelectedIndex = -1;
			this.ProfilesList.SelectionTimerInterval = 200;
			this.ProfilesList.Size = new System.Drawing.Size(480, 308);
			this.ProfilesList.TabIndex = 0;
			this.ProfilesList.UseCache = true;
			this.ProfilesList.OnSelectedIndexChanged += new TouchListBox.SelectedIndexChanged(this.ProfilesList_OnSelectedIndexChanged);
			// 
			// TitleBar
			// 
			this.TitleBar.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.TitleBar.BackgroundImage = global::GRemote.Properties.Resources.empty;
			this.TitleBar.Font = new System.Drawing.Font("Tahoma", 13F, System.Drawing.FontStyle.Regular);
			this.TitleBar.ForeColor = System.Drawing.Color.Silver;
			this.TitleBar.HorizontalAlignment = System.Drawing.StringAlignment.Near;
			this.TitleBar.LeftButtonShow = false;
			this.TitleBar.LeftButtonTextSpacing = 0;
			this.TitleBar.Location = new System.Drawing.Point(0, 0);
			this.TitleBar.Name = "TitleBar";
			this.TitleBar.RightButtonShow = false;
			this.TitleBar.RightButtonTextSpacing = 0;
			this.TitleBar.Size = new System.Drawing.Size(480, 80);
			this.TitleBar.SpaceLeft = 0;
			this.TitleBar.SpaceRight = 0;
			this.TitleBar.TabIndex = 51;
			this.TitleBar.Text = "TouchTitleBar1";
			this.TitleBar.TitleText = "";
			this.TitleBar.VerticalAlignment = System.Drawing.StringAlignment.Near;
			// 
			// buttonBar1
			// 
			this.buttonBar1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.buttonBar1.BackgroundImage = global::GRemote.Properties.Resources.empty;
			this.buttonBar1.ButtonsVisible = true;
			this.buttonBar1.HorizontalAlignment = TouchButtonBar.HorizontalButtonAlignment.Right;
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
			this.buttonBar1.VerticalAlignment = TouchButtonBar.VerticalButtonAlignment.Center;
			// 
			// findBg
			// 
			this.findBg.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.findBg.Image = ((System.Drawing.Image)(resources.GetObject("findBg.Image")));
			this.findBg.Location = new System.Drawing.Point(0, 80);
			this.findBg.Name = "findBg";
			this.findBg.Size = new System.Drawing.Size(480, 167);
			this.findBg.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// labInfo
			// 
			this.labInfo.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.labInfo.BackColor = System.Drawing.Color.Gainsboro;
			this.labInfo.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.labInfo.Location = new System.Drawing.Point(0, 509);
			this.labInfo.Name = "labInfo";
			this.labInfo.Size = new System.Drawing.Size(480, 40);
			this.labInfo.Text = "Searching network";
			this.labInfo.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.labInfo.Visible = false;
			// 
			// btSearch
			// 
			this.btSearch.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btSearch.BackgroundImage")));
			this.btSearch.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
			this.btSearch.ForeColor = System.Drawing.Color.Silver;
			this.btSearch.Location = new System.Drawing.Point(326, 89);
			this.btSearch.Name = "btSearch";
			this.btSearch.ShowBackgroundImage = true;
			this.btSearch.ShowIcon = false;
			this.btSearch.Size = new System.Drawing.Size(146, 146);
			this.btSearch.SpaceBottom = 30;
			this.btSearch.SpaceIcon = 2;
			this.btSearch.SpaceLeft = 4;
			this.btSearch.SpaceRight = 4;
			this.btSearch.SpaceTop = 2;
			this.btSearch.TabIndex = 58;
			this.btSearch.Text = "Find...";
			this.btSearch.TextAlignmentH = System.Drawing.StringAlignment.Center;
			this.btSearch.TextAlignmentV = System.Drawing.StringAlignment.Far;
			this.btSearch.TransparentBackgroundImage = false;
			this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
			// 
			// btCancel
			// 
			this.btCancel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btCancel.BackgroundImage")));
			this.btCancel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
			this.btCancel.ForeColor = System.Drawing.Color.Silver;
			this.btCancel.Location = new System.Drawing.Point(0, 560);
			this.btCancel.Name = "btCancel";
			this.btCancel.ShowBackgroundImage = true;
			this.btCancel.ShowIcon = true;
			this.btCancel.Size = new System.Drawing.Size(192, 80);
			this.btCancel.SpaceBottom = 4;
			this.btCancel.SpaceIcon = 2;
			this.btCancel.SpaceLeft = 4;
			this.btCancel.SpaceRight = 4;
			this.btCancel.SpaceTop = 4;
			this.btCancel.TabIndex = 61;
			this.btCancel.Text = "Cancel";
			this.btCancel.TextAlignmentH = System.Drawing.StringAlignment.Center;
			this.btCancel.TextAlignmentV = System.Drawing.StringAlignment.Center;
			this.btCancel.TransparentBackgroundImage = false;
			this.btCancel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.menuKey_MouseDown);
			this.btCancel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.menuKey_MouseUp);
			// 
			// btAdd
			// 
			this.btAdd.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btAdd.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btAdd.BackgroundImage")));
			this.btAdd.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
			this.btAdd.ForeColor = System.Drawing.Color.Silver;
			this.btAdd.Location = new System.Drawing.Point(288, 560);
			this.btAdd.Name = "btAdd";
			this.btAdd.ShowBackgroundImage = true;
			this.btAdd.ShowIcon = true;
			this.btAdd.Size = new System.Drawing.Size(192, 80);
			this.btAdd.SpaceBottom = 4;
			this.btAdd.SpaceIcon = 2;
			this.btAdd.SpaceLeft = 4;
			this.btAdd.SpaceRight = 4;
			this.btAdd.SpaceTop = 4;
			this.btAdd.TabIndex = 64;
			this.btAdd.Text = "Add";
			this.btAdd.TextAlignmentH = System.Drawing.StringAlignment.Center;
			this.btAdd.TextAlignmentV = System.Drawing.StringAlignment.Center;
			this.btAdd.TransparentBackgroundImage = false;
			this.btAdd.MouseDown += new System.Windows.Forms.MouseEventHandler(this.menuKey_MouseDown);
			this.btAdd.MouseUp += new System.Windows.Forms.MouseEventHandler(this.menuKey_MouseUp);
			// 
			// btKbd
			// 
			this.btKbd.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btKbd.BackgroundImage")));
			this.btKbd.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
			this.btKbd.ForeColor = System.Drawing.Color.Silver;
			this.btKbd.Location = new System.Drawing.Point(186, 560);
			this.btKbd.Name = "btKbd";
			this.btKbd.ShowBackgroundImage = true;
			this.btKbd.ShowIcon = true;
			this.btKbd.Size = new System.Drawing.Size(96, 80);
			this.btKbd.SpaceBottom = 4;
			this.btKbd.SpaceIcon = 2;
			this.btKbd.SpaceLeft = 4;
			this.btKbd.SpaceRight = 4;
			this.btKbd.SpaceTop = 4;
			this.btKbd.TabIndex = 65;
			this.btKbd.TextAlignmentH = System.Drawing.StringAlignment.Center;
			this.btKbd.TextAlignmentV = System.Drawing.StringAlignment.Center;
			this.btKbd.TransparentBackgroundImage = false;
			this.btKbd.Click += new System.EventHandler(this.btKbd_Click);
			// 
			// Title
			// 
			this.Title.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("Title.BackgroundImage")));
			this.Title.Font = new System.Drawing.Font("Tahoma", 13F, System.Drawing.FontStyle.Regular);
			this.Title.ForeColor = System.Drawing.Color.Silver;
			this.Title.Location = new System.Drawing.Point(0, 0);
			this.Title.Name = "Title";
			this.Title.ShowBackgroundImage = true;
			this.Title.ShowIcon = true;
			this.Title.Size = new System.Drawing.Size(480, 80);
			this.Title.SpaceBottom = 4;
			this.Title.SpaceIcon = 2;
			this.Title.SpaceLeft = 4;
			this.Title.SpaceRight = 4;
			this.Title.SpaceTop = 4;
			this.Title.TabIndex = 66;
			this.Title.Text = "Add computer...";
			this.Title.TextAlignmentH = System.Drawing.StringAlignment.Center;
			this.Title.TextAlignmentV = System.Drawing.StringAlignment.Center;
			this.Title.TransparentBackgroundImage = false;
			// 
			// IPProfile
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.Color.Silver;
			this.ClientSize = new System.Drawing.Size(480, 640);
			this.Controls.Add(this.Title);
			this.Controls.Add(this.btKbd);
			this.Controls.Add(this.btAdd);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btSearch);
			this.Controls.Add(this.labInfo);
			this.Controls.Add(this.buttonBar1);
			this.Controls.Add(this.TitleBar);
			this.Controls.Add(this.ProfilesList);
			this.Controls.Add(this.edIP);
			this.Controls.Add(this.edName);
			this.Controls.Add(this.edMac);
			this.Controls.Add(this.findBg);
			this.Location = new System.Drawing.Point(0, 0);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "IPProfile";
			this.Text = "Add profile...";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Resize += new System.EventHandler(this.IPProfile_Resize);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Placeholder texts compared against the field contents. A field holding exactly its hint
		/// counts as empty, so typing "(address)" keeps Add disabled.
		/// </summary>
		private const string HintName = "(profile name)";
		private const string HintAddress = "(address)";
		private const string HintMac = "(mac address)";
	}
}
