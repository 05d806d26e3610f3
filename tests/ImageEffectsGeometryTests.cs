/*
 * Checks the ImageEffects geometry routines: scaling, rotation, a set of distortions, the polar
 * warp's ring layout and rotated tile layouts. Each test builds a small synthetic bitmap through
 * the Pixels helpers and runs the effect either directly or through Pixels.Run. It then samples a
 * few chosen pixels with a tolerance instead of comparing whole images. Many effects take the
 * bitmap by ref and may replace it, so the tests read the variable after the call rather than an
 * earlier reference.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Xunit;

namespace ToBlog.Tests
{
    /// <summary>
    /// ImageEffects group 3: geometry and resampling.
    /// </summary>
    public class ImageEffectsGeometryTests
    {
        static readonly Color Flat = Pixels.Flat;

        /// <summary>
        /// With integer division a 40x30 image gives (20, 15). Most distortions below use that
        /// point as their centre, and it lies far enough from the edges that the green background
        /// fill should not reach it.
        /// </summary>
        static Color Middle(Bitmap b)
        {
            return b.GetPixel(b.Width / 2, b.Height / 2);
        }

        [Fact]
        public void ResizeAndRotateMoveThePixels()
        {
            // Halving 40x30 with nearest neighbour gives 20x15. (5, 7) lies in the left half and
            // (15, 7) in the right, so the red/blue split must survive the scaling.
            using (var small = ImageEffects.Resize(Pixels.Halves(), 0.5f, InterpolationMode.NearestNeighbor))
            {
                Assert.Equal(new Size(20, 15), small.Size);
                Pixels.Near(Color.Red, small.GetPixel(5, 7));
                Pixels.Near(Color.Blue, small.GetPixel(15, 7));
            }
            // In every ResampleMode a half turn must swap the halves, so (5, 15) shows blue and
            // (35, 15) red; the tolerance of 2 allows for resampling. A 30° turn of a flat image
            // uncovers only corners, so the centre keeps the flat colour.
            foreach (ResampleMode mode in Enum.GetValues(typeof(ResampleMode)))
            {
                var turned = Pixels.Halves();
                ImageEffects.RotateImage(ref turned, 180, Color.Green, mode);
                Pixels.Near(Color.Blue, turned.GetPixel(5, 15), 2);
                Pixels.Near(Color.Red, turned.GetPixel(35, 15), 2);
                var flat = Pixels.Solid(Flat, 40, 30);
                ImageEffects.RotateImage(ref flat, 30, Color.Green, mode);
                Pixels.Near(Flat, Middle(flat), 1);
            }
            // The canvas stays 40x30, so the turned 30x40 content leaves uncovered strips at the
            // left and right. (1, 15) must show the background, and Color.Green is (0, 128, 0).
            // Red at the top middle means the left half moved to the top.
            var quarter = Pixels.Halves();
            ImageEffects.RotateImage(ref quarter, 90, Color.Green, ResampleMode.Bilinear3);
            Pixels.Near(Color.Red, quarter.GetPixel(20, 2));
            Pixels.Near(Color.FromArgb(0, 128, 0), quarter.GetPixel(1, 15));

            // Unlike RotateImage, this result must end taller than wide after a quarter turn, with
            // the red half above the blue half.
            using (var upright = ImageEffects.RotateWithBackground(Pixels.Halves(), 90, Color.Green))
            {
                Assert.True(upright.Width < upright.Height);
                Pixels.Near(Color.Red, upright.GetPixel(upright.Width / 2, 5));
                Pixels.Near(Color.Blue, upright.GetPixel(upright.Width / 2, upright.Height - 5));
            }

            // Graphics cannot draw on an indexed image.
            var gray = Pixels.Run(Pixels.Halves(), ImageEffects.ConvertToIndexedGray);
            // The 8bpp indexed image from ConvertToIndexedGray must still scale and rotate; only
            // the sizes are checked here.
            using (var small = ImageEffects.Resize(gray, 0.5f, InterpolationMode.NearestNeighbor))
                Assert.Equal(new Size(20, 15), small.Size);
            using (var upright = ImageEffects.RotateWithBackground(gray, 90, Color.Green))
                Assert.True(upright.Width < upright.Height);
        }

        [Fact]
        public void DistortionsKeepAFlatColourAndNoAmountKeepsTheImage()
        {
            // Each entry is an Effect that takes the bitmap by ref and returns success. The last
            // three produce a new bitmap, so they assign it and return true. Most centres are
            // placed at (20, 15), the middle of the 40x30 test image.
            var effects = new Effect[]
            {
                (ref Bitmap b) => ImageEffects.ApplySwirl(ref b, 90, 20, 15, Color.Green),
                (ref Bitmap b) => ImageEffects.ApplySwirl(ref b, 20.0, 15.0, 10.0),
                (ref Bitmap b) => ImageEffects.ApplySwirl(ref b, 0.5, 3, 10.0, 20, 15),
                (ref Bitmap b) => ImageEffects.ApplyTwirl(ref b, 20, 15, 10, Color.Green),
                (ref Bitmap b) => ImageEffects.ApplyBulge(ref b, 20, 0, 0, Color.Green),
                (ref Bitmap b) => ImageEffects.ApplyPinch(ref b, 5, 0, 0, Color.Green),
                (ref Bitmap b) => ImageEffects.ApplyPolarWrap(ref b, Color.Green),
                (ref Bitmap b) => ImageEffects.ApplyPolarRipple(ref b, 3, 20, 15),
                (ref Bitmap b) => ImageEffects.ApplyPolarMosaic(ref b, 5, 10, 20, 15),
                (ref Bitmap b) => ImageEffects.ApplyWave(ref b, WaveAxis.SIN, 3, 0.3),
                (ref Bitmap b) => ImageEffects.ApplyWave(ref b, WaveAxis.XOR, 3, 0.3),
                (ref Bitmap b) => ImageEffects.ApplyWave(ref b, WaveAxis.XOY, 3, 0.3),
                (ref Bitmap b) => ImageEffects.ApplyRotationalWave(ref b, 3, 20, 15),
                (ref Bitmap b) => ImageEffects.ApplyShiftDisplacement(ref b, 3, ShiftAxis.yoko),
                (ref Bitmap b) => ImageEffects.ApplyShiftDisplacement(ref b, 3, ShiftAxis.tate),
                (ref Bitmap b) => ImageEffects.ApplyShiftDisplacement(ref b, 3, ShiftAxis.yotate),
                (ref Bitmap b) => ImageEffects.ApplyRandomJitter(ref b, 3),
                (ref Bitmap b) => ImageEffects.ApplyKaleidoscope(ref b, 6, false, 1, Color.Green),
                (ref Bitmap b) => ImageEffects.ApplyKaleidoscope(ref b, 6, true, 1, Color.Green),
                (ref Bitmap b) => ImageEffects.MirrorAcrossLine(ref b, 20, 15, 90, Color.Green),
                (ref Bitmap b) => ImageEffects.ShuffleTiles(ref b, 4),
                (ref Bitmap b) => ImageEffects.ApplyZoomTrail(ref b, 0.9f, 20, 15),
                (ref Bitmap b) => ImageEffects.ApplyNestedShrink(ref b, 0.8f, 10, 20, 15),
                (ref Bitmap b) => ImageEffects.ExpandCanvasWithShift(ref b, 0.5f, ShiftDirection.Horizontal, Color.Green),
                (ref Bitmap b) => ImageEffects.ExpandCanvasWithShift(ref b, 0.5f, ShiftDirection.Vertical, Color.Green),
                (ref Bitmap b) => { b = ImageEffects.CreateSpinTile(b, 20, 15, 10, 30); return true; },
                (ref Bitmap b) => { b = ImageEffects.CreateHexagonMotif(b, 20, 15, 10, 30); return true; },
                (ref Bitmap b) => { b = ImageEffects.CreatePolygonTile(b, 5, 20, 15, 10, 30); return true; },
            };
            // Each effect gets its own fresh flat image. Each channel of the middle pixel is
            // compared with 200, 100, 30 within 2, and the message carries the index so a failure
            // names the entry.
            for (int i = 0; i < effects.Length; i++)
            {
                Color c = Middle(Pixels.Run(Pixels.Solid(Flat, 40, 30), effects[i]));
                Assert.True(Math.Abs(c.R - 200) <= 2 && Math.Abs(c.G - 100) <= 2 && Math.Abs(c.B - 30) <= 2, "effect " + i + ": " + c);
            }
            // A scale of 1 never shrinks the copies, so it is refused.
            var endless = System.Threading.Tasks.Task.Run(() =>
            {
                // Because of ||, ApplyNestedShrink runs only when ApplyZoomTrail returned false,
                // and the task yields false only if both calls refuse the scale.
                var b = Pixels.Solid(Flat, 40, 30);
                return ImageEffects.ApplyZoomTrail(ref b, 1, 20, 15) || ImageEffects.ApplyNestedShrink(ref b, 1, 10, 20, 15);
            });
            // The calls run on a worker task with a 10 second limit, so a loop that never ends
            // fails this assertion instead of hanging the test run.
            Assert.True(endless.Wait(TimeSpan.FromSeconds(10)), "a scale of 1 returns");
            Assert.False(endless.Result);

            // The fisheye result must be 32bpp ARGB whatever the input format, and its centre must
            // keep the flat colour.
            var fisheye = Pixels.Run(Pixels.Solid(Flat, 40, 30), (ref Bitmap b) => ImageEffects.ApplyFisheyeDistortion(ref b));
            Assert.Equal(PixelFormat.Format32bppArgb, fisheye.PixelFormat);
            Pixels.Near(Flat, Middle(fisheye));

            // With an amount of 0.0 the boundary stays between column 19 (red) and column 20
            // (blue). A 90 swirl about (20, 15) must carry blue across into column 19.
            var still = Pixels.Run(Pixels.Halves(), (ref Bitmap b) => ImageEffects.ApplySwirl(ref b, 0.0, 20, 15, Color.Green));
            Pixels.Near(Color.Red, still.GetPixel(19, 15));
            Pixels.Near(Color.Blue, still.GetPixel(20, 15));
            var twisted = Pixels.Run(Pixels.Halves(), (ref Bitmap b) => ImageEffects.ApplySwirl(ref b, 90, 20, 15, Color.Green));
            Pixels.Near(Color.Blue, twisted.GetPixel(19, 15));

            // A vertical mirror line through the middle copies the right half onto the left.
            var mirrored = Pixels.Run(Pixels.Halves(), (ref Bitmap b) => ImageEffects.MirrorAcrossLine(ref b, 20, 15, 90, Color.Green));
            Pixels.Near(Color.Blue, mirrored.GetPixel(5, 15));
        }

        [Fact]
        public void PolarWarpWrapsTheRowsIntoARing()
        {
            // The 80x60 input has a red top half and a blue bottom half. Both values of the flag
            // must give a 122x122 square with background at its centre (61, 61).
            foreach (bool reversed in new[] { true, false })
            {
                var b = Pixels.Solid(Color.Blue, 80, 60);
                using (var g = Graphics.FromImage(b)) g.FillRectangle(Brushes.Red, 0, 0, 80, 30);
                Assert.True(ImageEffects.ApplyPolarWarp(ref b, reversed, 60, 10, Color.Green));
                Assert.Equal(new Size(122, 122), b.Size);
                Pixels.Near(Color.FromArgb(0, 128, 0), b.GetPixel(61, 61));
                // The top row goes to the outer edge when reversed, to the inner one otherwise.
                Pixels.Near(reversed ? Color.Red : Color.Blue, b.GetPixel(61, 6));
                Pixels.Near(reversed ? Color.Blue : Color.Red, b.GetPixel(61, 46));
            }
            var narrow = Pixels.Solid(Color.Blue, 80, 60);
            // With this 80x60 image a value of 39 makes the call return false.
            Assert.False(ImageEffects.ApplyPolarWarp(ref narrow, true, 39, 10, Color.Green));
        }

        [Fact]
        public void RotatedTilesPutTheOriginalInTheCornerOfTheirMode()
        {
            // Each sample point lies 2 pixels inside the top-left corner of one 40x30 quadrant of
            // the 80x60 result. For mode i only quadrant i may show the red square there; every
            // other quadrant must hold a turned copy whose red corner lies elsewhere.
            var corners = new[] { TileOrientation.Balance, TileOrientation.Clockwise, TileOrientation.Reverse, TileOrientation.Anticlockwise };
            var at = new[] { new Point(2, 2), new Point(42, 2), new Point(2, 32), new Point(42, 32) };
            for (int i = 0; i < 4; i++)
            {
                // libgdiplus 6.1 crashes in RotateFlip on a 24bpp bitmap that a Graphics drew on;
                // a clone of it is not affected.
                var b = Pixels.Solid(Color.Blue, 40, 30);
                using (var g = Graphics.FromImage(b)) g.FillRectangle(Brushes.Red, 0, 0, 10, 10);
                b = (Bitmap)b.Clone();
                Assert.True(ImageEffects.CreateRotatedTiles(ref b, corners[i]));
                Assert.Equal(new Size(80, 60), b.Size);
                for (int j = 0; j < 4; j++)
                    Pixels.Near(i == j ? Color.Red : Color.Blue, b.GetPixel(at[j].X, at[j].Y));
            }
        }
    }
}
