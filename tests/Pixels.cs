/*
 * Bitmap builders and colour checks for the image effect tests. Effects run through Run, which
 * asserts that they succeed. Solid and Halves make test images, and Near and Same compare the
 * results.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace ToBlog.Tests
{
    /// <summary>
    /// The bitmap is passed by ref so an effect can replace it, and the bool reports success.
    /// </summary>
    delegate bool Effect(ref Bitmap b);

    /// <summary>
    /// Images for the ImageEffects tests, and colour comparisons.
    /// </summary>
    static class Pixels
    {
        public static readonly Color Flat = Color.FromArgb(200, 100, 30);

        /// <summary>
        /// Runs an effect that must succeed and returns the bitmap it leaves.
        /// </summary>
        public static Bitmap Run(Bitmap b, Effect effect)
        {
            // The returned bitmap may be a different object from the one passed in, if the effect
            // replaced it.
            Xunit.Assert.True(effect(ref b));
            return b;
        }

        public static Bitmap Solid(Color c, int w = 24, int h = 24, PixelFormat f = PixelFormat.Format24bppRgb)
        {
            // Defaults to a 24x24 bitmap in 24-bit RGB.
            var b = new Bitmap(w, h, f);
            using (var g = Graphics.FromImage(b)) g.Clear(c);
            return b;
        }

        /// <summary>
        /// Left half red, right half blue.
        /// </summary>
        public static Bitmap Halves(int w = 40, int h = 30, PixelFormat f = PixelFormat.Format24bppRgb)
        {
            var b = Solid(Color.Blue, w, h, f);
            using (var g = Graphics.FromImage(b)) g.FillRectangle(Brushes.Red, 0, 0, w / 2, h);
            return b;
        }

        public static void Near(Color expected, Color actual, int tolerance = 0)
        {
            // Each channel is checked on its own and alpha is ignored. For example, expected
            // (200,100,30) and actual (203,100,30) fail with tolerance 2 and pass with 3.
            if (Math.Abs(expected.R - actual.R) > tolerance || Math.Abs(expected.G - actual.G) > tolerance || Math.Abs(expected.B - actual.B) > tolerance)
                throw new Xunit.Sdk.XunitException("Expected " + expected + " but got " + actual);
        }

        public static void Near(int r, int g, int b, Color actual, int tolerance = 0)
        {
            Near(Color.FromArgb(r, g, b), actual, tolerance);
        }

        public static bool Same(Bitmap a, Bitmap b)
        {
            // A size mismatch fails at once. Otherwise the comparison is exact per pixel and stops
            // at the first difference.
            if (a.Size != b.Size) return false;
            for (int y = 0; y < a.Height; y++)
                for (int x = 0; x < a.Width; x++)
                    if (a.GetPixel(x, y) != b.GetPixel(x, y)) return false;
            return true;
        }
    }
}
