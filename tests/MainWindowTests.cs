/*
 * Tests the main photo window: opening a photo by menu or by drop, the size fitted for display,
 * rotation, the zoom wheel, the crop frame and its colour, and which menus are enabled. Each test
 * writes its photos to a fresh temp folder first. It then drives a window opened empty or with a
 * photo dropped on it. The checks cover the shown image, the status text, menu state and named
 * fields such as rotation, zoom and brightness.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace ToBlog.Tests
{
    public class MainWindowTests
    {
        /// <summary>
        /// A 400x300 photo has a short side of 300, scaled to 240, a factor of 0.8, so the long
        /// side 400 becomes 320. The status label shows the source size and the shown size. Rotate
        /// stays disabled until a picture is loaded.
        /// </summary>
        [Fact]
        public void OpenFromMenuFitsTheShortSideTo240AndEnablesTheMenus()
        {
            string photo = Photos.Make(Photos.NewFolder(), "a.jpg", 400, 300);
            Ui.Run(() =>
            {
                using (var form = Photos.ShowMain())
                {
                    Assert.False(Ui.Get<ToolStripMenuItem>(form, "ToolStripMenuItemRotate").Enabled);
                    // The dialog answer is set up before the click, because the click is what
                    // opens the dialog.
                    Photos.AnswerFileDialog(photo);
                    Photos.Click(form, "ToolStripMenuItemFileOpen");

                    Assert.Equal(new Size(320, 240), Photos.Shown(form).Size);
                    // Mono's PictureBox shows no 24bpp image on screen.
                    Assert.Equal(System.Drawing.Imaging.PixelFormat.Format32bppArgb, Photos.Shown(form).PixelFormat);
                    Assert.Equal("400x300→320x240", Ui.Get<ToolStripStatusLabel>(form, "toolStripStatusLabel1").Text);
                    // All four editing menus must be enabled once a picture is loaded.
                    foreach (var item in new[] { "ToolStripMenuItemRotate", "ToolStripMenuItemResize", "ToolStripMenuItemKoudo", "ToolStripMenuItemSharpness" })
                        Assert.True(Ui.Get<ToolStripMenuItem>(form, item).Enabled, item);
                }
            });
        }

        /// <summary>
        /// Cancelling the open dialog closes a window that holds nothing, but keeps a window with a
        /// picture open and reloads the picture.
        /// </summary>
        [Fact]
        public void CancellingTheOpenDialogClosesAnEmptyWindowAndReloadsAnOpenedPhoto()
        {
            string photo = Photos.Make(Photos.NewFolder(), "a.jpg", 400, 300);
            Ui.Run(() =>
            {
                using (var form = Photos.ShowMain())
                {
                    Photos.AnswerFileDialog(null);
                    Photos.Click(form, "ToolStripMenuItemFileOpen");
                    // Either outcome passes, whether the form is disposed or only hidden.
                    Assert.True(form.IsDisposed || !form.Visible);
                }
                using (var form = Photos.Open(photo))
                {
                    // The turn comes before reopening, so seeing 320x240 instead of 240x320 proves
                    // the photo was reloaded with the turn undone.
                    Photos.Click(form, "ToolStripMenuItemRotateRight");
                    Photos.AnswerFileDialog(null);
                    Photos.Click(form, "ToolStripMenuItemFileOpen");
                    Assert.True(form.Visible);
                    Assert.Equal(new Size(320, 240), Photos.Shown(form).Size);
                }
            });
        }

        [Fact]
        public void AFileThatIsNotAnImageIsRefusedAndChangesNothing()
        {
            string dir = Photos.NewFolder();
            string photo = Photos.Make(dir, "a.jpg", 400, 300);
            string bad = Path.Combine(dir, "bad.jpg");
            // A text file with a .jpg name, so the extension alone cannot make it load.
            File.WriteAllText(bad, "not a picture");
            Ui.Run(() =>
            {
                using (var form = Photos.Open(photo))
                {
                    string said = null;
                    // The message answer is set up before the drop that shows the message, and it
                    // records the message text.
                    Photos.AnswerMessage(m => said = m);
                    Photos.Drop(Ui.Get<PictureBox>(form, "m_PictureBox1"), bad);
                    Assert.Equal("画像が不正なため読み込むことができませんでした。", said);
                    // The refused drop must leave the shown picture and the status text as they
                    // were.
                    Assert.Equal(new Size(320, 240), Photos.Shown(form).Size);
                    Assert.Equal("400x300→320x240", Ui.Get<ToolStripStatusLabel>(form, "toolStripStatusLabel1").Text);
                }
            });
        }

        [Fact]
        public void DroppingAFileOpensItWithTheSettingsReset()
        {
            string dir = Photos.NewFolder();
            string first = Photos.Make(dir, "a.jpg", 400, 300);
            string second = Photos.Make(dir, "b.jpg", 300, 600);
            string gif = Path.Combine(dir, "c.gif");
            // The GIF is saved from a blank 400x300 bitmap, so only its format and size matter
            // here.
            using (var b = new Bitmap(400, 300))
            using (var fs = File.Create(gif))
                b.Save(fs, System.Drawing.Imaging.ImageFormat.Gif);
            Ui.Run(() =>
            {
                using (var form = Photos.Open(first))
                {
                    Photos.Click(form, "ToolStripMenuItemRotateRight");
                    // Brightness is set to 200 so the drop can be seen to reset it to 127.
                    Ui.Set(form, "brightness", 200);
                    // The event starts with Effect None and allows Copy, so a Copy afterwards must
                    // have been set by the drag-enter handling.
                    var e = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { second }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
                    Ui.Call(form, "OnDragEnter", e);
                    Assert.Equal(DragDropEffects.Copy, e.Effect);
                    Photos.Drop(Ui.Get<PictureBox>(form, "m_PictureBox1"), second);

                    // 300x600 has a short side of 300, scaled to 240, a factor of 0.8, so 600
                    // becomes 480.
                    Assert.Equal(new Size(240, 480), Photos.Shown(form).Size);
                    Assert.Equal(0, Ui.Get<int>(form, "rotation"));
                    Assert.Equal(127, Ui.Get<int>(form, "brightness"));

                    // Text data starts with Effect Copy, so None afterwards means it was actively
                    // refused.
                    var text = new DragEventArgs(new DataObject(DataFormats.Text, "x"), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
                    Ui.Call(form, "OnDragEnter", text);
                    Assert.Equal(DragDropEffects.None, text.Effect);

                    // A GIF decodes to an indexed image.
                    Photos.Drop(form, gif);
                    // This drop goes to the form itself, not the picture box, and 400x300 shows as
                    // 320x240 again.
                    Assert.Equal(new Size(320, 240), Photos.Shown(form).Size);
                }
            });
        }

        [Fact]
        public void OrientationIsReadFromTheExifTag()
        {
            string dir = Photos.NewFolder();
            string plain = Photos.Make(dir, "a.jpg", 40, 30);
            // An Exif APP1 segment (little-endian TIFF) holding Orientation (274) = 6.
            byte[] exif = { 0xFF, 0xE1, 0x00, 0x22, (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0,
                (byte)'I', (byte)'I', 0x2A, 0x00, 0x08, 0, 0, 0,
                0x01, 0x00, 0x12, 0x01, 0x03, 0x00, 0x01, 0, 0, 0, 0x06, 0x00, 0, 0, 0, 0, 0, 0 };
            // The segment is spliced in right after the 2-byte JPEG start marker, with the rest of
            // the plain file following unchanged.
            byte[] jpeg = File.ReadAllBytes(plain);
            string turned = Path.Combine(dir, "turned.jpg");
            using (var fs = File.Create(turned))
            {
                fs.Write(jpeg, 0, 2);
                fs.Write(exif, 0, exif.Length);
                fs.Write(jpeg, 2, jpeg.Length - 2);
            }
            Ui.Run(() =>
            {
                using (var form = new BlogSizeForm())
                using (var withTag = (Bitmap)Image.FromFile(turned))
                using (var without = (Bitmap)Image.FromFile(plain))
                {
                    // The tagged file must report 6, a file without the tag 0, and a null bitmap 0
                    // as well.
                    Assert.Equal((ushort)6, (ushort)Ui.Call(form, "GetOrientationInt16", withTag));
                    Assert.Equal((ushort)0, (ushort)Ui.Call(form, "GetOrientationInt16", without));
                    Assert.Equal((ushort)0, (ushort)Ui.Call(form, "GetOrientationInt16", new object[] { null }));
                }
            });
        }

        [Fact]
        public void RotateTurnsThePictureAndBack()
        {
            string photo = Photos.Make(Photos.NewFolder(), "a.jpg", 400, 300);
            Ui.Run(() =>
            {
                using (var form = Photos.Open(photo))
                {
                    Photos.Click(form, "ToolStripMenuItemRotateRight");
                    // A right turn swaps the shown 320x240 to 240x320.
                    Assert.Equal(new Size(240, 320), Photos.Shown(form).Size);
                    // The red half goes from the left to the top.
                    Color top = ((Bitmap)Photos.Shown(form)).GetPixel(120, 20);
                    Assert.True(top.R > 200 && top.B < 60, top.ToString());
                    Photos.Click(form, "ToolStripMenuItemRotateLeft");
                    Assert.Equal(new Size(320, 240), Photos.Shown(form).Size);
                    Photos.Click(form, "ToolStripMenuItemRotateLeft");
                    // Right, left, then left leaves one net left turn, which puts the red half at
                    // the bottom; y 300 lies in the lower part of the 320-pixel height.
                    Color bottom = ((Bitmap)Photos.Shown(form)).GetPixel(120, 300);
                    Assert.True(bottom.R > 200 && bottom.B < 60, bottom.ToString());
                    // Rotate back restores the upright size and clears the rotation field.
                    Photos.Click(form, "ToolStripMenuItemRotateBack");
                    Assert.Equal(new Size(320, 240), Photos.Shown(form).Size);
                    Assert.Equal(0, Ui.Get<int>(form, "rotation"));
                }
            });
        }

        [Fact]
        public void TheWheelResizesFourPixelsANotchWithinOneToHundred()
        {
            string photo = Photos.Make(Photos.NewFolder(), "a.jpg", 800, 600);
            Ui.Run(() =>
            {
                using (var form = Photos.Open(photo))
                {
                    // A delta of 240 is two notches of 120, and the height goes from 240 to 248, 4
                    // pixels a notch.
                    Ui.Call(form, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 10, 10, 240));
                    Assert.Equal(248, Photos.Shown(form).Height);
                    // -500 notches would go far below 1, so zoom is expected to stop at 1. +500
                    // must stop at 100. From zoom 1 to 100 is 99 steps, and 99 × 4 = 396 = 516 −
                    // 120.
                    Ui.Call(form, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 10, 10, -120 * 500));
                    Assert.Equal(1, Ui.Get<int>(form, "zoom"));
                    Assert.Equal(120, Photos.Shown(form).Height);
                    Ui.Call(form, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 10, 10, 120 * 500));
                    Assert.Equal(100, Ui.Get<int>(form, "zoom"));
                    Assert.Equal(516, Photos.Shown(form).Height);
                }
            });
        }

        [Fact]
        public void DraggingSetsACropFrameClampedToThePictureAndPaintDarkensOutsideIt()
        {
            string photo = Photos.Make(Photos.NewFolder(), "a.jpg", 400, 300);
            Ui.Run(() =>
            {
                using (var form = Photos.Open(photo))
                {
                    var pb = Ui.Get<PictureBox>(form, "m_PictureBox1");
                    // Pressing at (200,100) and moving to (250,120) must track the moving corner.
                    Ui.Call(pb, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 200, 100, 0));
                    Ui.Call(pb, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 250, 120, 0));
                    Assert.Equal(250, Ui.Get<int>(form, "selectionEndX"));
                    // Releasing at (900,-5), outside the 320x240 picture, is expected to clamp to
                    // 319 and 0, the last column and the first row.
                    Ui.Call(pb, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 900, -5, 0));
                    Assert.Equal(319, Ui.Get<int>(form, "selectionEndX"));
                    Assert.Equal(0, Ui.Get<int>(form, "selectionEndY"));

                    // The paint is drawn onto a white canvas the size of the shown picture, so its
                    // pixels can be checked.
                    using (var canvas = new Bitmap(320, 240))
                    {
                        using (var g = Graphics.FromImage(canvas))
                        {
                            g.Clear(Color.White);
                            Ui.Call(form, "PictureBoxPaint", pb, new PaintEventArgs(g, new Rectangle(0, 0, 320, 240)));
                        }
                        // The frame spans x 200–319 and y 0–100. So (100,200) lies outside and
                        // must be darkened, while (280,80) lies inside and must stay white.
                        Assert.True(canvas.GetPixel(100, 200).R < 220, "outside the frame is darkened");
                        Assert.Equal(Color.White.ToArgb(), canvas.GetPixel(280, 80).ToArgb());
                    }
                }
            });
        }

        [Fact]
        public void FrameColourCyclesOnDoubleClickAndIsSetFromItsMenu()
        {
            Ui.Run(() =>
            {
                using (var form = Photos.ShowMain())
                {
                    var pb = Ui.Get<PictureBox>(form, "m_PictureBox1");
                    var click = new MouseEventArgs(MouseButtons.Left, 2, 5, 5, 0);
                    // One double click must give White, and five in all must give Black.
                    Ui.Call(pb, "OnMouseDoubleClick", click);
                    Assert.Equal(Color.White, Ui.Get<Color>(form, "m_FrameColor"));
                    for (int i = 0; i < 4; i++) Ui.Call(pb, "OnMouseDoubleClick", click);
                    Assert.Equal(Color.Black, Ui.Get<Color>(form, "m_FrameColor"));

                    Photos.Click(form, "ToolStripMenuItemFrameRed");
                    Assert.Equal(Color.Red, Ui.Get<Color>(form, "m_FrameColor"));
                    // After choosing Red, only the Red item of the five colour items may be
                    // checked.
                    foreach (var item in new[] { "ToolStripMenuItemFrameYellow", "ToolStripMenuItemFrameGreen", "ToolStripMenuItemFrameRed", "ToolStripMenuItemFrameWhite", "ToolStripMenuItemFrameBlack" })
                        Assert.Equal(item == "ToolStripMenuItemFrameRed", Ui.Get<ToolStripMenuItem>(form, item).Checked);
                }
            });
        }

        [Fact]
        public void SaveIsEnabledOnlyWhileAPictureIsShown()
        {
            string photo = Photos.Make(Photos.NewFolder(), "a.jpg", 400, 300);
            Ui.Run(() =>
            {
                using (var form = Photos.ShowMain())
                {
                    var menu = Ui.Get<ContextMenuStrip>(form, "contextMenuStrip1");
                    // The File menu click and the context menu opening come before each check,
                    // because the test expects the Save items' state to be updated then. The same
                    // steps are repeated after the drop.
                    Photos.Click(form, "ToolStripMenuItemFile");
                    Ui.Call(menu, "OnOpening", new CancelEventArgs());
                    Assert.False(Ui.Get<ToolStripMenuItem>(form, "ToolStripMenuItemSave").Enabled);
                    Assert.False(Ui.Get<ToolStripMenuItem>(form, "ToolStripMenuItemContextSave").Enabled);

                    Photos.Drop(form, photo);
                    Photos.Click(form, "ToolStripMenuItemFile");
                    Ui.Call(menu, "OnOpening", new CancelEventArgs());
                    Assert.True(Ui.Get<ToolStripMenuItem>(form, "ToolStripMenuItemSave").Enabled);
                    Assert.True(Ui.Get<ToolStripMenuItem>(form, "ToolStripMenuItemContextSave").Enabled);
                }
            });
        }

        [Fact]
        public void ExitClosesTheWindow()
        {
            Ui.Run(() =>
            {
                var form = Photos.ShowMain();
                Photos.Click(form, "ToolStripMenuItemExit");
                Assert.True(form.IsDisposed || !form.Visible);
                // The form is not in a using block, so it is disposed here whether Exit closed it
                // or only hid it.
                form.Dispose();
            });
        }
    }
}
