/*
 * Drives the slider dialog that the main window opens for brightness, size and sharpness. Each
 * test makes a 400x300 photo in a fresh folder and opens it. It moves the track bar and presses
 * buttons inside Ui.OnNextDialog callbacks, which are registered before each menu click. It
 * samples shown pixels or the image size before, during and after the dialog, checking each use's
 * range and start value, the live preview, and that OK keeps the value while Cancel or closing
 * restores the picture.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace ToBlog.Tests
{
    public class SliderDialogTests
    {
        /// <summary>
        /// Setting TrackBar.Value in code does not raise Scroll, so OnScroll is invoked by
        /// reflection to run the handler a user drag would; without it the preview would not
        /// change.
        /// </summary>
        static void Slide(BrightnessForm dialog, int value)
        {
            var bar = Ui.Get<TrackBar>(dialog, "trackBar1");
            bar.Value = value;
            Ui.Call(bar, "OnScroll", EventArgs.Empty);
        }

        static void Press(Form dialog, string button)
        {
            Ui.Get<Button>(dialog, button).PerformClick();
        }

        /// <summary>
        /// Casts the shown image to Bitmap; x and y must lie inside its current size, which the
        /// size dialog can shrink.
        /// </summary>
        static Color Pixel(BlogSizeForm form, int x, int y)
        {
            return ((Bitmap)Photos.Shown(form)).GetPixel(x, y);
        }

        [Fact]
        public void BrightnessPreviewsLiveKeepsOnOkAndRestoresOnCancel()
        {
            string photo = Photos.Make(Photos.NewFolder(), "a.jpg", 400, 300);
            Ui.Run(() =>
            {
                using (var form = Photos.Open(photo))
                {
                    Color before = Pixel(form, 40, 120);
                    // Starts equal to before so the NotEqual check after the dialog fails if the
                    // callback never ran.
                    Color during = before;
                    Ui.OnNextDialog(f =>
                    {
                        var dialog = (BrightnessForm)f;
                        Assert.Equal("明るさ", dialog.Caption);
                        Assert.Equal(0, dialog.Minimum);
                        Assert.Equal(255, dialog.Maximum);
                        Assert.Equal(127, dialog.Value);
                        Assert.Equal(FormStartPosition.Manual, dialog.StartPosition);
                        Slide(dialog, 40);
                        during = Pixel(form, 40, 120);
                        // The default button puts the slider back to 127 and the pixel back to its
                        // original colour, so 127 is the neutral level; the slider then goes to 40
                        // again so OK keeps a changed value.
                        Press(dialog, "buttonDefault");
                        Assert.Equal(127, dialog.Value);
                        Assert.Equal(before, Pixel(form, 40, 120));
                        Slide(dialog, 40);
                        Press(dialog, "buttonOK");
                    });
                    Photos.Click(form, "ToolStripMenuItemKoudo");
                    Assert.NotEqual(before, during);
                    Assert.Equal(40, Ui.Get<int>(form, "brightness"));
                    Assert.Equal(during, Pixel(form, 40, 120));

                    // Second round: 250 previews a different picture, and Cancel must bring back
                    // both the kept brightness of 40 and the pixel seen at 40.
                    Ui.OnNextDialog(f =>
                    {
                        Slide((BrightnessForm)f, 250);
                        Assert.NotEqual(during, Pixel(form, 40, 120));
                        Press(f, "buttonCancel");
                    });
                    Photos.Click(form, "ToolStripMenuItemKoudo");
                    Assert.Equal(40, Ui.Get<int>(form, "brightness"));
                    Assert.Equal(during, Pixel(form, 40, 120));
                }
            });
        }

        [Fact]
        public void SizeDialogResizesTheShownPicture()
        {
            string photo = Photos.Make(Photos.NewFolder(), "a.jpg", 400, 300);
            Ui.Run(() =>
            {
                using (var form = Photos.Open(photo))
                {
                    Ui.OnNextDialog(f =>
                    {
                        var dialog = (BrightnessForm)f;
                        Assert.Equal("サイズ", dialog.Caption);
                        Assert.Equal(1, dialog.Minimum);
                        Assert.Equal(100, dialog.Maximum);
                        Assert.Equal(10, dialog.TickStep);
                        // Worked case: with a 400x300 photo, value 1 shows the picture at 160x120,
                        // 0.4 of each side.
                        Assert.Equal(31, dialog.Value);
                        Slide(dialog, 1);
                        Assert.Equal(new Size(160, 120), Photos.Shown(form).Size);
                        Press(dialog, "buttonOK");
                    });
                    Photos.Click(form, "ToolStripMenuItemResize");
                    Assert.Equal(1, Ui.Get<int>(form, "zoom"));

                    // Closing the window without a button acts as cancel: the preview at 11 is
                    // dropped and the size stays 160x120.
                    Ui.OnNextDialog(f =>
                    {
                        Slide((BrightnessForm)f, 11);
                        f.Close();
                    });
                    Photos.Click(form, "ToolStripMenuItemResize");
                    Assert.Equal(new Size(160, 120), Photos.Shown(form).Size);
                }
            });
        }

        [Fact]
        public void SharpnessChangesEdgePixelsAndCancelRestoresThem()
        {
            string photo = Photos.Make(Photos.NewFolder(), "a.jpg", 400, 300);
            Ui.Run(() =>
            {
                using (var form = Photos.Open(photo))
                {
                    // Six neighbouring pixels, x 157 to 162 on row 120, are sampled; changed is
                    // OR-ed over them, so a difference in any one is enough.
                    var before = new Color[6];
                    for (int i = 0; i < 6; i++) before[i] = Pixel(form, 157 + i, 120);
                    bool changed = false;
                    Ui.OnNextDialog(f =>
                    {
                        var dialog = (BrightnessForm)f;
                        Assert.Equal("鮮明", dialog.Caption);
                        Assert.Equal(100, dialog.Maximum);
                        Assert.Equal(0, dialog.Value);
                        Slide(dialog, 100);
                        for (int i = 0; i < 6; i++) changed |= before[i] != Pixel(form, 157 + i, 120);
                        Press(dialog, "buttonCancel");
                    });
                    Photos.Click(form, "ToolStripMenuItemSharpness");
                    Assert.True(changed);
                    // After Cancel the stored sharpness is still its start value of 0, and every
                    // sampled pixel matches its original.
                    Assert.Equal(0, Ui.Get<int>(form, "sharpness"));
                    for (int i = 0; i < 6; i++) Assert.Equal(before[i], Pixel(form, 157 + i, 120));
                }
            });
        }
    }
}
