/*
 * Runs the phone side of a remote control. A full-screen form shows a skin image for each applet
 * and turns touches, keys, pinch distance and accelerometer readings into short byte frames sent
 * through tGComm, each starting with an FType code. Skins are folders of numbered PNGs with color
 * masks; LoadApplets must run before Switch2Applet, which picks the image, rotates the screen when
 * needed and, for player or explorer applets, asks the computer for a list. Received frames arrive
 * through OnGCommRecive, are moved onto the form's thread, and drive authentication, panel
 * switching, touchpad and scroll areas and list filling. A one-second Timer sends keep-alives and
 * scrolls the title, while CommTimer counts toward a timeout whose outcome depends on CommState:
 * the password form or a return to the Welcome window.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using mirabyte.Mobile.TouchControls2;
using System.IO;
using System.Text;
using Microsoft.Win32;

namespace GRemote {
	/// <summary>
	/// Main remote control window.
	/// </summary>
	public class GRemote : System.Windows.Forms.Form {
		// Constant variables
		const int df_Timeout = 15;			// Connection timeout in seconds

		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Ticks every 1000 ms, as set in InitializeComponent; Timer_Tick sends the keep-alive only
		/// while TimerState is Idle, and disables the timer once the form is hidden.
		/// </summary>
		private System.Windows.Forms.Timer		Timer;
		/// <summary>
		/// Enabled for OpenSipKeyboard frames and for the password form, and disabled again by
		/// HidePasswordForm.
		/// </summary>
		private Microsoft.WindowsCE.Forms.InputPanel	SIP;
		private Microsoft.WindowsCE.Forms.HardwareButton hwKeys;
		/// <summary>
		/// Hidden text box placed outside the client area; it keeps focus, so key events and typed
		/// text reach the GRemote_Key handlers and kh_TextChanged.
		/// </summary>
		private System.Windows.Forms.TextBox	kh;
		/// <summary>
		/// Fills the form with the current applet image; its mouse events go to the same handlers
		/// as the form, so touches are checked against the applet's mask.
		/// </summary>
		private System.Windows.Forms.PictureBox	bg;
		private mirabyte.Mobile.TouchControls2.TouchListBox	ExList;
		private mirabyte.Mobile.TouchControls2.TouchTitleBar ExListTitle;
		private mirabyte.Mobile.TouchControls2.TouchPictureButton btPleaseWait;
		private mirabyte.Mobile.TouchControls2.TouchPictureButton btOK;
		private mirabyte.Mobile.TouchControls2.TouchPictureButton btCancel;
		private System.Windows.Forms.TextBox edPassword;
		/// <summary>
		/// Counts gMouse and gRace ticks in WakeUpDevice and is reset to 0 once it passes 100.
		/// </summary>
		private int WakeUpTimer = 0;				// Need for wake up device

		public string		Address;
		/// <summary>
		/// Appended to "Password" as the registry value name when btOK_Click stores a new password,
		/// so each profile keeps its own.
		/// </summary>
		public int		ProfileIdx = -1;		// Internal storage index variable
		/// <summary>
		/// Passed to ScreenMode.ChangeMode when a sideways applet is shown on a portrait form; a
		/// KeyboardMode frame sets it to 90 when its byte is 1 and to 270 otherwise.
		/// </summary>
		private int		Orientation = 90;		// For dynamic rotation feature

		/// <summary>
		/// When false, touchpad drags are sent as mRawMoveXY offsets from the touch-down point
		/// instead of scaled MouseMove steps; IbmTP frames set it.
		/// </summary>
		public bool		NormalTouchpad = true;		// Mouse move or absolute enable/disable flag
		/// <summary>
		/// Started by OnActivated and HidePasswordForm with (50, 300); received frames zero its
		/// count, and its OnTimeout handler acts on CommState.
		/// </summary>
		public cStoper		CommTimer = new cStoper();	// Communication timeout counter, used with dialog

		/// <summary>
		/// Null until the constructor finishes loading, Idle in normal use, and RotateReq between a
		/// mode change in Switch2Applet and the Resize that follows; the touch, key and keep-alive
		/// paths all require Idle.
		/// </summary>
		private tTimerState	TimerState;			// Frames sending flag
		public Welcome		ParentForm;			// Holds reference to parent welcome window
		/// <summary>
		/// Filled from index 0 upward by LoadApplets, which loads at most 30 applets.
		/// </summary>
		public tAppletInfo[]	Applets = new tAppletInfo[30];	// Loaded applets
		/// <summary>
		/// Holds the count of loaded applets after LoadApplets (4 for 0.png to 3.png) and -1 before
		/// that; valid panel indices are below it.
		/// </summary>
		public int		ActivePanelMax = -1;		// Maximum number of applets - 1
		public string		Password;			// Correct password
		/// <summary>
		/// Written by the receive handler, OnActivated and btOK_Click; AuthTimer_OnTimeout reads it
		/// to choose between a timeout error, a lost-connection error and the password form.
		/// </summary>
		private FType		CommState;			// What are we now doing...		As bad as it is :(
		/// <summary>
		/// Stack of earlier panel indices with BackPanelsCount as its fill level; when it is full,
		/// the next push drops the oldest entry.
		/// </summary>
		private int[]		BackPanels = new int[10];	// SwitchToPrevApplet
		/// <summary>
		/// Bytes 1 to 4 keep the panel and mask color of the last touch-down, so the AnyMouseUp
		/// frame repeats them.
		/// </summary>
		private byte[]		MouseDownFrame = new byte[6];	// Last mouse down frame
		public tGComm		GComm;				// Communication object
		public Sensors.IGSensor mySensor;			// Gravity sensor object
		private Sensors.GVector	gvector;
		private System.Windows.Forms.Timer GMouseTimer;		// Sends Accelerometer data to computer
		private System.Windows.Forms.Timer GRaceTimer;		// Sends Accelerometer data to computer
		/// <summary>
		/// Byte 0 is a panel index and bytes 1 to 3 are the mask color that marks the touchpad area
		/// on that panel, copied from a TouchPadEn frame.
		/// </summary>
		private byte[]		TouchPadEnFrame = new byte[6];	// Active area definition for Touchmouse
		private byte[]		ScrollEnFrame = new byte[6];	// Active area definition for Scroll
		/// <summary>
		/// Form width divided by the mask width of applet 0. Touch coordinates are divided by it to
		/// find the mask pixel, so a 240-wide mask on a 480-wide form gives 2.
		/// </summary>
		public float		MaskDiv;			// Mask scale
		/// <summary>
		/// Form width divided by the image width of applet 0; list title images are scaled by it.
		/// </summary>
		public float		ImgDiv;				// Image scale
		/// <summary>
		/// -1 until the first touch-down; after that, TouchPadEn and ScrollEn frames use the last
		/// touch point to start moving or scrolling at once.
		/// </summary>
		private int		lastX = -1;			// Coordinates when standby
		private int		lastY = -1;			// 
		private int		ActivePanel;			// Number of currently active applet
		public int		LastPanel;			// Number of previously active applet, used by rotator
		private int		BackPanelsCount;		// Step back counter
		private string		skin_path;			// Directory containing skin, loaded from local settings

		// Applet info, local storage for os
		private mirabyte.Mobile.TouchControls2.AlphaImage FolderIcon;
		private mirabyte.Mobile.TouchControls2.AlphaImage FileIcon;
		private mirabyte.Mobile.TouchControls2.AlphaImage SoundIcon;
		private mirabyte.Mobile.TouchControls2.AlphaImage VideoIcon;
		private AnimationDirection SlideDir = AnimationDirection.None;

		private int ItemHeight;					// Explorer item height
		public tTouchPadInfo	TPadInfo;			// Touchpad temporary data

		private bool		InvertColors;			// Depends on display mode
		private string		WinampTrack;			// Winamp track
		private int		WinampTrackLen;			// Winamp track len in seconds
		private int		WinampTrackPos;			// Current position in seconds
		private int		WinampRollPos;			// Marquee functionality
		private bool		WinampAddTime;			// Do we also show cur and maxlen

		/// <summary>
		/// Number of the next list entry; ExListBegin seeds it and each ExListEntry adds one, so
		/// player tracks are numbered from ExListPos + 1.
		/// </summary>
		private int		ExListPos;			// Current emplement position
		/// <summary>
		/// Index of the last tapped list item, or -1 after a list ends; a second tap on the same
		/// index sends ExListSelect.
		/// </summary>
		private int		ExListSelected;			// Current selected item position
		tExListType		ExListType;			// List type: explorer/winamp
		/// <summary>
		/// Timer ticks left before the explorer title goes back to "Explorer"; taken from byte 1 of
		/// an ExListExplorerTitle frame.
		/// </summary>
		private int		ExListExplorerCount;		// Counter receeiced while entering explorer applet

		/// <summary>
		/// Divisor for touchpad deltas: 3 on 192-dpi screens and 2 otherwise, so a 10 px drag
		/// becomes 20 / 3 = 6 at 192 dpi.
		/// </summary>
		private int		TouchpadScaleFactor;		// Touchpad actual to computer move scalar

		private htcMT		htcmt = new htcMT();		// Multitouch with HTC
		private int		FingerOneX, FingerOneY;		// Supremo data
		private int		FingerTwoX, FingerTwoY;		// Supremo data
		/// <summary>
		/// Last pinch distance sent; a new URawScale frame goes out only when this value changes.
		/// </summary>
		private byte		LastPinchLen;			// Supremo data

		/// <summary>
		/// Counts CommTimer ticks since the last received frame or activation; each 20 ticks lower
		/// the countdown on btPleaseWait by one.
		/// </summary>
		private int		ConnTimeoutCounter = 0;		// Counts connection sequence in progress

		// this is a local storage to determine wheter application is active
		private bool		isActive = false;
		/// <summary>
		/// Set once ExListEnd has been handled and cleared by ExListBegin, so repeated ExListEnd
		/// frames do not rebuild the list.
		/// </summary>
		private bool		LastTrackSend;

		// Keyboard management
		private int		ListMouseDownPosX;		// For swipe detect in explorer
		private int		ListMouseDownPosY;		// For swipe detect in explorer

		/// <summary>
		/// GComm is created before Switch2Applet because player and explorer applets send a frame
		/// through it; the endpoint is set only by CommInit at the end. When LoadApplets fails, the
		/// constructor returns at once and leaves GComm, the sensor and the g-timers null.
		/// </summary>
		public GRemote(string Address, string Hostname, string passwd, int isIP, bool LoadWelcome) {
			TimerState = tTimerState.Null;
			// When Color.Blue has a zero blue byte, InvertColors is set, and MainForm_MouseDown
			// swaps the red and blue bytes of each mask pixel before matching.
			if(System.Drawing.Color.Blue.B == 0)
				InvertColors = true;

			InitializeComponent();
			// Borderless before LoadApplets measures the form for the skin, as on the phone.
			FormBorderStyle			= System.Windows.Forms.FormBorderStyle.None;
			if(!LoadApplets())
				return;

			mySensor = Sensors.GSensorFactory.CreateGSensor();

			// Init timers
			GMouseTimer = new Timer();
			GMouseTimer.Enabled = false;
			GMouseTimer.Interval = 50;
			GMouseTimer.Tick += new System.EventHandler(onGMouseTimer); 

			GRaceTimer = new Timer();
			GRaceTimer.Enabled = false;
			GRaceTimer.Interval = 50;
			GRaceTimer.Tick += new System.EventHandler(onGRaceTimer); 

			// Init this Form
			WindowState			= FormWindowState.Maximized;
			ControlBox			= false;
			MinimizeBox			= false;		// Prevent move to tray for exit
			Menu				= null;
			TimerState			= tTimerState.Idle;
			Timer.Enabled			= true;
			this.Password			= passwd;
			
			// Prepare touchpad temp structures
			TPadInfo.ClickStoper		= new cStoper();
			TPadInfo.CanMove		= false;
			TPadInfo.CanScroll		= false;

			// Start authentication procedure
			CommTimer.OnTimeout += new delegateOnTimerCallback(AuthTimer_OnTimeout);
			CommTimer.OnTick += new delegateOnTimerCallback(AuthTimer_OnTimer);

			// Create Communication instance and start connection
			GComm			= new tGComm();
			GComm.OnRecive		+= new delegateGCommOnRecive(OnGCommRecive);

			// Setup UI size
			int titleheight		= 39;

			// Sizes follow the screen's DPI scale. 192 gives a 78 px title, 80 px items and
			// touchpad divisor 3; 128 gives 52 px items and anything else 40 px items, and both
			// keep the 39 px title and divisor 2.
			if(CurrentAutoScaleDimensions.Height == 192f) {
				titleheight	= 78;
				ItemHeight	= 80;
				TouchpadScaleFactor = 3;
			} else if(this.CurrentAutoScaleDimensions.Height == 128f) {
				ItemHeight	= 52;
				TouchpadScaleFactor = 2;
			} else {
				ItemHeight	= 40;
				TouchpadScaleFactor = 2;
			}

			// Setup explorer view
			ExListTitle.Height		= titleheight;
			ExList.Top			= titleheight;
			// The list takes what is left after a title at the top and the same height again, so a
			// 640-high form at 192 dpi gets 640 - 2 * 78 = 484.
			ExList.Height			= this.Height - 2 * titleheight;

			// Load first applet
			Switch2Applet();

			// Continue for Welcome
			if(LoadWelcome)	{
				// Create parent for exit
				ParentForm			= new Welcome();
				ParentForm.gremote		= this;
				// isIP == 1 selects TCP/IP; any other value selects Bluetooth.
				CommInit(Address, Hostname, isIP == 1 ? tGCommTransport.TCPIP : tGCommTransport.Bluetooth);
			}
		}

		#region Windows Form Designer generated code
		protected override void Dispose(bool disposing) {
			if(disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the controls. kh sits at (1640, 3100), far outside the 480x640 client size, yet
		/// still carries the key handlers; bg and the form share the mouse handlers; btOK, btCancel
		/// and edPassword start hidden until ShowPasswordForm.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GRemote));
			this.Timer = new System.Windows.Forms.Timer();
			this.SIP = new Microsoft.WindowsCE.Forms.InputPanel();
			this.hwKeys = new Microsoft.WindowsCE.Forms.HardwareButton();
			this.kh = new System.Windows.Forms.TextBox();
			this.bg = new System.Windows.Forms.PictureBox();
			this.ExList = new mirabyte.Mobile.TouchControls2.TouchListBox();
			this.ExListTitle = new mirabyte.Mobile.TouchControls2.TouchTitleBar();
			this.btPleaseWait = new mirabyte.Mobile.TouchControls2.TouchPictureButton();
			this.btOK = new mirabyte.Mobile.TouchControls2.TouchPictureButton();
			this.btCancel = new mirabyte.Mobile.TouchControls2.TouchPictureButton();
			this.edPassword = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// Timer
			// 
			this.Timer.Enabled = true;
			this.Timer.Interval = 1000;
			this.Timer.Tick += new System.EventHandler(this.Timer_Tick);
			// 
			// hwKeys
			// 
			this.hwKeys.HardwareKey = Microsoft.WindowsCE.Forms.HardwareKeys.None;
			// 
			// kh
			// 
			this.kh.Location = new System.Drawing.Point(1640, 3100);
			this.kh.Name = "kh";
			this.kh.Size = new System.Drawing.Size(85, 41);
			this.kh.TabIndex = 0;
			this.kh.TextChanged += new System.EventHandler(this.kh_TextChanged);
			this.kh.KeyDown += new System.Windows.Forms.KeyEventHandler(this.GRemote_KeyDown);
			this.kh.KeyUp += new System.Windows.Forms.KeyEventHandler(this.GRemote_KeyUp);
			this.kh.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.GRemote_KeyPress);
			this.kh.LostFocus += new System.EventHandler(this.kh_LostFocus);
			// 
			// bg
			// 
			this.bg.Dock = System.Windows.Forms.DockStyle.Fill;
			this.bg.Location = new System.Drawing.Point(0, 0);
			this.bg.Name = "bg";
			this.bg.Size = new System.Drawing.Size(480, 640);
			this.bg.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.bg.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseMove);
			this.bg.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseDown);
			this.bg.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseUp);
			// 
			// ExList
			// 
			this.ExList.BackColor = System.Drawing.Color.Black;
			this.ExList.CacheDistance = 100;
			this.ExList.Location = new System.Drawing.Point(0, 78);
			this.ExList.Name = "ExList";
			this.ExList.ScrollBarColor = System.Drawing.Color.Gray;
			this.ExList.SelectedIndex = -1;
			this.ExList.SelectionTimerInterval = 200;
			this.ExList.Size = new System.Drawing.Size(480, 483);
			this.ExList.TabIndex = 0;
			this.ExList.UseCache = true;
			this.ExList.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ExList_MouseDown);
			this.ExList.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ExList_MouseUp);
			this.ExList.ItemClick += new mirabyte.Mobile.TouchControls2.TouchListBox.OnItemClick(this.ExList_ItemClick);
			// 
			// ExListTitle
			// 
			this.ExListTitle.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ExListTitle.BackgroundImage")));
			this.ExListTitle.Dock = System.Windows.Forms.DockStyle.Top;
			this.ExListTitle.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.ExListTitle.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
			this.ExListTitle.HorizontalAlignment = System.Drawing.StringAlignment.Center;
			this.ExListTitle.LeftButtonShow = false;
			this.ExListTitle.LeftButtonTextSpacing = 0;
			this.ExListTitle.Location = new System.Drawing.Point(0, 0);
			this.ExListTitle.Name = "ExListTitle";
			this.ExListTitle.RightButtonShow = false;
			this.ExListTitle.RightButtonTextSpacing = 0;
			this.ExListTitle.Size = new System.Drawing.Size(480, 78);
			this.ExListTitle.SpaceLeft = 0;
			this.ExListTitle.SpaceRight = 0;
			this.ExListTitle.TabIndex = 6;
			this.ExListTitle.Text = "TouchTitleBar1";
			this.ExListTitle.TitleText = "Please wait...";
			this.ExListTitle.VerticalAlignment = System.Drawing.StringAlignment.Center;
			this.ExListTitle.DoubleClick += new System.EventHandler(this.ExListTitle_DoubleClick);
			this.ExListTitle.Click += new System.EventHandler(this.ExListTitle_Click);
			// 
			// btPleaseWait
			// 
			this.btPleaseWait.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.btPleaseWait.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btPleaseWait.BackgroundImage")));
			this.btPleaseWait.ForeColor = System.Drawing.Color.Black;
			this.btPleaseWait.Location = new System.Drawing.Point(27, 274);
			this.btPleaseWait.Name = "btPleaseWait";
			this.btPleaseWait.ShowBackgroundImage = true;
			this.btPleaseWait.ShowIcon = false;
			this.btPleaseWait.Size = new System.Drawing.Size(428, 76);
			this.btPleaseWait.SpaceBottom = 4;
			this.btPleaseWait.SpaceIcon = 2;
			this.btPleaseWait.SpaceLeft = 4;
			this.btPleaseWait.SpaceRight = 4;
			this.btPleaseWait.SpaceTop = 4;
			this.btPleaseWait.TabIndex = 9;
			this.btPleaseWait.Text = "Connecting...";
			this.btPleaseWait.TextAlignmentH = System.Drawing.StringAlignment.Center;
			this.btPleaseWait.TextAlignmentV = System.Drawing.StringAlignment.Center;
			this.btPleaseWait.TransparentBackgroundImage = true;
			this.btPleaseWait.Click += new System.EventHandler(this.btPleaseWait_Click);
			// 
			// btOK
			// 
			this.btOK.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btOK.BackgroundImage")));
			this.btOK.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
			this.btOK.ForeColor = System.Drawing.Color.Gainsboro;
			this.btOK.Location = new System.Drawing.Point(17, 185);
			this.btOK.Name = "btOK";
			this.btOK.ShowBackgroundImage = true;
			this.btOK.ShowIcon = true;
			this.btOK.Size = new System.Drawing.Size(219, 67);
			this.btOK.SpaceBottom = 4;
			this.btOK.SpaceIcon = 2;
			this.btOK.SpaceLeft = 4;
			this.btOK.SpaceRight = 4;
			this.btOK.SpaceTop = 4;
			this.btOK.TabIndex = 29;
			this.btOK.Text = "OK";
			this.btOK.TextAlignmentH = System.Drawing.StringAlignment.Center;
			this.btOK.TextAlignmentV = System.Drawing.StringAlignment.Center;
			this.btOK.TransparentBackgroundImage = false;
			this.btOK.Visible = false;
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// btCancel
			// 
			this.btCancel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btCancel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btCancel.BackgroundImage")));
			this.btCancel.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
			this.btCancel.ForeColor = System.Drawing.Color.Gainsboro;
			this.btCancel.Location = new System.Drawing.Point(255, 185);
			this.btCancel.Name = "btCancel";
			this.btCancel.ShowBackgroundImage = true;
			this.btCancel.ShowIcon = true;
			this.btCancel.Size = new System.Drawing.Size(210, 67);
			this.btCancel.SpaceBottom = 4;
			this.btCancel.SpaceIcon = 2;
			this.btCancel.SpaceLeft = 4;
			this.btCancel.SpaceRight = 4;
			this.btCancel.SpaceTop = 4;
			this.btCancel.TabIndex = 28;
			this.btCancel.Text = "Cancel";
			this.btCancel.TextAlignmentH = System.Drawing.StringAlignment.Center;
			this.btCancel.TextAlignmentV = System.Drawing.StringAlignment.Center;
			this.btCancel.TransparentBackgroundImage = false;
			this.btCancel.Visible = false;
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// edPassword
			// 
			this.edPassword.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.edPassword.BackColor = System.Drawing.Color.White;
			this.edPassword.Font = new System.Drawing.Font("Courier New", 10F, System.Drawing.FontStyle.Regular);
			this.edPassword.ForeColor = System.Drawing.Color.Black;
			this.edPassword.Location = new System.Drawing.Point(17, 114);
			this.edPassword.Name = "edPassword";
			this.edPassword.PasswordChar = '*';
			this.edPassword.Size = new System.Drawing.Size(448, 43);
			this.edPassword.TabIndex = 69;
			this.edPassword.Visible = false;
			this.edPassword.WordWrap = false;
			// 
			// GRemote
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(480, 640);
			this.Controls.Add(this.edPassword);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btPleaseWait);
			this.Controls.Add(this.kh);
			this.Controls.Add(this.ExListTitle);
			this.Controls.Add(this.ExList);
			this.Controls.Add(this.bg);
			this.Location = new System.Drawing.Point(0, 0);
			this.MinimizeBox = false;
			this.Name = "GRemote";
			this.Text = "GRemote Pro";
			this.TopMost = true;
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.GRemote_Load);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseUp);
			this.Closed += new System.EventHandler(this.MainForm_Closed);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseDown);
			this.Resize += new System.EventHandler(this.GRemote_Resize);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseMove);
			this.ResumeLayout(false);
		}
		#endregion

		#region Help init routines
		// Detect phone resolution
		private string GetDisplayName(int x, int y) {
			// Orders the two sides so portrait and landscape give the same name: 800x480 and
			// 480x800 both return WVGA, and an unlisted 600x1024 returns "1024x600".
			int max, min;

			if (x > y) {
				min = y;
				max = x;
			} else {
				min = x;
				max = y;
			}

			if(min == 480 && max == 640)
				return "VGA";
			if(min == 480 && max == 800)
				return "WVGA";
			if(min == 240 && max == 320)
				return "QVGA";
			if(min == 240 && max == 400)
				return "WQVGA";
			if(min == 320 && max == 320)
				return "SQVGA";

			return max.ToString() + "x" + min.ToString();
		}

		// Try to determine the best matching skin
		public string GetBestSkin() {

			// Searches skins/ for folders holding both 0.png and 0-mask.png. A folder whose 0.png
			// has the form's exact size in either orientation wins at once. Otherwise the last
			// folder whose height/width ratio equals the form's, unrotated and compared as exact
			// doubles, is kept as the candidate. Returns only the folder name, or "" when nothing
			// fits or there is no skins folder.
			string pngfile, maskfile;
			string candidate = "";
			string result = "";
			double ratio, cur_ratio;
			System.Reflection.Assembly ExecutingAssembly = System.Reflection.Assembly.GetExecutingAssembly();

			if(!Directory.Exists(Path.GetDirectoryName(ExecutingAssembly.Location) + "/skins/"))
				return "";

			// Get all skin dirs
			string[] skins = Directory.GetDirectories(Path.GetDirectoryName(ExecutingAssembly.Location) + "/skins/");

			// Example: a 480x640 form gives 640 / 480 = 1.333..., which a 240x320 image also has,
			// so such a skin becomes the candidate.
			ratio = this.Height;
			ratio /= this.Width;

			foreach(string skin in skins) {
				pngfile = skin + "/0.png";
				maskfile = skin + "/0-mask.png";

				if(!File.Exists(pngfile) || !File.Exists(maskfile))
					continue;

				// Each bitmap is disposed on both paths, so only one is open at a time.
				Bitmap pngbmpinfo = new Bitmap(pngfile);
				
				if((pngbmpinfo.Width == this.Width && pngbmpinfo.Height == this.Height) ||
					(pngbmpinfo.Width == this.Height && pngbmpinfo.Height == this.Width)) {
					result = skin + "/";
					pngbmpinfo.Dispose();
					break;
				}

				cur_ratio = pngbmpinfo.Height;
				cur_ratio /= pngbmpinfo.Width;
				pngbmpinfo.Dispose();

				if(cur_ratio == ratio)
					candidate = skin;
			}

			if(result.Length <= 0 && candidate.Length > 0)
				result = candidate + "/";

			// DirectoryInfo.Name drops the parent path and the trailing slash, so LoadApplets can
			// rebuild the full path from the name.
			if(Directory.Exists(result)) {
				DirectoryInfo d = new DirectoryInfo(result);
				result = d.Name;
			} else result = "";

			return result;
		}


		// Load all applets
		public bool LoadApplets() {
			// Picks the skin named by the Skin value under the current user's SOFTWARE\GRemote
			// key, falling back to GetBestSkin. It then loads 0.png with 0-mask.png, 1.png with
			// 1-mask.png and so on, until the first missing pair or 30 entries. Returns false
			// after showing an error when the folder is missing or a mask cannot be allocated.
			string pngfile, maskfile, playerfile, explorerfile;
			System.Reflection.Assembly ExecutingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
			int i;
			Bitmap maskbmp, pngbmpinfo;

			// Open registry store key
			RegistryKey SwitchKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\GRemote");

			// Invalidate current panel
			this.Invalidate();

			// Check and load skin dir
			string skinName = SwitchKey.GetValue("Skin", "").ToString();
			SwitchKey.Close();
			skin_path = Path.GetDirectoryName(ExecutingAssembly.Location) + "/skins/";

			// CreateSubKey creates the key when it is absent, so a first run reads the default ""
			// here and the best match for this screen is used.
			if(skinName.Length <= 0)
				skinName = GetBestSkin();
			skin_path = Path.GetDirectoryName(ExecutingAssembly.Location) + "/skins/" + skinName + "/";

			if(!Directory.Exists(skin_path)) {
				ExitError("Can't open skin directory!!!", "Error");
				return false;
			}

			// Dispose if already exist (recovering from error)
			for(i = 0; i < ActivePanelMax; i++) {
				if(Applets[i].Mask != null)
					Applets[i].Mask.Dispose();
			}

			// Reset before loading so a failure partway through leaves no stale count; the final
			// value is set after the loop.
			ActivePanelMax = -1;

			// Load all images
			for(i = 0; i < Applets.Length; i++) {
				pngfile = skin_path + i.ToString() + ".png";
				maskfile = skin_path + i.ToString() + "-mask.png";

				if(!File.Exists(pngfile) || !File.Exists(maskfile))
					break;

				// Clear structure
				Applets[i] = new tAppletInfo();
				// The type defaults to hidden. A -player.png makes it a player list and an
				// -explorer.png an explorer list; the explorer check runs second, so it wins when
				// both files exist.
				Applets[i].Type = tExListType.ExListTypeHidden;

				// Detect for top image / winamp
				playerfile = skin_path + i.ToString() + "-player.png";
				if(File.Exists(playerfile)) {
					Applets[i].Type = tExListType.ExListTypeWinamp;
					Applets[i].TopImg = playerfile;
				}

				// Detect for top image / explorer
				explorerfile = skin_path + i.ToString() + "-explorer.png";
				if(File.Exists(explorerfile)) {
					Applets[i].Type = tExListType.ExListTypeExplorer;
					Applets[i].TopImg = explorerfile;
				}


				// Load mask, fake string loader: creates 24-bit image, we don't need alpha info
				try {
					// The mask is redrawn into a new 24-bit bitmap so GetPixel in
					// MainForm_MouseDown reads plain RGB; an allocation failure here ends loading
					// with an out-of-memory message.
					maskbmp = new Bitmap(maskfile);
					Applets[i].Mask = new Bitmap(maskbmp.Width, maskbmp.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
				} catch {
					Util.ShowNiceMessage("To many applets in skin, out of memory, please restart application.",
						"Error", CurrentAutoScaleDimensions.Height == 192f);
					return false;
				}

				Graphics gfxdest = Graphics.FromImage(Applets[i].Mask);
				gfxdest.DrawImage(maskbmp, 0, 0);
				gfxdest.Dispose();

				// Save image path
				Applets[i].ImgPath = pngfile;

				// Detect scale
				if(i == 0) {
					// Scale factors come from applet 0 only, and every other applet is drawn and
					// hit-tested with them. Example: a 480-wide form, a 240-wide mask and a
					// 480-wide image give MaskDiv 2 and ImgDiv 1.
					pngbmpinfo = new Bitmap(pngfile);
					MaskDiv = this.Width;
					MaskDiv /= maskbmp.Width;

					ImgDiv = this.Width;
					ImgDiv /= pngbmpinfo.Width;
					pngbmpinfo.Dispose();
				}
				maskbmp.Dispose();
			}

			// Save max counter
			ActivePanelMax = i;
			loadImages();

			// Init variables
			ActivePanel = 0;
			LastPanel = -1;

			return true;
		}

		// Function loads the list icons
		private void loadImages() {
			// An icon missing from the skin keeps its previous value, which stays null if it was
			// never loaded.
			if(File.Exists(skin_path + "File.png"))
				FileIcon = AlphaImage.FromFile(skin_path + "File.png");

			if(File.Exists(skin_path + "Folder.png"))
				FolderIcon = AlphaImage.FromFile(skin_path + "Folder.png");

			if(File.Exists(skin_path + "Sound.png"))
				SoundIcon = AlphaImage.FromFile(skin_path + "Sound.png");

			if(File.Exists(skin_path + "Video.png"))
				VideoIcon = AlphaImage.FromFile(skin_path + "Video.png");
		}
		#endregion

		#region Help Functions
		// This function changes back to welcome from gremote form
		private void Exit2Welcome() {								// This is a bad bad function :(
			// Sends a one-byte Exit2Welcome frame, stops all three timers, resets the panel state
			// and the connection, then hides this form and shows ParentForm. Received Exit2Welcome
			// frames, closing, cancelling and ExitError all lead here.
			byte[] res = new byte[3];
			
			res[0] = (byte)FType.Exit2Welcome;							// Disconnect sender
			if(GComm != null)
				GComm.Send(res, 1);

			// Stop timers
			Timer.Enabled = false;
			if(GMouseTimer != null)
				GMouseTimer.Enabled = false;
			if(GRaceTimer != null)
				GRaceTimer.Enabled = false;

			// Set initial values
			ActivePanel = 0;
			LastPanel = -1;
			if(GComm != null)
				GComm.Reset();	
			
			// Update display
			Application.DoEvents();
			this.Invalidate();
			this.Hide();

			// Disable (cease) and parent
			Timer.Enabled = false;
			if(ParentForm != null) {
				ParentForm.BringToFront();
				ParentForm.Show();
			}
		}

		// Bitmap resize helper
		static public Image ResizeBmp(Image image, int nWidth, int nHeight) {
			// Draws the whole source over a white background into a new nWidth x nHeight bitmap,
			// stretching it as needed; the caller owns both images.
			if (image == null) {
				throw new ArgumentNullException("image", "Null passed to ResizePictureToMaximum");
			}

			Image resizedimage = new Bitmap(nWidth, nHeight);

			using (Graphics graphics = Graphics.FromImage(resizedimage)) {
				graphics.Clear(Color.White);
				graphics.DrawImage(image, new Rectangle(0, 0, nWidth, nHeight), new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
			}

			return resizedimage;
		}

		// This function switches to applet defined my global variable ActivePanel
		public void Switch2Applet() {
			// Shows applet ActivePanel. It rotates the screen if the mask fits only the form
			// turned sideways, then loads the background. For player or explorer applets it sizes
			// the title and list from the scaled top image and sends ExListSwitchPlayer, with byte
			// 1 set to 0 for player or 1 for explorer. A panel index at or past ActivePanelMax is
			// ignored.
			if(ActivePanelMax == -1)
				return;

			if(ActivePanelMax != -1 && ActivePanel >= ActivePanelMax)
				return;

			// Perform screen orientation change
			if(Applets[ActivePanel].Mask.Width * MaskDiv == this.Height &&
				Applets[ActivePanel].Mask.Height * MaskDiv == this.Width &&
				this.Height != this.Width) {
				// Reached when the scaled mask matches the form turned sideways, e.g. a 320x240
				// mask at MaskDiv 2 on a 480x640 form. RotateReq makes GRemote_Resize reload the
				// image after the mode change instead of choosing another applet.
				ScreenMode mode = new ScreenMode();
				TimerState = tTimerState.RotateReq;
				// A portrait form is turned by Orientation degrees; a landscape one goes back to
				// 0.
				if(this.Height > this.Width)
					mode.ChangeMode(Orientation);
				else
					mode.ChangeMode(0);
			}

			// Flush screen
			Util.SHFullScreen(this.Handle, Util.SHFS.HIDESIPBUTTON | Util.SHFS.HIDESTARTICON);
			Util.HideTaskbar();

			// Prepare images
			loadImages();
			ExList.PrepareAnimation();
			ExList.Items.Clear();

			// Load bg image
			if(!File.Exists(Applets[ActivePanel].ImgPath)) {
				ExitError("Can't open: " + Applets[ActivePanel].ImgPath, "Error");
				// Continuing will result into exception
			}

			// The old image is disposed only after the new one is set; if loading throws, bg.Image
			// is still the old object and is kept.
			Image oldBg = bg.Image;
			try {
				bg.Image = new Bitmap(Applets[ActivePanel].ImgPath);
			} catch {}
			if(oldBg != null && oldBg != bg.Image)
				oldBg.Dispose();

			// update EXLIST
			if(Applets[ActivePanel].Type == tExListType.ExListTypeWinamp) {
				byte[] res = new byte[5];
				ExList.Visible = true;
				ExListTitle.Visible = true;
				SlideDir = AnimationDirection.None;

				WinampTrack = "";
				res[0] = (byte)FType.ExListSwitchPlayer;
				res[1] = 0;
				ExListType = tExListType.ExListTypeWinamp;

				// Load scaled applet bg
				Bitmap topimg = new Bitmap(Applets[ActivePanel].TopImg);
				// The title is the top image scaled by ImgDiv, so a 240x39 image at ImgDiv 2
				// becomes 480x78, and the list fills the space below it.
				ExListTitle.Height = (int)(topimg.Height * ImgDiv);
				ExListTitle.Width = (int)(topimg.Width * ImgDiv);
				Image oldTitle = ExListTitle.BackgroundImage;
				ExListTitle.BackgroundImage = ResizeBmp(topimg, ExListTitle.Width, ExListTitle.Height);
				oldTitle.Dispose();
				topimg.Dispose();

				// Load winamp
				ExList.Top = ExListTitle.Height;
				ExList.Width = ExListTitle.Width;
				ExList.Height = this.Height - 2 * ExListTitle.Height;
				// Byte 1 = 0 asks for the player list; ExListBegin, ExListEntry and ExListEnd
				// frames then fill ExList.
				GComm.Send(res, 2);
			} else if(Applets[ActivePanel].Type == tExListType.ExListTypeExplorer) {
				byte[] res = new byte[5];
				SlideDir = AnimationDirection.None;

				ExList.Visible = true;
				ExListTitle.Visible = true;
				WinampTrack = "";
				res[0] = (byte)FType.ExListSwitchPlayer;
				res[1] = 1;
				ExListType = tExListType.ExListTypeExplorer;
				ExListTitle.TitleText = "Explorer";

				// Load scaled applet bg
				Bitmap topimg = new Bitmap(Applets[ActivePanel].TopImg);
				ExListTitle.Height = (int)(topimg.Height * ImgDiv);
				ExListTitle.Width = (int)(topimg.Width * ImgDiv);
				Image oldTitle = ExListTitle.BackgroundImage;
				ExListTitle.BackgroundImage = ResizeBmp(topimg, ExListTitle.Width, ExListTitle.Height);
				oldTitle.Dispose();
				topimg.Dispose();

				// Load explorer
				ExList.Top = ExListTitle.Height;
				ExList.Width = ExListTitle.Width;
				ExList.Height = this.Height - 2 * ExListTitle.Height;
				// Byte 1 = 1 asks for the explorer list.
				GComm.Send(res, 2);
			} else {
				ExList.Visible = false;
				ExListTitle.Visible = false;
			}

			// Done with layout switch
			this.Invalidate();
		}
		#endregion

		#region Protocol Handler
		/// <summary>
		/// Handles one received frame on the form's thread. Any frame hides the connecting button
		/// and zeroes ConnTimeoutCounter before buff[0] selects the action; most cases check len
		/// first and ignore short frames.
		/// </summary>
		private void OnGCommReciveCallback(byte[] buff, int len) {
			byte[] res = new byte[50];

			btPleaseWait.Visible = false;
			ConnTimeoutCounter = 0;

			// Ignore empty frames and lengths the buffer cannot hold
			if(buff == null || len < 1 || len > buff.Length)
				return;

			// Keep-alive answer
			if(buff[0] == 6) {
				// The keep-alive sent by Timer_Tick has first byte 5; a frame starting with 6 only
				// zeroes CommTimer's count, as AuthAck does.
				CommTimer.CoutFromStart = 0;
				return;
			}

			switch((FType)buff[0]) {
			case FType.KeyboardMode:
				if(len < 2)
					break;

				if(buff[1] == 1)
					Orientation = 90;
				else
					Orientation = 270;
				break;

			case FType.IbmTP:
				if(len < 2)
					break;

				if(buff[1] == 1)
					NormalTouchpad = false;
				else NormalTouchpad = true;
				break;

			case FType.AuthReq:
				// Already got authentication request, and showing form
				if(edPassword.Visible)
					break;

				// Avoid buffer overflow, compiler need greater space
				if(len != 33)
					break;

				// Send authentication response
				AuthUtils au = new AuthUtils();
				// A valid request is 33 bytes, the type byte plus 32 more. GenerateHashedPass
				// combines it with Password, and the first 32 bytes of the result follow the
				// AuthRes type byte.
				byte[] hash = au.GenerateHashedPass(buff, Password);
				res[0] = (byte)FType.AuthRes;
				for(int i = 0; i < 0x20; i++)
					res[i + 1] = hash[i];
				GComm.Send(res, (int)FFrameLen.AuthRes);

				break;

			case FType.AuthRej:
				// Only the first rejection acts. It pushes CommTimer's count to 300, the limit
				// given to CommTimer.Start, so that when the timeout handler runs, its AuthRej
				// branch opens the password form.
				if(CommState != FType.AuthRej) {
					CommState = FType.AuthRej;
					CommTimer.CoutFromStart = 300;
				}
				break;

			case FType.AuthAck:
				// After authentication, a timeout reports a lost connection instead. A five-byte
				// ConnectReq frame carries the fixed bytes 1, 5, 5 and 112.
				CommState = FType.ConnectionEstablished;
				CommTimer.CoutFromStart = 0;

				// Init connection data (sampling speed/dpi as stored in profiles)
				res[0] = (byte)FType.ConnectReq;
				res[1] = 1;
				res[2] = 5;
				res[3] = 5;
				res[4] = 112;

				GComm.Send(res, 5);
				break;

			case FType.Exit2Welcome:
				Exit2Welcome();
				break;

			case FType.SwitchToPanel:
				// Bad index, int skins unspecified panels are switched with 255
				if(len < 2 || buff[1] >= ActivePanelMax)
					break;

				// Circular buffer with on-the-top insert
				if(BackPanelsCount == BackPanels.Length) {
					// A full stack shifts its entries down one place and drops the oldest, so with
					// ten entries a to j a push leaves b to j followed by the current panel.
					Array.Copy(BackPanels, 1, BackPanels, 0, BackPanels.Length - 1);
					BackPanelsCount--;
				}

				// Switch to desired applet
				BackPanels[BackPanelsCount++] = ActivePanel;
				// The pushed index is the panel being left; SwitchToPrevApplet pops it, or falls
				// back to panel 0 when the stack is empty.
				ActivePanel = buff[1];
				Switch2Applet();
				break;

			case FType.SwitchToPrevApplet:
				if(BackPanelsCount > 0)
					ActivePanel = BackPanels[--BackPanelsCount];
				else
					ActivePanel = 0;
				Switch2Applet();

				break;

			case FType.OpenSipKeyboard:
				// Focusing kh first sends typed characters to kh_TextChanged.
				kh.Focus();
				SIP.Enabled = true;
				break;

			case FType.TouchPadEn:
				// Bytes 1 to 5 of the frame land in TouchPadEnFrame[0..4]. If any touch-down has
				// been seen (lastX set), moving starts from that point without a new touch.
				if(len != (int)FFrameLen.TouchPadEn)
					break;

				for(int i = 0; i < 5; i++)
					TouchPadEnFrame[i] = buff[i + 1];

				if(lastX != -1) {
					TPadInfo.CanMove = true;
					TPadInfo.MoveXPos = lastX;
					TPadInfo.MoveYPos = lastY;
					res[0] = (byte)FType.StartFrameCnt;
					GComm.Send(res, 1);
				}
				break;

			case FType.ScrollEn:
				if(len != (int)FFrameLen.ScrollEn)
					break;

				for(int i = 0; i < 5; i++)
					ScrollEnFrame[i] = buff[i + 1];

				if(lastX != -1) {
					TPadInfo.CanScroll = true;
					TPadInfo.MoveYPos = lastY;
				}
				break;
			
			case FType.GMouseEn:
				if(len < 2)
					break;

				// Enabling gMouse disables gRace and the reverse, so at most one 50 ms
				// accelerometer stream runs.
				GRaceTimer.Enabled = false;
				if(buff[1] == 1) {
					GMouseTimer.Enabled = true;

				} else GMouseTimer.Enabled = false;

				break;
			
			case FType.GRaceEn:
				if(len < 2)
					break;

				GMouseTimer.Enabled = false;
				if(buff[1] == 1) {
					GRaceTimer.Enabled = true;
				} else GRaceTimer.Enabled = false;

				break;

			case FType.DemoFrame:
				ExitError("This is a DEMO version", "Error");
				break;
				
			case FType.ServerShutdown:
				ExitError("Server in going to shutdown...", "Info");
				break;

			#region Explorer mode commands
			case FType.ExListTitle:
				if(!ExList.Visible)
					break;

				UTF8Encoding enc = new UTF8Encoding();
				// The title is the rest of the frame after the type byte. "Stopped" and "Paused"
				// get a play hint and no time; text containing "is not running." after its first
				// character gets no time; anything else is shown with position and length by
				// Timer_Tick.
				WinampTrack = enc.GetString(buff, 1, len - 1);
				if(WinampTrack == "Stopped" || WinampTrack == "Paused") {
					WinampTrack += " - Tap here to play *** ";
					WinampAddTime = false;
				} else if(WinampTrack.IndexOf("is not running.") > 0) {
					WinampAddTime = false;
				} else WinampAddTime = true;

				ExListTitle.TitleText = WinampTrack;
				// Restart the marquee from the first character.
				WinampRollPos = 0;
				break;

			case FType.ExListEntryPos:
				if(len < 5)
					break;

				// Both values are 16-bit little-endian, so bytes 185 and 0 give 185, and bytes 0
				// and 1 give 256.
				WinampTrackPos = buff[1] | (buff[2] << 8);
				WinampTrackLen = buff[3] | (buff[4] << 8);
				break;

			case FType.ExListEntry:
				// Entries that arrive after the list was hidden are dropped, but every ExListEntry
				// is still answered with ExListAck.
				if(ExList.Visible && len >= 2) {	// Arrived after it switched
					UTF8Encoding utf8Enc = new UTF8Encoding();
					string title = utf8Enc.GetString(buff, 2, len - 2);

					// Byte 1 selects player track, folder or file. Folders are wrapped in
					// brackets, which ExItemAdd uses to pick the folder icon. Other types add
					// nothing but still advance ExListPos.
					switch((ExListElementType)buff[1]) {
					case ExListElementType.ExListElementTypeWianmp:
						AddTrack((ExListPos + 1).ToString() + ". " + title);
						break;
					case ExListElementType.ExListElementTypeDir:
						AddDir(title);
						break;
					case ExListElementType.ExListElementTypeFile:
						ExItemAdd(title);
						break;
					}
					ExListPos++;
				}

				res[0] = (byte)FType.ExListAck;
				GComm.Send(res, 1);
				break;

			case FType.ExListBegin:
				if(len < 3)
					break;

				ExList.PrepareAnimation();
				loadImages();
				ExList.Items.Clear();

				ExListTitle.TitleText = "Please wait, loading list...";
				ExListTitle.Refresh();

				// Entry numbering starts after the product of bytes 1 and 2, so 2 and 20 make the
				// first track "41.".
				ExListPos = buff[1] * buff[2];
				res[0] = (byte)FType.ExListAck;
				GComm.Send(res, 1);
				LastTrackSend = false;
				break;

			case FType.ExListEnd:
				if(LastTrackSend)
					break;

				// UpdateList animates in the direction of the last swipe; ExListSelected -1 means
				// the next tap only sends a request and does not select.
				ExList.UpdateList(SlideDir);
				ExListSelected = -1;

				if(ExListType == tExListType.ExListTypeExplorer) {
					ExListTitle.TitleText = "Explorer";
				} else ExListTitle.TitleText = "";
				LastTrackSend = true;

				break;

			case FType.ExListExplorerNoFavs:
				btPleaseWait.Visible = false;
				ExitError("No favourite folders defined.", "Error");
				break;

			case FType.ExListExplorerTitle:			// This has send the last...
				if(ExList.Visible && len >= 2) {		// Arrived after it switched
					UTF8Encoding utf8Enc = new UTF8Encoding();
					string title = utf8Enc.GetString(buff, 2, len - 2);

					ExListTitle.TitleText = title;
					ExListTitle.Refresh();
					// Byte 1 is how many Timer ticks the title stays before Timer_Tick restores
					// "Explorer".
					ExListExplorerCount = buff[1];
				}
				break;

			#endregion
			}
		}

		private void OnGCommRecive(byte[] buff, int len) {
			// Control.Invoke runs the handler synchronously on the form's UI thread, whatever
			// thread GComm raised OnRecive on, so the handler can touch controls.
			this.Invoke(new delegateGCommOnRecive(OnGCommReciveCallback), new object[] { buff, len });
		}
		#endregion
	
		#region Overrides to turn SIP button on and off and reset on unexpected exit to HomeScreen
		protected override void OnDeactivate(EventArgs e) {
			// Marking the form inactive silences the CommTimer handlers and the resize logic; the
			// SIP button, Start icon and taskbar return on the window now in front.
			isActive = false;

			// Only restore desktop applet bar
			IntPtr hwnd = Util.GetForegroundWindow();
			Util.SHFullScreen(hwnd, Util.SHFS.SHOWSIPBUTTON | Util.SHFS.SHOWSTARTICON);
			Util.UnhideTaskbar();

			base.OnDeactivate(e);
		}

		protected override void OnActivated(EventArgs e) {
			// Each activation restarts the connection wait: the countdown shows 15, CommTimer
			// starts afresh, and CommState AuthReq makes a timeout report a connection timeout.
			ConnTimeoutCounter = 0;
			isActive = true;

			btPleaseWait.Visible = true;
			btPleaseWait.Text = String.Format("Connecting ({0:0})... (tap to cancel)", df_Timeout - ConnTimeoutCounter / 20);

			Util.PowerPolicyNotify(3, true);
			Menu = null;

			// Force into foreground
			Util.SetForegroundWindow(this.Handle);
			Util.SHFullScreen(this.Handle, Util.SHFS.HIDESIPBUTTON | Util.SHFS.HIDESTARTICON);
			Util.HideTaskbar();
			Timer.Enabled = true;

			CommTimer.Start(50, 300);
			CommState = FType.AuthReq;

			base.OnActivated(e);
		}
		#endregion


		// Communicaton for welcome form
		public void CommInit(string Address, string Hostname, tGCommTransport type) {
			ConnTimeoutCounter = 0;

			if(GComm == null)
				return;

			// Only sets the endpoint; TimerState Idle lets Timer_Tick start sending keep-alives.
			GComm.SetEP(Address, Hostname, type);
			TimerState = tTimerState.Idle;
		}


		#region Mouse/Orientation Handlers
		//Multitouch
		private void mtMove (object sender, MouseEventArgs e) {
			// Updates the moving finger's point, then sends URawScale with the distance between
			// the two stored points divided by 7.76, but only when that differs from the last
			// value sent. Fingers 300 px apart give 300 / 7.76, so 38. Id 0 updates neither point.
			byte dist;
			byte[] buf = new byte[5];

			switch(ButtonToID(e.Button)) {
			case 1:
				FingerOneX = e.X;
				FingerOneY = e.Y;
				break;
			case 2:
				FingerTwoX = e.X;
				FingerTwoY = e.Y;
				break;
			}

			dist = (byte)((int)Math.Sqrt(((FingerOneX - FingerTwoX)*(FingerOneX - FingerTwoX)) + ((FingerOneY - FingerTwoY)*(FingerOneY - FingerTwoY))) / 7.76);
			if(LastPinchLen != dist) {
				buf[0] = (byte)FType.URawScale;
				buf[1] = dist;
				GComm.Send(buf, (int)FFrameLen.MT_Supremo);
				LastPinchLen = dist;
			}
		}

		private void mtDown (object sender, MouseEventArgs e) {
			switch(ButtonToID(e.Button)) {
			case 1: FingerOneX = e.X; FingerOneY = e.Y; break;
			case 2: FingerTwoX = e.X; FingerTwoY = e.Y; break;
			}
		}

		private void mtUp (object sender, MouseEventArgs e) {
			byte[] res = new byte[5];

			// Any finger lifting sends URawScale with 0, after its final point is recorded.
			res[0] = (byte)FType.URawScale;
			res[1] = 0;
			switch(ButtonToID(e.Button)) {
			case 1: FingerOneX = e.X; FingerOneY = e.Y; break;
			case 2: FingerTwoX = e.X; FingerTwoY = e.Y; break;
			}

			GComm.Send(res, (int)FFrameLen.MT_Supremo);
		}

		// Container Id so that there is no dependency from MultiTouch
		private byte ButtonToID (MouseButtons MouseButton) {
			// Left or no button maps to 0, middle to 1, and any other button to 2.
			if(MouseButton == MouseButtons.None | MouseButton == MouseButtons.Left)	// As set by Gigabyte
				return 0;
			if(MouseButton == MouseButtons.Middle)									// HTC Two Finger Tap gesture
				return 1;
			return 2;																// HTC Second Finger Down
		}


		// This is the main Mouse/Screen handler. It detects if the mouse is over an active area
		// and start sequences accordingly.
		private void MainForm_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			// Hit-tests the touch against the applet's mask: the pixel at the touch point divided
			// by MaskDiv names the area. Touchpad and scroll areas are recognised by the colors
			// the computer sent in TouchPadEn and ScrollEn. Every non-white touch is also reported
			// as an AnyMouseDown frame carrying panel and color.
			Color PixelColor = Color.White;

			try {
				float XCoord, YCoord;

				XCoord = e.X;
				XCoord /= MaskDiv;

				YCoord = e.Y;
				YCoord /= MaskDiv;

				// With MaskDiv 2, a touch at (300, 400) reads mask pixel (150, 200); a point
				// outside the mask throws and ends the session with the wrong-skin message.
				PixelColor = Applets[ActivePanel].Mask.GetPixel((int)XCoord, (int)YCoord);
			} catch {
				ExitError("This skin is not for this device!", "Error");
				return;
			}

			// IF inverted then invert colors
			Color pixel;
			if(InvertColors)
				pixel = Color.FromArgb(PixelColor.B, PixelColor.G, PixelColor.R);
			else
				pixel = PixelColor;


			if(TimerState != tTimerState.Idle)
				return;

			// The accelerometer reading goes out on every touch that passes the Idle check, even
			// on white areas that are otherwise ignored.
			SendGVector(FType.GMouseBase);

			// Mouse map init
			if(pixel.ToArgb() == Color.White.ToArgb())
				return;

			if((pixel.R == TouchPadEnFrame[1]) && 
				(pixel.G == TouchPadEnFrame[2]) && 
				(pixel.B == TouchPadEnFrame[3]) && (ActivePanel == TouchPadEnFrame[0])) {

				byte[] res = new byte[5];
				// The click stopper runs only in relative mode; its count is sent with each move
				// and with the click on release.
				if(NormalTouchpad)
					TPadInfo.ClickStoper.Start(10, 20);		// Countdown for click
				TPadInfo.CanMove = true;
				TPadInfo.MoveXPos = e.X;
				TPadInfo.MoveYPos = e.Y;
				res[0] = (byte)FType.StartFrameCnt;
				GComm.Send(res, 1);						// Sending to clear buffer queue
			}

			if((pixel.R == ScrollEnFrame[1]) && 
				(pixel.G == ScrollEnFrame[2]) && 
				(pixel.B == ScrollEnFrame[3]) && (ActivePanel == ScrollEnFrame[0])) {

				TPadInfo.CanScroll = true;
				TPadInfo.MoveYPos = e.Y;
			}

			// Stored even when no area matched, so a later TouchPadEn or ScrollEn frame can start
			// from here.
			lastX = e.X;
			lastY = e.Y;

			// AnyMouseDown frames are sent only while Timer runs, not while the password form has
			// it stopped.
			if(Timer.Enabled == true) {
				MouseDownFrame[0] = (byte)FType.AnyMouseDown;
				MouseDownFrame[1] = (byte)ActivePanel;
				MouseDownFrame[2] = pixel.R;
				MouseDownFrame[3] = pixel.G;
				MouseDownFrame[4] = pixel.B;

				GComm.Send(MouseDownFrame, (int)FFrameLen.AnyMouseDown);
			}
		}

		private void MainForm_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
			// Ends any touch. A touchpad touch sends MouseClick with the stopper count, then every
			// touch mode clears. AnyMouseUp reuses MouseDownFrame, so bytes 1 to 4 repeat the
			// panel and color of the touch-down.
			byte[] res = new byte[20];

			if(TimerState != tTimerState.Idle)
				return;

			if(TPadInfo.CanMove) {
				res[0] = (byte)FType.MouseClick;
				res[1] = (byte)TPadInfo.ClickStoper.CoutFromStart;
				GComm.Send(res, (int)FFrameLen.MouseClick);
			}

			TPadInfo.ClickStoper.Stop();
			TPadInfo.CanScroll = false;
			TPadInfo.CanMove = false;

			if(Timer.Enabled == true) {
				MouseDownFrame[0] = (byte)FType.AnyMouseUp;
				GComm.Send(MouseDownFrame, (int)FFrameLen.AnyMouseDown);
			}
		}

		private void MainForm_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
			byte[] res = new byte[5];

			if(TimerState != tTimerState.Idle)
				return;

			// Scrolling waits for 50 px of vertical travel, then sends the travel divided by 25
			// around 128. Dragging up from y 300 to 240 gives 60 / 25 = 2, byte 130; dragging down
			// gives values below 128.
			if(TPadInfo.CanScroll) {
				int delta;
				if(Math.Abs(e.Y - TPadInfo.MoveYPos) < 50)
					return;

				delta = TPadInfo.MoveYPos - e.Y;
				TPadInfo.MoveYPos = e.Y;

				delta /= 25;

				res[0] = (byte)FType.AnyMouseScroll;
				res[1] = Convert.ToByte(delta + 128);
				GComm.Send(res, (int)FFrameLen.AnyMouseScroll);
			}

			if(TPadInfo.CanMove) {
				if(NormalTouchpad) {
					int deltaX, deltaY;

					// Relative mode doubles the delta and divides it by TouchpadScaleFactor, so
					// divisor 2 maps pixels one to one and divisor 3 turns a 9 px move into 6. The
					// reference point moves only after a nonzero step, so small moves add up
					// instead of being lost.
					deltaX = e.X - TPadInfo.MoveXPos;
					deltaY = e.Y - TPadInfo.MoveYPos;

					deltaX *= 2;
					deltaX /= TouchpadScaleFactor;
					deltaY *= 2;
					deltaY /= TouchpadScaleFactor;

					// Nothing to move
					if(deltaX == 0 && deltaY == 0)
						return;

					// Correct values, got new candidate
					TPadInfo.MoveXPos = e.X;
					TPadInfo.MoveYPos = e.Y;

					res[0] = (byte)FType.MouseMove;
					// Convert.ToByte throws outside 0 to 255, so a step beyond -128 to 127 drops
					// this frame after the reference point has already moved.
					try {		// Check values, some devices crash here
						res[1] = Convert.ToByte(deltaX + 128);
						res[2] = Convert.ToByte(deltaY + 128);
						res[3] = (byte)TPadInfo.ClickStoper.CoutFromStart;
					} catch {
						return;
					}
				} else {
					int deltaX, deltaY;

					// Absolute mode measures from the touch-down point, since MoveXPos is not
					// advanced here. It scales so the form's width spans 240 and clamps to ±120,
					// so on a 480-wide form a 100 px drag gives 50, byte 178.
					deltaX = e.X - TPadInfo.MoveXPos;
					deltaY = e.Y - TPadInfo.MoveYPos;

					deltaX *= 240;
					deltaX /= this.Width;
					deltaY *= 240;
					deltaY /= this.Width;

					if(deltaX == 0 && deltaY == 0)
						return;

					if(deltaX > 120)
						deltaX = 120;
					if(deltaX < -120)
						deltaX = -120;

					if(deltaY > 120)
						deltaY = 120;
					if(deltaY < -120)
						deltaY = -120;

					res[0] = (byte)FType.mRawMoveXY;
					try {		// Check values, some devices crash here
						res[1] = Convert.ToByte(deltaX + 128);
						res[2] = Convert.ToByte(deltaY + 128);
						res[3] = (byte)TPadInfo.ClickStoper.CoutFromStart;
					} catch {
						return;
					}

				}
	
				GComm.Send(res, (int)FFrameLen.MouseMove);
			}
		}
		#endregion

		#region General Events
		private void MainForm_Closed(object sender, System.EventArgs e) {
			// Undoes the PowerPolicyNotify call made in OnActivated before returning to the
			// Welcome form.
			Util.PowerPolicyNotify(3, false);
			Exit2Welcome();
		}

		// Main timer. Sends keep-alive frames and updates info about current computer state
		private void Timer_Tick(object sender, System.EventArgs e) {
			// Runs once per second. It stops itself once the form is hidden, counts down the
			// explorer title, rolls the player title by one character, and sends a one-byte
			// keep-alive while TimerState is Idle.
			byte[] res = new byte[5];
			
			// Used instead of on focus lost
			if(!Visible)
				Timer.Enabled = false;

			// Scroll track
			if(ExListTitle.Visible) {
				if(ExListType == tExListType.ExListTypeExplorer && ExListExplorerCount > 0) {
					ExListExplorerCount--;
					if(ExListExplorerCount == 0) {
						ExListTitle.TitleText = "Explorer";
						ExListTitle.Refresh();
					}
				}

				if(ExListType == tExListType.ExListTypeWinamp && WinampTrack != null && WinampTrack.Length > 0) {
					string rolled, final;
					if(WinampAddTime) {
						int min, sec;
						// Minutes and seconds, so 185 s gives 03:05.
						min = WinampTrackLen / 60;
						sec = WinampTrackLen % 60;
						string txt_len = String.Format("{0:00}:{1:00}", min, sec);

						min = WinampTrackPos / 60;
						sec = WinampTrackPos % 60;
						string txt_pos = String.Format("{0:00}:{1:00}", min, sec);
						
						final = String.Format("{0} {1}/{2} *** ", WinampTrack, txt_pos, txt_len);
					} else
						final = WinampTrack;

					// The title shows final rotated left by WinampRollPos, so "ABCDE" at 2 shows
					// "CDEAB". A position past the end wraps to 1, and a position equal to the
					// length shows the text unrotated.
					if(WinampRollPos > final.Length)
						WinampRollPos = 1;
				
					rolled = final.Substring(WinampRollPos, final.Length - WinampRollPos);
				
					rolled += final.Substring(0, WinampRollPos);
					ExListTitle.TitleText = rolled;

					WinampRollPos++;
				}
			}

			// Beat communication, may provide some other info
			switch(TimerState) {
			case tTimerState.Idle:				// Idle sequence
				res[0] = 5;				// Keep-alive

				GComm.Send(res, 1);
				break;
			}
		}

		private void GRemote_Resize(object sender, System.EventArgs e) {
			// After a RotateReq it only reloads the current image and returns. Any other resize
			// picks the applet that fits the new shape: LastPanel if its scaled mask height
			// matches, else the first applet whose scaled mask matches both sides. LastPanel
			// becomes the panel that was showing, so rotating back returns to it.
			int oldp = LastPanel;

			// The connecting button is recentred on every resize, before the early returns.
			btPleaseWait.Top = this.Height / 2;
			btPleaseWait.Left = (this.Width - btPleaseWait.Width) / 2;

			if(!isActive) return;
			if(TimerState == tTimerState.Null)
				return;

			if(ActivePanelMax == -1)
				return;

			// Set applet
			if(TimerState == tTimerState.RotateReq) {
				TimerState = tTimerState.Idle;
				Image oldBg = bg.Image;
				bg.Image = new Bitmap(Applets[ActivePanel].ImgPath);
				if(oldBg != null)
					oldBg.Dispose();
				Util.SHFullScreen(this.Handle, Util.SHFS.HIDESIPBUTTON | Util.SHFS.HIDESTARTICON);
				Util.HideTaskbar();
				this.Invalidate();
				return;
			}

			// Step back to prev applet as specified
			Timer.Enabled = false;
			LastPanel = ActivePanel;
			if(oldp != -1 &&
				(Applets[oldp].Mask.Height * MaskDiv) == this.Height) {
				ActivePanel = oldp;
			} else {
				for(int i = 0; i < ActivePanelMax; i++) {
					if((Applets[i].Mask.Width * MaskDiv) == this.Width && 
						(Applets[i].Mask.Height * MaskDiv) == this.Height) {
						ActivePanel = i;
						break;
					}
				}
			}
			Timer.Enabled = true;
			Switch2Applet();
		}

		// Determine wheter to proces key or use as input method
		private bool isAllowedKey(Keys KeyCode) {
			// Only these keys become KeyboardPress and KeyboardRelease frames; other keys reach
			// the computer as text through kh_TextChanged.
			switch(KeyCode) {
			case Keys.Back:
			case Keys.Return:
			case Keys.Left:
			case Keys.Right:
			case Keys.Up:
			case Keys.Down:
			case Keys.Delete:		// A bug on Mirabyte OS
				return true;
			default:
				break;
			}
			return false;
		}

		private void GRemote_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
			// if command in progressm return, Keydown ignores all but all press issues?/
			if(TimerState != tTimerState.Idle || e.KeyCode == Keys.None || !isAllowedKey(e.KeyCode))
				return;

			// Frame layout: type, key code cut to a byte, Ctrl, Alt and Shift flags as 0 or 1,
			// then the panel index; six of the seven bytes are sent.
			byte[] res = new byte[7];
			res[0] = (byte)FType.KeyboardPress;
			res[1] = (byte)e.KeyCode;
			res[2] = (e.Control ? (byte)1 : (byte)0);
			res[3] = (e.Alt ? (byte)1 : (byte)0);
			res[4] = (e.Shift ? (byte)1 : (byte)0);
			res[5] = (byte)ActivePanel;
			GComm.Send(res, 6);
		}
		
		private void GRemote_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e) {
			// kh is emptied on every key release, so text never builds up in it.
			kh.Text = "";
			// if command in progressm return, Keydown ignores all but all press issues?/
			if(TimerState != tTimerState.Idle || e.KeyCode == Keys.None || !isAllowedKey(e.KeyCode))
				return;

			// We get keyboard_press on keydown and keyboard_release on keyup
			byte[] res = new byte[7];
			res[0] = (byte)FType.KeyboardRelease;
			res[1] = (byte)e.KeyCode;
			res[2] = (e.Control ? (byte)1 : (byte)0);
			res[3] = (e.Alt ? (byte)1 : (byte)0);
			res[4] = (e.Shift ? (byte)1 : (byte)0);
			res[5] = (byte)ActivePanel;
			GComm.Send(res, 6);
		}

		// Read this because infelizent does not detect special chars in KeyDown
		private void GRemote_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e) {
			// if command in progressm return, Keydown ignores all but all press issues?/
			if(e.KeyChar != '\r')		// new line is known problem
				return;
			
			// We get keyboard_press on keydown and keyboard_release on keyup
			byte[] res = new byte[7];
			// Only the Enter character goes out here, as a three-byte KeyboardAuto frame with the
			// character and the panel.
			res[0] = (byte)FType.KeyboardAuto;
			res[1] = (byte)e.KeyChar;
			res[2] = (byte)ActivePanel;
			GComm.Send(res, 3);
		}
		#endregion

		#region Authentication
		// Tick on Authentication timout
		private void AuthTimer_OnTimer() {
			// After more than 50 ticks without a frame, the connecting button is shown again.
			// Every 20 ticks its countdown drops by one, so at 60 ticks it reads 15 - 3 = 12.
			if(!isActive)				// Prevent off-state refresh
				return;

			if(ConnTimeoutCounter > 50)
				btPleaseWait.Visible = true;			// Force back
			ConnTimeoutCounter++;

			// Refresh main form
			if((ConnTimeoutCounter % 20) == 0) {
				string text = String.Format("Connecting ({0:0})... (tap to cancel)", df_Timeout - ConnTimeoutCounter / 20);
				btPleaseWait.Text = text;
				btPleaseWait.Update();
			}
		}

		// Tick on Authentication failure
		private void AuthTimer_OnTimeout() {
			if(!isActive)				// Prevent off-state refresh
				return;

			// Before and after authentication a timeout ends with an error; after a rejection it
			// asks for a new password and resets GComm; AuthRes and AuthAck do nothing.
			switch(CommState) {
			case FType.AuthReq:			// Timeout waiting for auth_request => ERROR
				ExitError("Connection timeout!!!", "Error");
				break;
			case FType.ConnectionEstablished:	// Timeout after transition to operational mode: ERROR
				ExitError("Lost connection to server!!!", "Error");
				break;
			case FType.AuthRej:			// We recived wrong password
				ShowPasswordForm();
				GComm.Reset();
				break;
			case FType.AuthRes:			// Timeout on auth_response: ERROR
			case FType.AuthAck:			// Timeout on last auth_ack: ERROR
				break;
			}
		}

		// Error handling
		private void ExitError(string text, string label) {
			// CommTimer is stopped first so it cannot fire again while the message shows;
			// ShowNiceMessage gets a flag for 192-dpi screens.
			CommTimer.Stop();
			Exit2Welcome();

			bool BigScreen = (CurrentAutoScaleDimensions.Height == 192f);
			Util.ShowNiceMessage(text, label, BigScreen);
		}
		#endregion

		#region Accelerometer
		/// <summary>
		/// Each axis is scaled by 10 and offset by 128 into one byte, so -0.98 becomes 118. A
		/// missing sensor, a read failure or any NaN axis sends nothing.
		/// </summary>
		private void SendGVector(FType frametype) {
			if(mySensor == null)
				return;

			try {
				gvector = mySensor.GetGVector();
			} catch {
				return;
			}

			if(Double.IsNaN(gvector.X) || Double.IsNaN(gvector.Y) || Double.IsNaN(gvector.Z))
				return;

			byte[] res = new byte[10];
			res[0] = (byte)frametype;
			res[1] = (byte)((gvector.X * 10.0) + 128);
			res[2] = (byte)((gvector.Y * 10.0) + 128);
			res[3] = (byte)((gvector.Z * 10.0) + 128);

			GComm.Send(res, 4);
		}

		private void onGMouseTimer(object sender, System.EventArgs e) {
			WakeUpDevice();

			// Restores the 50 ms interval if it was changed, restarting the timer so the new
			// interval takes effect.
			if(GMouseTimer.Interval != 50) {
				GMouseTimer.Enabled = false;
				GMouseTimer.Interval = 50;
				GMouseTimer.Enabled = true;
			}

			// gMouse readings reuse the MouseMove frame type and carry the three axis bytes.
			SendGVector(FType.MouseMove);
		}

		private void onGRaceTimer(object sender, System.EventArgs e) {
			WakeUpDevice();

			if(GRaceTimer.Interval != 50) {
				GRaceTimer.Enabled = false;
				GRaceTimer.Interval = 50;
				GRaceTimer.Enabled = true;
			}

			SendGVector(FType.GRaceXYZ);
		}
		#endregion

		private void WakeUpDevice() {
			// About 5s interval at 50ms ticks
			if(WakeUpTimer++ > 100) {
				Util.SetSystemPowerState(null, 0x10000, 0);
				WakeUpTimer = 0;
			}
		}


		#region Password UI + Keyboard focus
		private void kh_LostFocus(object sender, System.EventArgs e) {
			// Pulls focus back to the hidden kh so keys keep reaching its handlers, except while
			// the list or the password box needs input or the form is inactive.
			if(ExList.Visible || !isActive || edPassword.Visible)
				return;

			if(this.Visible)
				kh.Focus();
		}

		private void btCancel_Click(object sender, System.EventArgs e) {
			// Resumes GComm and restores the applet view before leaving for the Welcome form.
			GComm.Resume();
			HidePasswordForm();
			Exit2Welcome();
		}

		private void btOK_Click(object sender, System.EventArgs e) {
			// CommState goes back to AuthReq so the next authentication round starts over; the new
			// password is stored per profile and answers the next AuthReq.
			CommState = FType.AuthReq;
			Password = edPassword.Text;

			// Save password
			RegistryKey SwitchKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\GRemote");
			SwitchKey.SetValue("Password" + ProfileIdx.ToString(), Password);
			SwitchKey.Close();

			GComm.Resume();
			HidePasswordForm();
		}

		private void ShowPasswordForm() {
			// Both timers stop while the user types, and a second call while btOK is visible does
			// nothing more. bg shows the built-in skins background until HidePasswordForm calls
			// Switch2Applet.
			Timer.Enabled = false;
			CommTimer.Stop();

			if(btOK.Visible)
				return;

			bg.Image = global::GRemote.Properties.Resources.bgSkins;
			btOK.Visible = true;
			btCancel.Visible = true;
			edPassword.Visible = true;
			edPassword.Text = "";
			ExListTitle.Visible = true;
			ExListTitle.TitleText = "Enter password:";
			this.Invalidate();
			SIP.Enabled = true;
			edPassword.Focus();
		}

		private void HidePasswordForm() {
			// Reverses ShowPasswordForm. It reloads the applet image through Switch2Applet and
			// restarts CommTimer with the same (50, 300) as OnActivated, plus the keep-alive
			// Timer.
			btOK.Visible = false;
			btCancel.Visible = false;
			edPassword.Visible = false;
			ExListTitle.Visible = false;
			this.Invalidate();
			SIP.Enabled = false;
			kh.Focus();
			Switch2Applet();
			CommTimer.Start(50, 300);
			Timer.Enabled = true;
		}
		#endregion

		#region Explorer view
		// Help function adds one track
		private void AddTrack(string title) {
			ExItemAdd(title);
		}

		// Help function adds one dir
		private void AddDir(string title) {
			ExItemAdd("[" + title + "]");
		}

		// Help function adds item
		private void ExItemAdd(string text) {
			AlphaImage icon;

			// Explorer lists pick an icon from the text: a leading "[" means folder, then sound
			// and video extensions are checked. EndsWith is case-sensitive, so only all-lower or
			// all-upper extensions match and ".Mp3" gets the file icon. Player lists always use
			// the sound icon.
			if(ExListType == tExListType.ExListTypeExplorer) {
				if(text.Substring(0, 1) == "[") {
					icon = FolderIcon;
				} else if(text.EndsWith(".mp3") || text.EndsWith(".mpc") || text.EndsWith(".wma") ||
					text.EndsWith(".wav") || text.EndsWith(".m3u") || text.EndsWith(".MP3") ||
					text.EndsWith(".MPC") || text.EndsWith(".WMA") || text.EndsWith(".WAV") ||
					text.EndsWith(".M3U")) {
					icon = SoundIcon;
				} else if(text.EndsWith(".avi") || text.EndsWith(".asf") || text.EndsWith(".mov") ||
					text.EndsWith(".divx") || text.EndsWith(".rmvb") || text.EndsWith(".mpg") ||
					text.EndsWith(".AVI") || text.EndsWith(".ASF") || text.EndsWith(".MOV") ||
					text.EndsWith(".DIVX") || text.EndsWith(".RMVB") || text.EndsWith(".MPG")) {
					icon = VideoIcon;
				} else {
					icon = FileIcon;
				}
			} else icon = SoundIcon;
				
			ExListItem item = new ExListItem(ExList, text, icon, ItemHeight);
			ExList.Items.Add(item);
		}

		#region Explorer List swipe
		private void ExList_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			ListMouseDownPosX = e.X;
			ListMouseDownPosY = e.Y;
		}

		private void ExList_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
			byte[] txframe = new byte[5];

			// Mostly vertical gestures are list scrolls and send nothing. A horizontal move over
			// 90 px sends a swipe frame and sets the slide direction used when the next list
			// arrives.
			if(Math.Abs(ListMouseDownPosY - e.Y) > Math.Abs(ListMouseDownPosX - e.X))
				return;

			if((e.X - ListMouseDownPosX) > 90) {
				txframe[0] = (byte) FType.ExListLeftSwipe;
				SlideDir = AnimationDirection.LeftRight;
				GComm.Send(txframe, 1);
			}

			if((ListMouseDownPosX - e.X) > 90) {
				txframe[0] = (byte) FType.ExListRightSwipe;
				SlideDir = AnimationDirection.RightLeft;
				GComm.Send(txframe, 1);
			}
		}

		private void ExListTitle_Click(object sender, System.EventArgs e) {
			byte[] txframe = new byte[5];

			// Taps on the title send single-click and double-click frames with no payload.
			txframe[0] = (byte) FType.ExListSingleClick;
			GComm.Send(txframe, 1);
		}

		private void ExListTitle_DoubleClick(object sender, System.EventArgs e) {
			byte[] txframe = new byte[5];

			txframe[0] = (byte) FType.ExListDoubleClick;
			GComm.Send(txframe, 1);
		}
		#endregion			

		// Element clicked
		private void ExList_ItemClick(object sender, mirabyte.Mobile.TouchControls2.ItemEventArgs e) {
			byte[] txframe = new byte[5];
			// Every tap sends ExListRequest with the item index as one byte. Tapping the item that
			// is already selected also sends ExListSelect; any other item becomes the selection.
			txframe[0] = (byte) FType.ExListRequest;
			txframe[1] = (byte) e.Item.Index;
			GComm.Send(txframe, 2);

			if(ExListSelected == e.Item.Index) {
				txframe[0] = (byte) FType.ExListSelect;
				txframe[1] = (byte) e.Item.Index;
				GComm.Send(txframe, 2);

			} else ExListSelected = e.Item.Index;
		}
		#endregion

		#region Gui Event Handlers generated by VS
		private void GRemote_Load(object sender, System.EventArgs e) {
			//Multi touch for HTC devices and similar with limit of two finger gestures
			htcmt.CatchWndProc(this, 0, 0);
			htcmt.MouseDown += new htcMT.tMouseEventHandler (this.mtDown);
			htcmt.MouseMove += new htcMT.tMouseEventHandler (this.mtMove);
			htcmt.MouseUp += new htcMT.tMouseEventHandler (this.mtUp);
		}

		private void btPleaseWait_Click(object sender, System.EventArgs e) {
			// Tapping the connecting button cancels the connection attempt.
			CommTimer.Stop();
			Exit2Welcome();
		}

		// Active keyboard input
		private void kh_TextChanged(object sender, System.EventArgs e) {
			// Sends the text in kh as UTF-8 after an ActiveKeyboardListener byte, in a 255-byte
			// frame with room for 254 text bytes. Clearing kh afterwards raises TextChanged again,
			// which returns at the empty check.
			if(kh.Text.Length <= 0)
				return;

			byte[] buf = System.Text.Encoding.UTF8.GetBytes(kh.Text);
			byte[] txframe = new byte[255];
			txframe[0] = (byte) FType.ActiveKeyboardListener;

			Array.Copy(buf, 0, txframe, 1, buf.Length);

			GComm.Send(txframe, buf.Length + 1);
			kh.Text = "";
		}
		#endregion
	}
}
