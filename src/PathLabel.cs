using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace ToBlog {
    /// <summary>
    /// Label that shortens a long path by replacing middle folders with "..." until it fits its
    /// width.
    /// </summary>
    public class PathLabel : Label {
        [Browsable(false), DefaultValue(false)]
        public override bool AutoSize {
            // Auto size is fixed off, since the text must be fitted to the label's width rather
            // than the width to the text.
            get { return false; }
        }

        protected override void OnPaint(PaintEventArgs e) {
            Rectangle r = ClientRectangle;
            RectangleF rectangle =
              new RectangleF(r.X, ClientRectangle.Y, ClientRectangle.Width, ClientRectangle.Height);
            using (Brush brush = new SolidBrush(ForeColor)) {
                e.Graphics.DrawString(FitToWidth(e.Graphics, Text),
                  Font, brush, rectangle);
            }
        }

        private string FitToWidth(Graphics g, string fullpath) {
            SizeF size = g.MeasureString(fullpath, Font);
            // Stops once the text fits or MakeShort can shorten no further, so the loop always
            // ends.
            while (Size.Width < size.Width) {
                string path = MakeShort(fullpath);
                if (fullpath == path) { break; }
                size = g.MeasureString(path, Font);
                fullpath = path;
            }
            return fullpath;
        }

        /// <summary>
        /// First replaces the middle segment with "..."; later calls remove a neighbour of it while
        /// keeping the first and last segments. For example, C:\a\b\c\f.png becomes
        /// C:\a\...\c\f.png. A path of one or two segments has no middle and is kept whole.
        /// </summary>
        private string MakeShort(string path) {
            List<string> dirs = new List<string>(path.Split('\\'));
            int center = dirs.Count / 2;
            if (dirs.Count > 2 && dirs[center] != "...") {
                dirs[center] = "...";
            } else if (dirs.Count % 2 == 0 && center > 1) {
                dirs.RemoveAt(center - 1);
            } else if (dirs.Count % 2 == 1 && center < dirs.Count - 2) {
                dirs.RemoveAt(center + 1);
            }

            StringBuilder sb = new StringBuilder(dirs[0]);
            for (int i = 1; i < dirs.Count; i++) {
                sb.Append('\\').Append(dirs[i]);
            }

            return sb.ToString();
        }
    }
}
