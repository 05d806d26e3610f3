/*
 * Checks ImageEffects colour and tone operations, mostly on uniform bitmaps where one input colour
 * maps to an exact expected triple. It also covers HSL conversion and its round trip, thresholds
 * and masks in 1bpp output, and indexed gray palette operations. Contrast stretching and
 * ClampToByte are checked too. Apply reduces each point operation to one sampled pixel.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Xunit;

namespace ToBlog.Tests
{
    /// <summary>
    /// ImageEffects group 1: colour and tone.
    /// </summary>
    public class ImageEffectsToneTests
    {
        /// <summary>
        /// Reads (3, 3), so the default Solid size must be at least 4x4. Inside the lambdas, ref b
        /// refers to the lambda's own parameter, so a replacement bitmap never reaches this b; only
        /// changes made in place are seen here.
        /// </summary>
        static Color Apply(Color c, Func<Bitmap, bool> effect)
        {
            var b = Pixels.Solid(c);
            Assert.True(effect(b));
            return b.GetPixel(3, 3);
        }

        [Fact]
        public void PointOperationsWorkOnEachChannel()
        {
            // Inversion gives 255 − 10 = 245, and so on for each channel.
            Pixels.Near(245, 235, 225, Apply(Color.FromArgb(10, 20, 30), b => ImageEffects.Invert(ref b)));
            // The luma weights give 0.299 × 100 + 0.587 × 150 + 0.114 × 200 = 140.75, which is
            // expected as 140.
            Pixels.Near(140, 140, 140, Apply(Color.FromArgb(100, 150, 200), b => ImageEffects.Grayscale(ref b)));
            // Each channel rises by the same 127, so a factor of 1.5 shifts the values rather than
            // scaling them; 2.5 is refused below.
            Pixels.Near(137, 147, 157, Apply(Color.FromArgb(10, 20, 30), b => ImageEffects.AdjustBrightness(ref b, 1.5)));
            // Red comes out doubled and blue halved, so the three factors apply in blue, green,
            // red order.
            Pixels.Near(200, 100, 50, Apply(Color.FromArgb(100, 100, 100), b => ImageEffects.MultiplyChannels(ref b, 0.5, 1, 2)));
            // The values spread away from the middle: 127 barely moves, 100 falls to 65 and 200
            // clips at 255.
            Pixels.Near(255, 65, 126, Apply(Color.FromArgb(200, 100, 127), b => ImageEffects.AdjustContrast(ref b, 0.5)));
            // With a gamma of 2, 64 becomes 255 × (64/255)^(1/2) ≈ 127.7, expected as 128, while 0
            // and 255 stay fixed.
            Pixels.Near(128, 0, 255, Apply(Color.FromArgb(64, 0, 255), b => ImageEffects.ApplyGamma(ref b, 2)));
            // The delegate gets each channel by ref along with the trailing parameters as an array
            // and overwrites the channels with 1, 2, 3.
            Pixels.Near(1, 2, 3, Apply(Color.FromArgb(200, 100, 30), b => ImageEffects.ApplyPixelOperation(ref b,
                (ref byte r, ref byte g, ref byte bl, double[] p) => { r = (byte)p[0]; g = (byte)p[1]; bl = (byte)p[2]; }, 1, 2, 3)));
            Pixels.Near(200, 100, 30, Apply(Color.FromArgb(200, 100, 30), b => ImageEffects.CopyPixelChannels(ref b)));
            var red = Pixels.Solid(Color.Red);
            Assert.False(ImageEffects.AdjustBrightness(ref red, 2.5));
        }

        [Fact]
        public void HueSaturationAndLightnessFollowTheColourWheel()
        {
            // A shift of +120 turns red into green and −120 turns it into blue, within 1.
            Pixels.Near(0, 255, 0, Apply(Color.Red, b => ImageEffects.ShiftHue(ref b, 120)), 1);
            Pixels.Near(0, 0, 255, Apply(Color.Red, b => ImageEffects.ShiftHue(ref b, -120)), 1);
            var red = Pixels.Solid(Color.Red);
            // A shift of 360 makes the call return false.
            Assert.False(ImageEffects.ShiftHue(ref red, 360));
            // At −100 all three channels must become equal; at 0 the colour is unchanged.
            Color gray = Apply(Color.FromArgb(200, 100, 30), b => ImageEffects.Saturate(ref b, -100));
            Assert.True(gray.R == gray.G && gray.G == gray.B, gray.ToString());
            Pixels.Near(200, 100, 30, Apply(Color.FromArgb(200, 100, 30), b => ImageEffects.Saturate(ref b, 0)));
            Color vivid = Apply(Color.FromArgb(150, 100, 80), b => ImageEffects.Saturate(ref b, 50));
            Assert.True(vivid.R > 150 && vivid.B < 80, vivid.ToString());
            // A lighter result must keep the channel order R ≥ G ≥ B, and −100 lightness gives
            // black.
            Color lighter = Apply(Color.FromArgb(200, 100, 30), b => ImageEffects.AdjustLightness(ref b, 20));
            Assert.True(lighter.R >= 200 && lighter.G > 100 && lighter.B > 30 && lighter.R > lighter.G && lighter.G > lighter.B, lighter.ToString());
            Pixels.Near(0, 0, 0, Apply(Color.FromArgb(200, 100, 30), b => ImageEffects.AdjustLightness(ref b, -100)));

            int h, s, l;
            byte r, g, bl;
            // Converting to integer HSL and back must return the colour within 2.
            ImageEffects.RgbToHsl(200, 100, 30, out h, out s, out l);
            ImageEffects.HslToRgb(h, s, l, out r, out g, out bl);
            Pixels.Near(200, 100, 30, Color.FromArgb(r, g, bl), 2);
        }

        [Fact]
        public void ThresholdsAndMasksCompareTheRightChannels()
        {
            using (var b = Pixels.Solid(Color.FromArgb(10, 20, 30), 4, 2))
            {
                // (1, 0) holds the target's channels in reverse order, so the mask must compare
                // each channel with its own counterpart and leave that pixel black.
                b.SetPixel(1, 0, Color.FromArgb(30, 20, 10));
                b.SetPixel(2, 0, Color.FromArgb(200, 200, 200));
                Bitmap mask, bw, coloured;
                Assert.True(ImageEffects.ExtractColorMask(b, Color.FromArgb(10, 20, 30), out mask));
                Assert.True(ImageEffects.ThresholdBinary(b, 127, out bw));
                Assert.True(ImageEffects.ThresholdReplaceWithColor(b, 127, out coloured, Color.FromArgb(1, 2, 3)));
                Assert.Equal(PixelFormat.Format1bppIndexed, mask.PixelFormat);
                Pixels.Near(Color.White, mask.GetPixel(0, 0));
                Pixels.Near(Color.Black, mask.GetPixel(1, 0));
                Pixels.Near(Color.Black, bw.GetPixel(0, 0));
                Pixels.Near(Color.White, bw.GetPixel(2, 0));
                // Below 127, pixels take the replacement colour 1, 2, 3; above it they become
                // white, not their original 200 gray.
                Pixels.Near(1, 2, 3, coloured.GetPixel(0, 0));
                Pixels.Near(Color.White, coloured.GetPixel(2, 0));
                // Bits of the second byte of a row.
                var wide = Pixels.Solid(Color.White, 12, 2);
                // In a 12-wide 1bpp row, x = 9 falls in the second byte. Its neighbour at x = 8
                // and the pixel above must stay white.
                wide.SetPixel(9, 1, Color.Black);
                Assert.True(ImageEffects.ThresholdBinary(wide, 127, out bw));
                Pixels.Near(Color.Black, bw.GetPixel(9, 1));
                Pixels.Near(Color.White, bw.GetPixel(8, 1));
                Pixels.Near(Color.White, bw.GetPixel(9, 0));
            }
        }

        [Fact]
        public void IndexedGrayAndItsPalettes()
        {
            var b = Pixels.Run(Pixels.Solid(Color.FromArgb(100, 150, 200)), ImageEffects.ConvertToIndexedGray);
            Assert.Equal(PixelFormat.Format8bppIndexed, b.PixelFormat);
            // Gray 140, as from Grayscale, for the input 100, 150, 200.
            Pixels.Near(140, 140, 140, b.GetPixel(1, 1));
            Pixels.Run(b, ImageEffects.InvertGrayscale);
            // Inverting the gray gives 255 − 140 = 115.
            Pixels.Near(115, 115, 115, b.GetPixel(1, 1));
            Assert.True(ImageEffects.ApplyGradientPalette(b, Color.FromArgb(0, 0, 255), Color.FromArgb(255, 0, 0)));
            // Index 115 on a blue-to-red palette gives red 115 and blue 255 − 115 = 140.
            Pixels.Near(115, 0, 140, b.GetPixel(1, 1));
            Pixels.Run(b, ImageEffects.GrayscalePalette);
            Pixels.Near(50, 50, 50, b.GetPixel(1, 1));
            Assert.True(ImageEffects.MakeGrayPalette(b));
            // After MakeGrayPalette, entry 7 is gray 7 at full alpha.
            Assert.Equal(Color.FromArgb(255, 7, 7, 7), b.Palette.Entries[7]);

            var g = Pixels.Solid(Color.FromArgb(100, 150, 200));
            Assert.True(ImageEffects.ConvertToGradient(ref g, Color.Black, Color.FromArgb(0, 255, 0)));
            // Gray 140 is mapped onto the black-to-green range as green 140.
            Pixels.Near(0, 140, 0, g.GetPixel(1, 1));

            var stretched = Pixels.Solid(Color.FromArgb(100, 100, 100), 20, 20);
            using (var gr = Graphics.FromImage(stretched)) gr.FillRectangle(new SolidBrush(Color.FromArgb(150, 150, 150)), 0, 0, 10, 20);
            var gray = Pixels.Run(stretched, ImageEffects.ConvertToIndexedGray);
            // The two grays, 100 and 150, must be pushed apart: the darker half falls below 100
            // and the lighter half rises above 150.
            Assert.True(ImageEffects.StretchGrayContrast(ref gray));
            Assert.True(gray.GetPixel(15, 5).R < 100 && gray.GetPixel(5, 5).R > 150, gray.GetPixel(15, 5) + " " + gray.GetPixel(5, 5));

            var colour = Pixels.Solid(Color.FromArgb(120, 100, 100), 20, 20);
            using (var gr = Graphics.FromImage(colour)) gr.FillRectangle(new SolidBrush(Color.FromArgb(160, 140, 140)), 0, 0, 10, 20);
            // The colour stretch must widen green between the halves while the lighter half keeps
            // more red than blue.
            Assert.True(ImageEffects.StretchContrast(ref colour));
            Color dark = colour.GetPixel(15, 5), light = colour.GetPixel(5, 5);
            Assert.True(dark.G < 100 && light.G > 140 && light.R > light.B, dark + " " + light);

            // At 100 the two cuts would overlap; the darker half goes black and the lighter white.
            var cut = Pixels.Solid(Color.FromArgb(180, 180, 180), 20, 20);
            using (var gr = Graphics.FromImage(cut)) gr.FillRectangle(new SolidBrush(Color.FromArgb(60, 60, 60)), 0, 0, 10, 20);
            Assert.True(ImageEffects.StretchContrast(ref cut, 100));
            Assert.True(cut.GetPixel(5, 5).R < 20 && cut.GetPixel(15, 5).R > 200, cut.GetPixel(5, 5) + " " + cut.GetPixel(15, 5));
        }

        [Fact]
        public void ClampToByteTruncatesWithinTheRange()
        {
            // Values are clamped to 0-255 and truncated, so 254.9 gives 254 and −0.5 gives 0.
            Assert.Equal(255, ImageEffects.ClampToByte(300));
            Assert.Equal(0, ImageEffects.ClampToByte(-5));
            Assert.Equal(254, ImageEffects.ClampToByte(254.9));
            Assert.Equal(0, ImageEffects.ClampToByte(-0.5));
        }
    }
}
