/*
 * Helpers that write test photos to temp folders and act on the main window as a user would. They
 * show the window, drop a file, click a menu item and answer the next file dialog or message box.
 * Open is ShowMain followed by Drop. The Answer methods must be called before the action that
 * shows the dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ToBlog.Tests
{
    /// <summary>
    /// Photos made by the tests, and the steps a user takes on the main window.
    /// </summary>
    static class Photos
    {
        public static string NewFolder()
        {
            // Each call gets its own folder named from a GUID in "N" form, 32 hex digits without
            // hyphens. The folder is not removed here.
            string d = Path.Combine(Path.GetTempPath(), "blogsize-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            return d;
        }

        /// <summary>
        /// A JPEG whose left half is red and right half blue.
        /// </summary>
        public static string Make(string dir, string name, int w, int h)
        {
            string path = Path.Combine(dir, name);
            using (var b = new Bitmap(w, h))
            {
                // With an odd width the red part is w / 2 rounded down. Because JPEG is lossy, the
                // tests compare colours against thresholds, not exact values.
                using (var g = Graphics.FromImage(b))
                {
                    g.Clear(Color.Blue);
                    g.FillRectangle(Brushes.Red, 0, 0, w / 2, h);
                }
                using (var fs = File.Create(path))
                    b.Save(fs, ImageFormat.Jpeg);
            }
            return path;
        }

        /// <summary>
        /// Where the program keeps URLList.txt and SaveList.txt.
        /// </summary>
        public static string ProgramFile(string name)
        {
            return Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), name);
        }

        public static BlogSizeForm ShowMain()
        {
            var form = new BlogSizeForm();
            form.Show();
            // DoEvents processes the pending messages so the window is up before the test acts on
            // it.
            Application.DoEvents();
            return form;
        }

        public static void Drop(Control target, string path)
        {
            // The data carries a one-path file list, and the event offers Copy as both the allowed
            // and the current effect.
            var data = new DataObject(DataFormats.FileDrop, new[] { path });
            Ui.Call(target, "OnDragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
        }

        public static BlogSizeForm Open(string path)
        {
            var form = ShowMain();
            Drop(form, path);
            return form;
        }

        public static Image Shown(BlogSizeForm form)
        {
            return Ui.Get<PictureBox>(form, "m_PictureBox1").Image;
        }

        public static void Click(BlogSizeForm form, string item)
        {
            Ui.Get<ToolStripMenuItem>(form, item).PerformClick();
        }

        public static IEnumerable<T> All<T>(Control c) where T : Control
        {
            // The search is depth first: each control is yielded before its children, and the
            // children of a match are searched too.
            foreach (Control k in c.Controls)
            {
                if (k is T) yield return (T)k;
                foreach (var d in All<T>(k)) yield return d;
            }
        }

        /// <summary>
        /// Answers the next file dialog (Mono's own form) with a path, or cancels it.
        /// </summary>
        public static void AnswerFileDialog(string path)
        {
            Ui.OnNextDialog(f =>
            {
                // A null path closes the dialog without choosing anything, which the tests treat
                // as cancelling.
                if (path == null)
                {
                    f.Close();
                    return;
                }
                // Otherwise the path goes into the first combo box with DropDown style, and the
                // first button titled Open or Save is pressed.
                All<ComboBox>(f).First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                All<Button>(f).First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
            });
        }

        public static void AnswerMessage(Action<string> seen, DialogResult answer = DialogResult.OK)
        {
            Ui.OnNextDialog(f =>
            {
                // The message text is read from the msgbox_text field. The answer, OK unless
                // given, is set before the box is closed.
                seen(Ui.Get<string>(f, "msgbox_text"));
                f.DialogResult = answer;
                f.Close();
            });
        }
    }
}
