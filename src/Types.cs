/*
 * Shared protocol and UI types. FType codes are the first byte of each frame, and FFrameLen gives
 * the payload lengths of fixed-size frames. TCPComm's read thread raises ReceivedHandler with a
 * ReceivedEventArgs for each chunk, and cStoper raises its tick and timeout events through
 * delegateOnTimerCallback.
 */
using System;
using System.Drawing;
using System.Net;

namespace GRemote
{
	/// <summary>
	/// Frame type, the first payload byte of every frame. 5 and 6 are the keep-alive and its
	/// answer and stay literals; 38 is the server's reply to a ConnectReq query.
	/// </summary>
	public enum FType : byte
	{
		/// <summary>
		/// AuthUtils copies the 32-byte challenge from index 1 onward, so an AuthReq frame must
		/// hold at least 33 bytes.
		/// </summary>
		AuthReq = 1,
		AuthRes = 2,
		AuthAck = 3,
		AuthRej = 4,
		ConnectionEstablished = 7,
		EchoSearchQuery = 8,
		EchoSearchRes = 9,
		EchoSearchResAuto = 10,
		Exit2Welcome = 11,
		DemoFrame = 12,
		ServerShutdown = 13,
		SwitchToPanel = 14,
		SwitchToPrevApplet = 15,
		KeyboardMode = 16,
		IbmTP = 17,
		OpenSipKeyboard = 18,
		TouchPadEn = 19,
		ScrollEn = 20,
		GMouseEn = 21,
		GRaceEn = 22,
		StartFrameCnt = 23,
		AnyMouseDown = 24,
		AnyMouseUp = 25,
		AnyMouseScroll = 26,
		MouseMove = 27,
		MouseClick = 28,
		mRawMoveXY = 29,
		URawScale = 30,
		GMouseBase = 31,
		GRaceXYZ = 32,
		KeyboardPress = 33,
		KeyboardRelease = 34,
		KeyboardAuto = 35,
		ActiveKeyboardListener = 36,
		ExListSwitchPlayer = 37,
		ConnectReq = 38,
		ExListAck = 39,
		ExListBegin = 40,
		ExListEntry = 41,
		ExListEnd = 42,
		ExListTitle = 43,
		ExListEntryPos = 44,
		ExListExplorerTitle = 45,
		ExListExplorerNoFavs = 46,
		ExListRequest = 47,
		ExListSelect = 48,
		ExListLeftSwipe = 49,
		ExListRightSwipe = 50,
		ExListSingleClick = 51,
		ExListDoubleClick = 52
	}

	/// <summary>
	/// Payload lengths of the frames whose length is fixed.
	/// </summary>
	public enum FFrameLen
	{
		/// <summary>
		/// Several names share the value 2, so turning a number back into a name, as ToString does,
		/// may give any of them.
		/// </summary>
		MT_Supremo = 2,
		MouseClick = 2,
		AnyMouseScroll = 2,
		MouseMove = 4,
		AnyMouseDown = 5,
		TouchPadEn = 6,
		ScrollEn = 6,
		AuthRes = 33
	}

	public enum tGCommTransport { TCPIP, Bluetooth }

	public enum tGCommErrors { OK, BT_ERROR }

	public enum ExListElementType { ExListElementTypeWianmp, ExListElementTypeDir, ExListElementTypeFile }

	public enum tExListType { ExListTypeHidden, ExListTypeWinamp, ExListTypeExplorer }

	public enum tTimerState { Null, Idle, RotateReq }

	public enum tScreenState { ProfileOptionsScreen, DeleteScreen, DefaultScreen, SkinScreen, SkinPrevievScreen, AboutScreen }

	public delegate void delegateGCommOnRecive(byte[] buff, int len);

	public delegate void delegateOnTimerCallback();

	public delegate void ReceivedHandler(object sender, ReceivedEventArgs e);

	/// <summary>
	/// TCPComm passes its single 1024-byte read buffer as Data and reuses it for the next read once
	/// the handler returns. Only the first Len bytes are valid, and a handler that keeps them must
	/// copy them. The sender is always null.
	/// </summary>
	public class ReceivedEventArgs : EventArgs
	{
		public EndPoint RemoteHost;
		public byte[] Data;
		public int Len;

		public ReceivedEventArgs(EndPoint remoteHost, byte[] data, int len)
		{
			RemoteHost = remoteHost;
			Data = data;
			Len = len;
		}
	}

	public struct tAppletInfo
	{
		public Bitmap Mask;
		public tExListType Type;
		public string TopImg;
		public string ImgPath;
	}

	public struct tTouchPadInfo
	{
		/// <summary>
		/// cStoper is a class, so every copy of this struct shares the same stopper, while the
		/// other fields are copied by value.
		/// </summary>
		public cStoper ClickStoper;
		public bool CanMove;
		public bool CanScroll;
		public int MoveXPos;
		public int MoveYPos;
	}

	public struct sProfile
	{
		public string Address;
		public string Name;
		public string Pass;
		public string Mac;
		public int isIP;
		public bool iSdefault;
		public bool deleteIt;
	}

	public struct sSkin
	{
		public string Name;
		public int Width;
		public int Height;
		public bool iSdefault;
	}
}
