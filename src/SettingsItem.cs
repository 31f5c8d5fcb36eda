/*
 * A list row that shows a bold title above a smaller subtitle, with an optional icon at each end,
 * on a background image. The constructor sets the fonts and colours and captures the row width.
 * OnPaint draws the background for the current Selected state, places both text lines through
 * drawText and drawSubText, and then paints the icons on top. Dispose releases the two fonts the
 * constructor created.
 */
using System.Windows.Forms;
using System.Drawing;

using mirabyte.Mobile.TouchControls2;

namespace GRemote {
    public class SettingsItem : TouchListItem {
        /// <summary>
        /// Copied from the list box once, in the constructor. Every background and right-icon
        /// position is computed from this value, not from the clip rectangle.
        /// </summary>
        private int Width;

        private string Text;
        private string SubText;
        private AlphaImage LeftIcon;
        private AlphaImage RightIcon;
        /// <summary>
        /// Drawn when the row is not selected; BackgroundSelected is drawn in its place when it is.
        /// OnPaint dereferences whichever one applies without a null check.
        /// </summary>
        private AlphaImage BackgroundImage;
        private AlphaImage BackgroundSelected;

        private Font TextFont;
        private Font SubTextFont;

        private Color SubTextFontColor;
        private Color SubTextFontColorSelected;
        private Color TextFontColor;
        private Color TextFontColorSelected;

        public SettingsItem(TouchListBox TouchListBox, string text, string SubText, AlphaImage leftImage, AlphaImage rightImage, AlphaImage bg, AlphaImage bgSelected, int height) {
            this.TouchListBox = TouchListBox;
            Text = text;
            this.SubText = SubText;
            LeftIcon = leftImage;
            RightIcon = rightImage;
            Height = height;

            Width = TouchListBox.Width;

            // Only these two fonts are created here, so they are the only objects Dispose
            // releases.
            TextFont = new Font("Tahoma", 10, FontStyle.Bold);
            SubTextFont = new Font("Tahoma", 8, FontStyle.Regular);

            SubTextFontColor = Color.DimGray;
            SubTextFontColorSelected = Color.Silver;
            TextFontColor = Color.Black;
            TextFontColorSelected = Color.LightGray;

            BackgroundImage = bg;
            BackgroundSelected = bgSelected;
        }
        public override void Dispose() {
            base.Dispose();
            TextFont.Dispose();
            SubTextFont.Dispose();
        }

        public override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics;
            Rectangle rect = e.ClipRectangle;
            // Text indent without a left icon, for example 10 px for a 50 px row.
            int textLeftPos = Height / 5;


            // The left icon takes a square as wide as the row is high, so the text starts 2 px
            // past it: 52 px for a 50 px row.
            if (LeftIcon != null)
                textLeftPos = Height + 2;

            // Both branches draw the same layout. Only the background image and the two text
            // colours differ, so the row looks inverted when selected.
            if (Selected) {
                Rectangle r = new Rectangle(0, 0, Width, Height);
                BackgroundSelected.Draw(g, r);

                drawText(g, rect, textLeftPos, Text, TextFont, TextFontColorSelected);
                drawSubText(g, rect, textLeftPos, SubText, SubTextFont, SubTextFontColorSelected);

            }
            else {
                Rectangle r = new Rectangle(0, 0, Width, Height);
                BackgroundImage.Draw(g, r);

                drawText(g, rect, textLeftPos, Text, TextFont, TextFontColor);
                drawSubText(g, rect, textLeftPos, SubText, SubTextFont, SubTextFontColor);
            }

            // Paint Right icon
            if (RightIcon != null) {
                // An icon less than half the row height or taller than the row is stretched into a
                // square inset 2 px. For a 40 px row, a 16 px icon (32 < 40) is drawn at 36x36,
                // while a 24 px icon is drawn unscaled with top (40-24)/2 = 8.
                if (RightIcon.Height * 2 < Height || RightIcon.Height > Height) {// Scale
                    // The right icon sits in the last Height-wide column, so its square starts at
                    // Width-Height+2.
                    Rectangle r = new Rectangle(Width - Height + 2, 2, Height - 4, Height - 4);
                    RightIcon.Draw(g, r);
                }
                else { // Center
                    int top = (Height - RightIcon.Height) / 2;
                    RightIcon.Draw(g, Width - Height, top);
                }
            }

            // Paint Left icon
            if (LeftIcon != null) {
                // Same scale-or-center rule as the right icon, anchored at the left edge.
                if (LeftIcon.Height * 2 < Height || LeftIcon.Height > Height) { // Scale
                    Rectangle r = new Rectangle(2, 2, Height - 4, Height - 4);
                    LeftIcon.Draw(g, r);
                }
                else { // Center
                    int top = (Height - LeftIcon.Height) / 2;
                    LeftIcon.Draw(g, 0, top);
                }
            }
        }

        private void drawText(Graphics g, Rectangle rect, int textLeftPos, string text, Font font, Color fontcolor) {
            Rectangle MesRect = new Rectangle(0, 0, 10024, 300);
            // The measuring area is far larger than any row, so the measured size is the text's
            // natural height. Only the height is used, to size the drawing rectangle.
            SizeF textSize = g.MeasureString(text, font, MesRect.Size);
            SolidBrush textBrush = new SolidBrush(fontcolor);

            // Places the title so its bottom lands 2 px below the row's middle. With Height 50 and
            // a 16 px line: 25-16+2 = 11, so the text ends at 27.
            int textTopPos = (int)((Height / 2) - textSize.Height) + 2;
            Rectangle textRect = new Rectangle(textLeftPos, rect.Y + textTopPos, rect.Width - textLeftPos, (int)textSize.Height);

            g.DrawString(text, font, textBrush, textRect);
            textBrush.Dispose();
        }

        private void drawSubText(Graphics g, Rectangle rect, int textLeftPos, string text, Font font, Color fontcolor) {
            Rectangle MesRect = new Rectangle(0, 0, 10024, 300);
            SizeF textSize = g.MeasureString(text, font, MesRect.Size);
            SolidBrush textBrush = new SolidBrush(fontcolor);

            // The subtitle starts where the title ends, 2 px below the middle (27 for a 50 px
            // row), so the two lines stack without overlapping.
            int textTopPos = (Height / 2) + 2;
            Rectangle textRect = new Rectangle(textLeftPos, rect.Y + textTopPos, rect.Width - textLeftPos, (int)textSize.Height);

            g.DrawString(text, font, textBrush, textRect);
            textBrush.Dispose();
        }
    }
}
