/*
 * Checks the compositing effects of ImageEffects by running them on solid bitmaps from the Pixels
 * helper and reading single pixels. The effects covered are gradients, glows, vignette and opacity
 * that write alpha, then blends, frames and channel additions, and last a round trip of pure red
 * through each pixel accessor path. Effects that take the bitmap by ref may hand back a different
 * bitmap, so every read uses the variable after the call.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Xunit;

namespace ToBlog.Tests
{
    /// <summary>
    /// ImageEffects group 6: compositing and overlays, and the pixel accessors they rest on.
    /// </summary>
    public class ImageEffectsCompositeTests
    {
        /// <summary>
        /// The halved values below, such as (100, 50, 15), hold only while Flat is (200, 100, 30).
        /// </summary>
        static readonly Color Flat = Pixels.Flat;

        static int Alpha(Bitmap b, int x, int y)
        {
            return b.GetPixel(x, y).A;
        }

        [Fact]
        public void EachCrossDownGradientIsWhiteInTheCornerItNames()
        {
            // Listed in corner order, not enum order, so at[i] is the corner each direction names
            // and at[3 - i] the opposite one: (0, 0) pairs with (39, 29), and (39, 0) with (0,
            // 29).
            var corners = new[]
            {
                GradientDirection.CrossDown_LeftTop, GradientDirection.CrossDown_RightTop,
                GradientDirection.CrossDown_LeftBottom, GradientDirection.CrossDown_RightBottom,
            };
            var at = new[] { new Point(0, 0), new Point(39, 0), new Point(0, 29), new Point(39, 29) };
            for (int i = 0; i < 4; i++)
            {
                var b = Pixels.Solid(Flat, 40, 30);
                Assert.True(ImageEffects.ApplyLinearGradient(ref b, new float[] { 0, 1 }, new float[] { 0, 1 }, corners[i]));
                // The gradient is written to alpha, so the result must be 32bpp ARGB.
                Assert.Equal(PixelFormat.Format32bppArgb, b.PixelFormat);
                Assert.True(Alpha(b, at[i].X, at[i].Y) > 230, corners[i] + " is white in its corner");
                Assert.True(Alpha(b, at[3 - i].X, at[3 - i].Y) < 20, corners[i] + " is black in the opposite one");
            }
            var left = Pixels.Solid(Flat, 40, 30);
            Assert.True(ImageEffects.ApplyLinearGradient(ref left, new float[] { 0, 1 }, new float[] { 0, 1 }, GradientDirection.Horizontal_LeftWhite));
            Assert.True(Alpha(left, 0, 15) > 230 && Alpha(left, 39, 15) < 20);
            var bottom = Pixels.Solid(Flat, 40, 30);
            Assert.True(ImageEffects.ApplyLinearGradient(ref bottom, new float[] { 0, 1 }, new float[] { 0, 1 }, GradientDirection.Vertical_BottomWhite));
            Assert.True(Alpha(bottom, 0, 29) > 230 && Alpha(bottom, 0, 0) < 20);
            Pixels.Near(Flat, bottom.GetPixel(0, 29), 1);

            var faded = Pixels.Solid(Flat, 40, 30);
            // The InPlace variant bakes the gradient into the colour. Flat survives at the white
            // end, while at the far end red and blue must lie within 4 of each other, which Flat's
            // 200 and 30 do not.
            Assert.True(ImageEffects.ApplyLinearGradientInPlace(ref faded, new float[] { 0, 1 }, new float[] { 0, 1 }, GradientDirection.Horizontal_LeftWhite));
            Pixels.Near(Flat, faded.GetPixel(0, 15), 4);
            Color gray = faded.GetPixel(39, 15);
            Assert.True(Math.Abs(gray.R - gray.B) < 4, gray.ToString());
        }

        [Fact]
        public void GlowsVignetteAndOpacitySetTheAlphaChannel()
        {
            var spots = Pixels.Solid(Flat, 40, 30);
            // Alpha is 255 at the spot centre and the base opacity 50 at column 30, which is 20
            // pixels away and outside radius 8.
            Assert.True(ImageEffects.AddGlowSpots(ref spots, 50, new GlowSpot { cx = 10, cy = 15, r = 8 }));
            Assert.Equal(255, Alpha(spots, 10, 15));
            Assert.Equal(50, Alpha(spots, 30, 15));
            Pixels.Near(Flat, spots.GetPixel(10, 15));
            var onBlack = Pixels.Solid(Flat, 40, 30);
            // With opacity 0 over black, the glow is flattened onto the colour: Flat inside the
            // spot, black outside.
            Assert.True(ImageEffects.AddGlowSpotsOnColor(ref onBlack, Color.Black, 0, new GlowSpot { cx = 10, cy = 15, r = 8 }));
            Pixels.Near(Flat, onBlack.GetPixel(10, 15));
            Pixels.Near(Color.Black, onBlack.GetPixel(30, 15));
            var none = Pixels.Solid(Flat, 40, 30);
            Assert.False(ImageEffects.AddGlowSpots(ref none, 50));

            var rect = Pixels.Solid(Flat, 40, 30);
            // The rectangle covers columns 0 to 19, so column 10 is inside and column 30 outside.
            Assert.True(ImageEffects.AddRectangleGlow(ref rect, 50, new Rectangle(0, 0, 20, 30)));
            Assert.Equal(255, Alpha(rect, 10, 15));
            Assert.Equal(50, Alpha(rect, 30, 15));
            var rectOnBlack = Pixels.Solid(Flat, 40, 30);
            Assert.True(ImageEffects.AddRectangleGlowOnColor(ref rectOnBlack, Color.Black, 0, new Rectangle(0, 0, 20, 30)));
            Pixels.Near(Flat, rectOnBlack.GetPixel(10, 15));
            Pixels.Near(Color.Black, rectOnBlack.GetPixel(30, 15));

            var vignette = Pixels.Solid(Flat, 40, 30);
            Assert.True(ImageEffects.ApplyVignette(ref vignette));
            Assert.Equal(255, Alpha(vignette, 20, 15));
            Assert.Equal(0, Alpha(vignette, 0, 0));

            var half = Pixels.Solid(Flat, 40, 30);
            // 127, not 128: half of 255 must round down.
            Assert.True(ImageEffects.SetOpacity(ref half, 50));
            Assert.Equal(127, Alpha(half, 3, 3));
            Pixels.Near(Flat, half.GetPixel(3, 3));

            var mask = Pixels.Solid(Color.FromArgb(100, 150, 200), 40, 30);
            Assert.True(ImageEffects.ConvertToAlphaMask(ref mask, false, false));
            // 140 is the truncated luminance 0.299 × 100 + 0.587 × 150 + 0.114 × 200 = 140.75, and
            // the inverted mask below expects 255 − 140 = 115.
            Assert.Equal(140, Alpha(mask, 3, 3));
            Pixels.Near(100, 150, 200, mask.GetPixel(3, 3), 1);
            var inverted = Pixels.Solid(Color.FromArgb(100, 150, 200), 40, 30);
            Assert.True(ImageEffects.ConvertToAlphaMask(ref inverted, false, true));
            Assert.Equal(115, Alpha(inverted, 3, 3));
        }

        [Fact]
        public void BlendsFramesAndAdditionsMixTheRightChannels()
        {
            var b = Pixels.Solid(Flat, 40, 30);
            // The 20 by 10 overlay at (10, 10) spans columns 10 to 29 and rows 10 to 19. It is
            // fully blue at its centre, still Flat at its corner where its weight falls away, and
            // has no effect outside.
            Assert.True(ImageEffects.BlendWithSineWeights(b, Pixels.Solid(Color.Blue, 20, 10), 10, 10));
            Pixels.Near(Color.Blue, b.GetPixel(20, 15));
            Pixels.Near(Flat, b.GetPixel(10, 10));
            Pixels.Near(Flat, b.GetPixel(35, 15));

            using (var white = Pixels.Solid(Color.White, 40, 30))
            {
                using (var g = Graphics.FromImage(white))
                {
                    ImageEffects.DrawWithOpacity(g, Pixels.Solid(Color.Red, 10, 10, PixelFormat.Format32bppArgb), 0.5f, 5, 5);
                    ImageEffects.DrawWithOpacity(g, Pixels.Solid(Color.Blue, 10, 10, PixelFormat.Format32bppArgb), 1f, 20, 5, new Rectangle(0, 0, 4, 4));
                }
                // Half-opaque red over white gives 255 for red and 255 × 0.5 ≈ 128 for green and
                // blue. The blue square's 4 by 4 source rectangle covers only columns 20 to 23, so
                // column 25 stays white.
                Pixels.Near(255, 128, 128, white.GetPixel(6, 6), 1);
                Pixels.Near(Color.Blue, white.GetPixel(21, 6));
                Pixels.Near(Color.White, white.GetPixel(25, 6));
            }

            var framed = Pixels.Solid(Flat, 40, 30);
            Assert.True(ImageEffects.DrawBorderFrames(ref framed, Color.Black,
                new BorderLayer { Width = 2, Opacity = 100 }, new BorderLayer { Width = 2, Opacity = 0 }, new BorderLayer { Width = 2, Opacity = 50 }));
            // Rings run inward 2 pixels each. Columns 0 and 1 are black at 100 percent, 2 and 3
            // are unchanged at 0, 4 and 5 are half black over Flat giving (100, 50, 15), and
            // column 6 onward is untouched.
            Pixels.Near(Color.Black, framed.GetPixel(1, 15));
            Pixels.Near(Flat, framed.GetPixel(3, 15));
            Pixels.Near(100, 50, 15, framed.GetPixel(5, 15), 1);
            Pixels.Near(Flat, framed.GetPixel(7, 15));

            var add = new[] { ColorChannel.All, ColorChannel.Red, ColorChannel.Green, ColorChannel.Blue };
            var sums = new[] { Color.FromArgb(110, 120, 130), Color.FromArgb(110, 100, 100), Color.FromArgb(100, 120, 100), Color.FromArgb(100, 100, 130) };
            for (int i = 0; i < 4; i++)
            {
                var sum = Pixels.Solid(Color.FromArgb(100, 100, 100), 40, 30);
                Assert.True(ImageEffects.AddImages(sum, Pixels.Solid(Color.FromArgb(10, 20, 30), 40, 30), add[i]));
                // All adds (10, 20, 30) to every channel; a single channel adds only its own part,
                // so Green gives (100, 120, 100).
                Pixels.Near(sums[i], sum.GetPixel(3, 3));
            }
            Assert.False(ImageEffects.AddImages(Pixels.Solid(Color.Black, 40, 30), Pixels.Solid(Color.Black, 10, 10), ColorChannel.All));
            var at = Pixels.Solid(Color.FromArgb(100, 100, 100), 40, 30);
            Assert.True(ImageEffects.AddImagesAt(at, Pixels.Solid(Color.FromArgb(10, 20, 30), 10, 10), ColorChannel.Blue, 5, 5));
            // The 10 by 10 source at (5, 5) covers 5 to 14, so (6, 6) gets +30 blue and (16, 16)
            // nothing.
            Pixels.Near(100, 100, 130, at.GetPixel(6, 6));
            Pixels.Near(100, 100, 100, at.GetPixel(16, 16));

            var translucent = Pixels.Solid(Flat, 40, 30);
            Assert.True(ImageEffects.FillTranslucentRectangle(ref translucent, new Rectangle(10, 10, 20, 10), 50, 0));
            Color lit = translucent.GetPixel(20, 15);
            // Every channel rises above Flat inside the rectangle, which spans columns 10 to 29
            // and rows 10 to 19; outside it, the colour stays Flat.
            Assert.True(lit.R > 200 && lit.G > 100 && lit.B > 30, lit.ToString());
            Pixels.Near(Flat, translucent.GetPixel(2, 2));
        }

        [Fact]
        public void RedStaysRedThroughEveryPixelAccessor()
        {
            Func<Bitmap, Bitmap>[] roundTrips =
            {
                b => { Assert.True(ImageEffects.CopyPixelChannels(ref b)); return b; },                    // RedIndex and this[i]
                b => { ImageEffects.RotateImage(ref b, 0, Color.Green, ResampleMode.Bilinear3); return b; }, // this[x, y, c]
                b => { Assert.True(ImageEffects.ApplyColorKuwahara(ref b, 2)); return b; },                // SelectPixel, Red/Green/Blue
                b => { Assert.True(ImageEffects.ApplyMotionBlur(ref b, 3, 30)); return b; },               // 32bpp SelectPixel, Red..Alpha
                b => { Assert.True(ImageEffects.SetOpacity(ref b, 100)); return b; },                      // 32bpp this[x, y, c]
            };
            for (int i = 0; i < roundTrips.Length; i++)
            {
                // Only the motion blur, index 3, is given a 32bpp ARGB input; the rest start from
                // 24bpp.
                var format = i == 3 ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb;
                using (var b = roundTrips[i](Pixels.Solid(Color.Red, 24, 24, format)))
                {
                    // Red reads back as (255, 0, 0) only if every path uses the same byte offsets
                    // for Red and Blue; swapped offsets would turn it blue. The centre pixel keeps
                    // clear of borders where the rotation fills with green.
                    Color c = b.GetPixel(12, 12);
                    Assert.True(c.R == 255 && c.G == 0 && c.B == 0, "accessor " + i + ": " + c);
                }
            }
        }
    }
}
