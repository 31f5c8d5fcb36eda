/*
 * Paints one touch-list row: a highlighted or striped background, then text right of the icon area
 * centred as one or two lines, then the icon over the left edge. The constructor captures the list
 * width and creates the font that Dispose releases.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using mirabyte.Mobile.TouchControls2;
using Microsoft.WindowsCE.Forms;


namespace GRemote
{
    public class ExListItem : TouchListItem
    {
        private int Width;
        private string Text;
        private AlphaImage Icon;
        private Font TextFont;

        public ExListItem(TouchListBox TouchListBox, string text, AlphaImage leftImage, int height)
        {
            this.TouchListBox = TouchListBox;
            this.Text = text;
            this.Icon = leftImage;
            this.Height = height;
            this.Width = TouchListBox.Width;
            this.TextFont = new Font("Tahoma", 8f, FontStyle.Regular);
        }
        

        public override void Dispose()
        {
            base.Dispose();
            TextFont.Dispose();
        }

        public override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics;
            Rectangle clipRect = e.ClipRectangle;

            if (Selected) {
                g.Clear(Color.DarkOrange);
                
                drawText(g, clipRect, Text, TextFont, Color.Black);

            } else {
                // Unselected rows alternate: even Index black, odd dark grey.
                if (Index % 2 == 0) {
                    g.Clear(Color.Black);
                } else {
                    g.Clear(Color.FromArgb(40, 40, 40));
                }
                
                drawText(g, clipRect, Text, TextFont, Color.Silver);
                
                
            }
            // Icons taller than the row, or under half its height, are scaled into a square inset
            // 2 pixels; others keep their size and are centred vertically, e.g. row 40, icon 24
            // gives y = 8.
            if (Icon.Height*2 < Height || Icon.Height > Height) {
                Rectangle dest = new Rectangle(2,2,Height-4,Height-4);
                Icon.Draw(g, dest);
            } else {
                int y = ((Height-Icon.Height)/2);
                Icon.Draw(g,0, y);
            }
        }

        private void drawText(Graphics g, Rectangle rect, string text, Font font, Color fontcolor) {
            
            // Text starts past a square as wide as the row is high, which is where the icon goes.
            int textX = Height+2;
            
            System.Drawing.Rectangle textArea = new Rectangle(0, 0, rect.Width - textX, 300);
            System.Drawing.Rectangle boundingrect = new Rectangle(0, 0, 10024, 300);


            // The very wide box gives one line's height and the text area gives the wrapped
            // height, so equal heights mean the text fits on one line.
            SizeF lineSize = g.MeasureString(text, font, boundingrect.Size);
            SizeF wrappedSize = g.MeasureString(text, font, textArea.Size);


           
            SolidBrush brush = new SolidBrush(fontcolor);


            int textY;

            if (wrappedSize.Height == lineSize.Height) {
                textY = (int)(Height - (wrappedSize.Height)) / 2 + 1;
            } else {
                // Wrapped text is centred as two lines, and the rectangle below is two lines tall,
                // so further lines are cut off.
                textY = (int)(Height - (lineSize.Height*2)) / 2 + 1;
            }
            
                   

            
            Rectangle drawingboundingrect = new Rectangle(textX, rect.Y + textY, rect.Width - textX, (int)(lineSize.Height) * 2);
           
            
            g.DrawString(text, font, brush, drawingboundingrect);
            brush.Dispose();
        }
    }
}
