// Stand-in replacement for the commercial mirabyte.Mobile.TouchControls2 library, written from its
// callers in this program. It provides only the types and members the program uses: painted
// buttons, title and button bars, a check box, PNG images with alpha, and a touch-scrolled list
// whose rows are painted by TouchListItem subclasses.

using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace mirabyte.Mobile.TouchControls2 {
	/// <summary>
	/// Slide or fade the list would show when its contents change. The stand-in just repaints.
	/// </summary>
	public enum AnimationDirection {
		None,
		Left,
		Right,
		LeftRight,
		RightLeft,
		Fade,
		FadeIn
	}

	public enum AnimationType {
		Fade
	}

	/// <summary>
	/// A PNG image kept with its alpha channel.
	/// </summary>
	public class AlphaImage {
		private Bitmap bitmap;

		private AlphaImage(Image source) {
			// A copy, so the stream or file the source came from can be closed.
			bitmap = new Bitmap(source);
		}

		public static AlphaImage FromByteArray(byte[] pngBytes) {
			using (MemoryStream ms = new MemoryStream(pngBytes))
			using (Bitmap source = new Bitmap(ms)) {
				return new AlphaImage(source);
			}
		}

		public static AlphaImage FromFile(string path) {
			using (Bitmap source = new Bitmap(path)) {
				return new AlphaImage(source);
			}
		}

		public int Width {
			get { return bitmap.Width; }
		}

		public int Height {
			get { return bitmap.Height; }
		}

		/// <summary>
		/// Draws the image stretched to dest.
		/// </summary>
		public void Draw(Graphics g, Rectangle dest) {
			g.DrawImage(bitmap, dest);
		}

		/// <summary>
		/// Draws the image at its pixel size with its top left corner at (x, y).
		/// </summary>
		public void Draw(Graphics g, int x, int y) {
			g.DrawImage(bitmap, new Rectangle(x, y, bitmap.Width, bitmap.Height));
		}
	}

	/// <summary>
	/// Painting shared by the controls.
	/// </summary>
	internal static class TouchPaint {
		internal const ControlStyles Styles = ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
			ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw |
			ControlStyles.StandardClick | ControlStyles.StandardDoubleClick;

		/// <summary>
		/// Fills the control with BackColor, then its background image stretched over it.
		/// </summary>
		internal static void Background(Control c, Graphics g, bool showImage) {
			g.Clear(c.BackColor);
			if (showImage && c.BackgroundImage != null)
				g.DrawImage(c.BackgroundImage, c.ClientRectangle);
		}

		/// <summary>
		/// Draws text in the control's Font and ForeColor, aligned inside the given margins.
		/// </summary>
		internal static void Text(Control c, Graphics g, string text, StringAlignment h, StringAlignment v,
			int left, int top, int right, int bottom) {
			if (string.IsNullOrEmpty(text))
				return;

			Rectangle r = new Rectangle(left, top, c.ClientSize.Width - left - right, c.ClientSize.Height - top - bottom);
			if (r.Width <= 0 || r.Height <= 0)
				return;

			using (StringFormat sf = new StringFormat())
			using (SolidBrush brush = new SolidBrush(c.ForeColor)) {
				sf.Alignment = h;
				sf.LineAlignment = v;
				g.DrawString(text, c.Font, brush, r, sf);
			}
		}
	}

	/// <summary>
	/// A button that shows a stretched background image with its text on it.
	/// </summary>
	public class TouchPictureButton : Control {
		public TouchPictureButton() {
			SetStyle(TouchPaint.Styles, true);
			ShowBackgroundImage = true;
			TextAlignmentH = StringAlignment.Center;
			TextAlignmentV = StringAlignment.Center;
		}

		public bool ShowBackgroundImage { get; set; }
		public bool ShowIcon { get; set; }
		public bool TransparentBackgroundImage { get; set; }
		public int SpaceBottom { get; set; }
		public int SpaceIcon { get; set; }
		public int SpaceLeft { get; set; }
		public int SpaceRight { get; set; }
		public int SpaceTop { get; set; }
		public StringAlignment TextAlignmentH { get; set; }
		public StringAlignment TextAlignmentV { get; set; }

		protected override void OnTextChanged(EventArgs e) {
			base.OnTextChanged(e);
			Invalidate();
		}

		protected override void OnPaintBackground(PaintEventArgs e) {
			TouchPaint.Background(this, e.Graphics, ShowBackgroundImage);
		}

		protected override void OnPaint(PaintEventArgs e) {
			// A disabled button paints like an enabled one; the program greys it through ForeColor.
			TouchPaint.Text(this, e.Graphics, Text, TextAlignmentH, TextAlignmentV,
				SpaceLeft, SpaceTop, SpaceRight, SpaceBottom);
			base.OnPaint(e);
		}
	}

	/// <summary>
	/// A title bar showing TitleText over its background.
	/// </summary>
	public class TouchTitleBar : Control {
		private string titleText = "";

		public TouchTitleBar() {
			SetStyle(TouchPaint.Styles, true);
		}

		public string TitleText {
			get { return titleText; }
			set {
				titleText = value;
				Invalidate();
			}
		}

		public StringAlignment HorizontalAlignment { get; set; }
		public StringAlignment VerticalAlignment { get; set; }
		public bool LeftButtonShow { get; set; }
		public int LeftButtonTextSpacing { get; set; }
		public bool RightButtonShow { get; set; }
		public int RightButtonTextSpacing { get; set; }
		public int SpaceLeft { get; set; }
		public int SpaceRight { get; set; }

		protected override void OnPaintBackground(PaintEventArgs e) {
			TouchPaint.Background(this, e.Graphics, true);
		}

		protected override void OnPaint(PaintEventArgs e) {
			TouchPaint.Text(this, e.Graphics, titleText, HorizontalAlignment, VerticalAlignment,
				SpaceLeft, 0, SpaceRight, 0);
			base.OnPaint(e);
		}
	}

	/// <summary>
	/// A bar along the screen edge that shows its background.
	/// </summary>
	public class TouchButtonBar : Control {
		public enum HorizontalButtonAlignment {
			Center,
			Right
		}

		public enum VerticalButtonAlignment {
			Middle,
			Center
		}

		public TouchButtonBar() {
			SetStyle(TouchPaint.Styles, true);
		}

		public bool ButtonsVisible { get; set; }
		public HorizontalButtonAlignment HorizontalAlignment { get; set; }
		public VerticalButtonAlignment VerticalAlignment { get; set; }
		public int SpaceBetweenButtons { get; set; }
		public int SpaceBottom { get; set; }
		public int SpaceLeft { get; set; }
		public int SpaceRight { get; set; }
		public int SpaceTop { get; set; }

		protected override void OnPaintBackground(PaintEventArgs e) {
			TouchPaint.Background(this, e.Graphics, true);
		}
	}

	/// <summary>
	/// A check box drawn as an image for each state followed by its text. A tap toggles it.
	/// </summary>
	public class TouchCheckBox : Control {
		private bool isChecked;
		private AlphaImage imageChecked;
		private AlphaImage imageUnchecked;

		public TouchCheckBox() {
			SetStyle(TouchPaint.Styles, true);
		}

		public bool Checked {
			get { return isChecked; }
			set {
				isChecked = value;
				Invalidate();
			}
		}

		public AlphaImage ImageChecked {
			get { return imageChecked; }
			set {
				imageChecked = value;
				Invalidate();
			}
		}

		public AlphaImage ImageUnchecked {
			get { return imageUnchecked; }
			set {
				imageUnchecked = value;
				Invalidate();
			}
		}

		public int SpaceLeft { get; set; }

		protected override void OnClick(EventArgs e) {
			Checked = !Checked;
			base.OnClick(e);
		}

		protected override void OnTextChanged(EventArgs e) {
			base.OnTextChanged(e);
			Invalidate();
		}

		protected override void OnPaintBackground(PaintEventArgs e) {
			TouchPaint.Background(this, e.Graphics, true);
		}

		protected override void OnPaint(PaintEventArgs e) {
			AlphaImage img = isChecked ? imageChecked : imageUnchecked;
			int textLeft = SpaceLeft;

			if (img != null) {
				img.Draw(e.Graphics, SpaceLeft, (ClientSize.Height - img.Height) / 2);
				textLeft = SpaceLeft + img.Width + SpaceLeft;
			}

			TouchPaint.Text(this, e.Graphics, Text, StringAlignment.Near, StringAlignment.Center,
				textLeft, 0, 0, 0);
			base.OnPaint(e);
		}
	}

	public class ItemEventArgs : EventArgs {
		public ItemEventArgs(TouchListItem item) {
			Item = item;
		}

		public TouchListItem Item { get; private set; }
	}

	/// <summary>
	/// One row of a TouchListBox. Subclasses paint the row in OnPaint.
	/// </summary>
	public class TouchListItem {
		// The row as last painted, drawn again until the list drops it.
		internal Bitmap Cache;

		public TouchListBox TouchListBox { get; set; }
		public int Height { get; set; }
		public int Index { get; internal set; }
		public bool Selected { get; internal set; }

		public virtual void Dispose() {
			DropCache();
		}

		/// <summary>
		/// Paints the row into a bitmap as wide as the list and Height high.
		/// </summary>
		public virtual void OnPaint(PaintEventArgs e) {
		}

		internal void DropCache() {
			if (Cache != null) {
				Cache.Dispose();
				Cache = null;
			}
		}
	}

	/// <summary>
	/// The rows of a TouchListBox. Adding numbers the rows; clearing disposes them.
	/// </summary>
	public class TouchListItemCollection : Collection<TouchListItem> {
		protected override void InsertItem(int index, TouchListItem item) {
			base.InsertItem(index, item);
			for (int i = index; i < Count; i++)
				this[i].Index = i;
		}

		protected override void ClearItems() {
			foreach (TouchListItem item in this)
				item.Dispose();
			base.ClearItems();
		}
	}

	/// <summary>
	/// A list of rows stacked from the top, scrolled by dragging and selected by tapping.
	/// </summary>
	public class TouchListBox : Control {
		public delegate void OnItemClick(object sender, ItemEventArgs e);
		public delegate void SelectedIndexChanged(object sender, int oldIndex, int newIndex);

		public event OnItemClick ItemClick;
		public event SelectedIndexChanged OnSelectedIndexChanged;

		// Vertical travel in pixels after which a press becomes a drag instead of a tap.
		private const int DragThreshold = 8;
		private const int ScrollBarWidth = 4;

		private TouchListItemCollection items = new TouchListItemCollection();
		private int selectedIndex = -1;
		private int scroll;

		private bool pressed;
		private bool dragging;
		private int pressX;
		private int pressY;
		private int pressScroll;

		public TouchListBox() {
			SetStyle(TouchPaint.Styles, true);
			ScrollBarColor = Color.Gray;
		}

		public TouchListItemCollection Items {
			get { return items; }
		}

		public int CacheDistance { get; set; }
		public Color ScrollBarColor { get; set; }
		public int SelectionTimerInterval { get; set; }
		public bool UseCache { get; set; }

		public int SelectedIndex {
			get { return selectedIndex; }
			set {
				selectedIndex = value;
				ApplySelection();
				Invalidate();
			}
		}

		public void PrepareAnimation() {
			DropCaches();
			Invalidate();
		}

		/// <summary>
		/// Shows the current rows from the top with nothing selected.
		/// </summary>
		public void UpdateList(AnimationDirection dir) {
			UpdateList(false);
		}

		public void UpdateList(AnimationDirection dir, AnimationType type, bool keepScroll) {
			UpdateList(keepScroll);
		}

		/// <summary>
		/// Shows the current rows. keepScroll keeps the scroll position and the selection;
		/// otherwise the list goes back to the top with nothing selected.
		/// </summary>
		public void UpdateList(bool keepScroll) {
			if (keepScroll) {
				if (selectedIndex >= items.Count)
					selectedIndex = -1;
			} else {
				scroll = 0;
				selectedIndex = -1;
			}
			ClampScroll();
			DropCaches();
			ApplySelection();
			Invalidate();
		}

		private int ContentHeight() {
			int h = 0;
			foreach (TouchListItem item in items)
				h += item.Height;
			return h;
		}

		private void ClampScroll() {
			int max = ContentHeight() - ClientSize.Height;
			if (scroll > max)
				scroll = max;
			if (scroll < 0)
				scroll = 0;
		}

		private void DropCaches() {
			foreach (TouchListItem item in items)
				item.DropCache();
		}

		private void ApplySelection() {
			foreach (TouchListItem item in items) {
				bool selected = item.Index == selectedIndex;
				if (item.Selected != selected) {
					item.Selected = selected;
					item.DropCache();
				}
			}
		}

		/// <summary>
		/// The index of the row at y in client coordinates, or -1 below the last row.
		/// </summary>
		private int IndexAt(int y) {
			int top = -scroll;
			for (int i = 0; i < items.Count; i++) {
				int h = items[i].Height;
				if (y >= top && y < top + h)
					return i;
				top += h;
			}
			return -1;
		}

		private Bitmap RowImage(TouchListItem item, int width) {
			Bitmap b = item.Cache;
			if (b != null && b.Width == width && b.Height == item.Height)
				return b;

			item.DropCache();
			b = new Bitmap(width, item.Height);
			using (Graphics g = Graphics.FromImage(b)) {
				Rectangle rect = new Rectangle(0, 0, width, item.Height);
				using (PaintEventArgs pe = new PaintEventArgs(g, rect)) {
					item.OnPaint(pe);
				}
			}
			item.Cache = b;
			return b;
		}

		protected override void OnPaintBackground(PaintEventArgs e) {
			e.Graphics.Clear(BackColor);
		}

		protected override void OnPaint(PaintEventArgs e) {
			Graphics g = e.Graphics;
			int width = ClientSize.Width;
			int height = ClientSize.Height;

			if (width > 0 && height > 0) {
				int top = -scroll;
				foreach (TouchListItem item in items) {
					if (item.Height > 0 && top + item.Height > 0 && top < height)
						g.DrawImage(RowImage(item, width), new Rectangle(0, top, width, item.Height));
					top += item.Height;
				}

				int content = ContentHeight();
				if (content > height) {
					int thumb = Math.Max(20, height * height / content);
					int thumbTop = (int)((long)scroll * (height - thumb) / (content - height));
					using (SolidBrush brush = new SolidBrush(ScrollBarColor)) {
						g.FillRectangle(brush, width - ScrollBarWidth, thumbTop, ScrollBarWidth, thumb);
					}
				}
			}
			base.OnPaint(e);
		}

		protected override void OnResize(EventArgs e) {
			ClampScroll();
			base.OnResize(e);
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			if (e.Button == MouseButtons.Left) {
				pressed = true;
				dragging = false;
				pressX = e.X;
				pressY = e.Y;
				pressScroll = scroll;
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e) {
			if (pressed && (e.Button & MouseButtons.Left) != 0) {
				if (!dragging && Math.Abs(e.Y - pressY) > DragThreshold)
					dragging = true;

				if (dragging) {
					int old = scroll;
					scroll = pressScroll + pressY - e.Y;
					ClampScroll();
					if (scroll != old)
						Invalidate();
				}
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e) {
			// A sideways swipe is no tap either.
			bool tap = pressed && !dragging && Math.Abs(e.X - pressX) <= DragThreshold && e.Button == MouseButtons.Left;
			pressed = false;
			dragging = false;
			base.OnMouseUp(e);

			if (tap)
				Tap(e.Y);
		}

		private void Tap(int y) {
			int index = IndexAt(y);
			if (index < 0)
				return;

			int old = selectedIndex;
			if (index != old) {
				selectedIndex = index;
				ApplySelection();
				Invalidate();
				if (OnSelectedIndexChanged != null)
					OnSelectedIndexChanged(this, old, index);
			}

			// Last, because handlers may replace the rows.
			if (index < items.Count && ItemClick != null)
				ItemClick(this, new ItemEventArgs(items[index]));
		}
	}
}
