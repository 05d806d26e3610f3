/*
 * Checks the ImageEffects dithering, halftone, block, pattern, histogram and colour-count
 * routines. Dithered output is turned into a string with one '0' or '1' per pixel. That string is
 * used to count white pixels in the gray rows within a range and to show that two kernel names
 * give identical output. Patterns are checked by sampling key pixels, and histograms by comparing
 * whole images with Pixels.Same.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Xunit;

namespace ToBlog.Tests
{
    /// <summary>
    /// ImageEffects groups 4 and 5: dithering, halftone and patterns; histograms and colour
    /// counts.
    /// </summary>
    public class ImageEffectsPatternTests
    {
        /// <summary>
        /// Rows 0-7 mid gray, rows 8-15 black.
        /// </summary>
        static Bitmap GrayOverBlack()
        {
            // Gray 128 sits just above half intensity, so a correct dither should turn about half
            // of the 128 gray pixels white and leave the black rows black.
            var b = Pixels.Solid(Color.Black, 16, 16);
            using (var g = Graphics.FromImage(b)) g.FillRectangle(new SolidBrush(Color.FromArgb(128, 128, 128)), 0, 0, 16, 8);
            return b;
        }

        static string Bits(Bitmap b)
        {
            // The string is row-major, with index y * width + x, and a pixel counts as '1' when
            // its red value exceeds 127. For 16x16, characters 0-127 are rows 0-7 (the gray) and
            // characters 192 onward are rows 12-15.
            var s = new char[b.Width * b.Height];
            for (int y = 0; y < b.Height; y++)
                for (int x = 0; x < b.Width; x++)
                    s[y * b.Width + x] = b.GetPixel(x, y).R > 127 ? '1' : '0';
            return new string(s);
        }

        static string Dither(DiffusionKind kind)
        {
            Bitmap o;
            // The final 0 is the argument that 31 makes the call refuse later in this class.
            Assert.True(ImageEffects.ErrorDiffusionDither(GrayOverBlack(), kind, false, Color.Black, Color.White, 0, out o));
            return Bits(o);
        }

        static string DitherToPalette(DitherMatrixKind grid, DiffusionKind kind)
        {
            Bitmap o;
            Assert.True(ImageEffects.DitherToPalette(GrayOverBlack(), grid, kind, false, Color.Black, Color.White, out o));
            Assert.Equal(PixelFormat.Format1bppIndexed, o.PixelFormat);
            return Bits(o);
        }

        [Fact]
        public void DitheringTurnsMidGrayIntoHalfWhiteAndBlackIntoBlack()
        {
            foreach (DiffusionKind kind in Enum.GetValues(typeof(DiffusionKind)))
            {
                string bits = Dither(kind);
                // Split('1').Length - 1 counts the '1' characters. The range 56-72 is 64 ± 8,
                // about half of the 128 gray pixels.
                int white = bits.Substring(0, 128).Split('1').Length - 1;
                Assert.InRange(white, 56, 72);
                // Rows 8-11 are left unchecked, so error carried down from the gray rows may still
                // light pixels there; rows 12-15 must be fully black.
                Assert.DoesNotContain('1', bits.Substring(192));
                foreach (DitherMatrixKind grid in Enum.GetValues(typeof(DitherMatrixKind)))
                {
                    bits = DitherToPalette(grid, kind);
                    white = bits.Substring(0, 128).Split('1').Length - 1;
                    // Palette dithering with any grid is allowed a wider range, 48-80 (64 ± 16).
                    Assert.InRange(white, 48, 80);
                    Assert.DoesNotContain('1', bits.Substring(192));
                }
            }
            Bitmap coloured;
            // At (3, 12), in the black rows, the output must be red, so the first of the two
            // colours replaces black.
            Assert.True(ImageEffects.ErrorDiffusionDither(GrayOverBlack(), DiffusionKind.Mat1, false, Color.Red, Color.Blue, 0, out coloured));
            Pixels.Near(Color.Red, coloured.GetPixel(3, 12));
            Bitmap none;
            Assert.False(ImageEffects.ErrorDiffusionDither(GrayOverBlack(), DiffusionKind.Mat1, false, Color.Black, Color.White, 31, out none));
        }

        [Fact]
        public void DiffusionNamesOfBothSetsPickTheSameKernel()
        {
            // Each row pairs two names that must produce the same string, both with
            // ErrorDiffusionDither and with DitherToPalette on the Bayer grid.
            var pairs = new[,]
            {
                { DiffusionKind.Mat1, DiffusionKind.DifSteinberg },
                { DiffusionKind.Mat2, DiffusionKind.DifStucki },
                { DiffusionKind.Mat3, DiffusionKind.DifSierra },
                { DiffusionKind.Mat4, DiffusionKind.DifJainis_Ninke },
            };
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(Dither(pairs[i, 0]), Dither(pairs[i, 1]));
                Assert.Equal(DitherToPalette(DitherMatrixKind.gridBayer, pairs[i, 0]), DitherToPalette(DitherMatrixKind.gridBayer, pairs[i, 1]));
            }
            // Sierra and Jarvis-Judice-Ninke leave different patterns, so the pairing shows.
            Assert.NotEqual(Dither(DiffusionKind.Mat3), Dither(DiffusionKind.Mat4));
            Assert.NotEqual(Dither(DiffusionKind.DifSierra), Dither(DiffusionKind.DifJainis_Ninke));
        }

        [Fact]
        public void HalftonesAndBlocksFollowTheImage()
        {
            Bitmap dots;
            // Cell size 5. A white image must stay white at its centre, and a black one must show
            // the dot colour, red, at (22, 17).
            Assert.True(ImageEffects.ApplyHalftone(Pixels.Solid(Color.White, 40, 30), 5, Color.Black, Color.White, out dots));
            Pixels.Near(Color.White, dots.GetPixel(20, 15));
            Assert.True(ImageEffects.ApplyHalftone(Pixels.Solid(Color.Black, 40, 30), 5, Color.Red, Color.White, out dots));
            Pixels.Near(Color.Red, dots.GetPixel(22, 17));

            // With 4-pixel blocks on a 42-wide image, the expected averages are 255 × 1/4 ≈ 63 red
            // and 255 × 3/4 ≈ 191 blue; the far-left block is pure red.
            var blocks = Pixels.Halves(42, 30);
            Assert.True(ImageEffects.Pixelate(ref blocks, 4));
            Pixels.Near(Color.Red, blocks.GetPixel(3, 5));
            // The block at columns 20-23 holds one red column and three blue ones.
            Pixels.Near(63, 0, 191, blocks.GetPixel(22, 5));
            var region = Pixels.Halves(42, 30);
            // Only the rectangle at x 16-23, y 0-7 is pixelated. (20, 5) inside it takes the mixed
            // value, and (20, 15) below it stays red.
            Assert.True(ImageEffects.PixelateRegion(ref region, 4, new Rectangle(16, 0, 8, 8)));
            Pixels.Near(63, 0, 191, region.GetPixel(20, 5));
            Pixels.Near(Color.Red, region.GetPixel(20, 15));

            var halftone = Pixels.Halves();
            // Each dot must keep the colour of its own half: strong red with no blue on the left,
            // strong blue with no red on the right.
            Assert.True(ImageEffects.HalftoneDots(ref halftone, 5));
            Assert.True(halftone.GetPixel(2, 2).R > 200 && halftone.GetPixel(2, 2).B == 0);
            Assert.True(halftone.GetPixel(32, 2).B > 200 && halftone.GetPixel(32, 2).R == 0);
            var triangles = Pixels.Halves();
            Assert.True(ImageEffects.TrianglePattern(ref triangles, 5));
            Pixels.Near(Color.Red, triangles.GetPixel(2, 2));
            Pixels.Near(Color.Blue, triangles.GetPixel(37, 2));

            var screen = Pixels.Halves();
            // The sample in the red half must end with a higher red value than the one in the blue
            // half, so the screen follows the source's tones.
            Assert.True(ImageEffects.DrawLineScreen(ref screen, 3, true, Color.Black, Color.White));
            Assert.True(screen.GetPixel(5, 15).R > screen.GetPixel(35, 15).R);
        }

        [Fact]
        public void PatternsAreDrawnInTheirColours()
        {
            // Cell size 2 with the default colours: black at the origin, white one cell across or
            // down, and black again diagonally.
            using (var board = ImageEffects.CreateCheckerboard(8, 8, 2))
            {
                Pixels.Near(Color.Black, board.GetPixel(0, 0));
                Pixels.Near(Color.White, board.GetPixel(2, 0));
                Pixels.Near(Color.White, board.GetPixel(0, 2));
                Pixels.Near(Color.Black, board.GetPixel(2, 2));
            }
            using (var board = ImageEffects.CreateCheckerboard(8, 8, 2, Color.Red, Color.Blue))
            {
                Pixels.Near(Color.Red, board.GetPixel(1, 1));
                Pixels.Near(Color.Blue, board.GetPixel(3, 1));
            }
            // With the trailing true, (3, 1) must still be the second colour.
            using (var board = ImageEffects.CreateCheckerboard(8, 8, 2, Color.Red, Color.Blue, true))
                Pixels.Near(Color.Blue, board.GetPixel(3, 1));

            // Both functions draw the same wave for each pair of names: rectangle, triangle,
            // trapezoid and sine.
            var shapes = new[,]
            {
                { WaveShape.Square, WaveShape.caNeostri },
                { WaveShape.Sharply, WaveShape.caKline },
                { WaveShape.Uneven, WaveShape.caRaci },
                { WaveShape.Sine, WaveShape.caSinus },
            };
            // For each pair, the two functions must agree at (20, 15) within 2, and drawing must
            // actually change the Halves image.
            for (int i = 0; i < 4; i++)
            {
                var drawn = Pixels.Halves();
                var applied = Pixels.Halves();
                Assert.True(ImageEffects.DrawWaveStripes(ref drawn, shapes[i, 0], 10, 20));
                Assert.True(ImageEffects.ApplyWaveStripes(ref applied, shapes[i, 1], 10, 20));
                Pixels.Near(drawn.GetPixel(20, 15), applied.GetPixel(20, 15), 2);
                Assert.False(Pixels.Same(Pixels.Halves(), drawn));
            }
            var wrong = Pixels.Halves();
            // The arguments 4 and 20 with Sine make DrawWaveStripes return false.
            Assert.False(ImageEffects.DrawWaveStripes(ref wrong, WaveShape.Sine, 4, 20));

            var hatched = Pixels.Halves();
            // With the true flag, (10, 15) on the red half must stay the white colour.
            Assert.True(ImageEffects.ApplyHatchOverlay(ref hatched, true, Color.Black, Color.White));
            Pixels.Near(Color.White, hatched.GetPixel(10, 15));
            var fine = Pixels.Halves();
            Assert.True(ImageEffects.ApplyHatchOverlay(ref fine, false, Color.Black, Color.White));
            // Counts dark pixels along row 15 across the blue half (columns 21-39); more than 3
            // must carry hatching.
            int dark = 0;
            for (int x = 21; x < 40; x++) if (fine.GetPixel(x, 15).R < 128) dark++;
            Assert.True(dark > 3, "hatching on the dark half");

            var shadow = Pixels.Halves();
            // A size of 12 yields a brush and a size of 9 yields null.
            Assert.NotNull(ImageEffects.CreateShadowBrush(12, Color.Black));
            Assert.Null(ImageEffects.CreateShadowBrush(9, Color.Black));
            Assert.True(ImageEffects.TileShadowBrush(ref shadow, 12, 0.5f, Color.Black));
            // At 0.5 the tiled shadow must not cover the red half outright: (2, 0) must stay more
            // red than blue.
            Assert.True(shadow.GetPixel(2, 0).R > shadow.GetPixel(2, 0).B);

            // The centre of the 40x30 gradient must have more red than the top row at the same x.
            using (var gradient = ImageEffects.CreateGradientBitmap(40, 30, 10, 0))
                Assert.True(gradient.GetPixel(20, 15).R > gradient.GetPixel(20, 0).R);

            var cards = Pixels.Solid(Color.FromArgb(200, 100, 30), 40, 30);
            // The cards must be drawn within the original 40x30 canvas.
            Assert.True(ImageEffects.ApplyScatteredCards(ref cards, 5, 3, 3));
            Assert.Equal(new Size(40, 30), cards.Size);

            // With an angle of 0 the tiled brush, filled from the origin, must reproduce the red
            // and blue halves.
            using (var brush = ImageEffects.CreateRotatedTextureBrush(Pixels.Halves(), 0))
            using (var filled = new Bitmap(40, 30))
            {
                using (var g = Graphics.FromImage(filled)) g.FillRectangle(brush, 0, 0, 40, 30);
                Pixels.Near(Color.Red, filled.GetPixel(5, 15));
                Pixels.Near(Color.Blue, filled.GetPixel(35, 15));
            }
        }

        [Fact]
        public void HistogramsAndColourCounts()
        {
            // Halves holds exactly two colours.
            Assert.Equal(2, ImageEffects.CountDistinctColors(Pixels.Halves()));
            Bitmap histogram;
            // For each of the three histogram routines, the same input must give a pixel-identical
            // image and a different input a different one.
            foreach (var make in new Func<Bitmap, Bitmap>[]
            {
                b => { Bitmap h; Assert.True(ImageEffects.CreateHistogram(b, out h)); return h; },
                b => { Bitmap h; Assert.True(ImageEffects.DrawHistogram(b, out h)); return h; },
                b => { Bitmap h; Assert.True(ImageEffects.RenderGrayHistogram(b, out h)); return h; },
            })
            {
                using (var flat = make(Pixels.Solid(Color.FromArgb(128, 128, 128))))
                using (var halves = make(Pixels.Halves()))
                {
                    Assert.True(Pixels.Same(flat, make(Pixels.Solid(Color.FromArgb(128, 128, 128)))));
                    Assert.False(Pixels.Same(flat, halves));
                }
            }
            // 16 million pixels in one bin: the tallest bar still reaches 140 pixels, up to y = 10.
            using (var large = Pixels.Solid(Color.Gray, 4000, 4000))
            {
                Assert.True(ImageEffects.CreateHistogram(large, out histogram));
                // (10, 20) must be covered by a bar rather than the AntiqueWhite background, so a
                // count of 16 million still yields a tall bar.
                Assert.NotEqual(Color.AntiqueWhite.ToArgb(), histogram.GetPixel(10, 20).ToArgb());
                Assert.True(ImageEffects.RenderGrayHistogram(large, out histogram));
                // At least one column from x = 10 to 265 must reach y = 20.
                Assert.Contains(Enumerable.Range(10, 256), x => histogram.GetPixel(x, 20).ToArgb() != Color.AntiqueWhite.ToArgb());
            }
            var gray = Pixels.Halves();
            // RenderIndexedHistogram succeeds on the 8bpp gray conversion and returns false for
            // the unconverted Halves image.
            Assert.True(ImageEffects.ConvertToIndexedGray(ref gray));
            Assert.True(ImageEffects.RenderIndexedHistogram(gray, out histogram));
            Assert.False(ImageEffects.RenderIndexedHistogram(Pixels.Halves(), out histogram));

            using (var swatches = ImageEffects.RenderPaletteSwatches(gray))
            {
                // The samples (8, 8) and (158, 158) are 150 apart, fifteen steps of 10, which
                // places them in the first and last cells of a 16 by 16 layout of the 256 entries.
                Assert.Equal(new Size(167, 167), swatches.Size);
                // Entry 0 (black) is the first cell and entry 255 (white) the last.
                Pixels.Near(Color.Black, swatches.GetPixel(8, 8));
                Pixels.Near(Color.White, swatches.GetPixel(158, 158));
            }
        }
    }
}
