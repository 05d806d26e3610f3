/*
 * Runs each ImageEffects filter on two 24 by 24 inputs from the Pixels helper, a flat colour and a
 * red | blue split, and compares single pixels with what the filter family should do. On the
 * centre row, column 11 is the last red pixel and column 12 the first blue one. Smoothing filters
 * must blend across the split and edge-keeping ones leave it sharp. Detectors sit on grey, white
 * or black away from the edge and mark it per channel, and gray filters draw dark edges on white.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Xunit;

namespace ToBlog.Tests
{
    /// <summary>
    /// ImageEffects group 2: filters. A flat colour (200, 100, 30) and a red | blue edge at
    /// column 12 show that each channel is filtered on its own.
    /// </summary>
    public class ImageEffectsFilterTests
    {
        static readonly Color Flat = Pixels.Flat;

        /// <summary>
        /// The centre pixel keeps border handling out of the flat checks.
        /// </summary>
        static Color FlatResult(Effect effect, PixelFormat f = PixelFormat.Format24bppRgb)
        {
            return Pixels.Run(Pixels.Solid(Flat, 24, 24, f), effect).GetPixel(12, 12);
        }

        /// <summary>
        /// The whole bitmap is returned so both sides of the split can be read.
        /// </summary>
        static Bitmap EdgeResult(Effect effect, PixelFormat f = PixelFormat.Format24bppRgb)
        {
            return Pixels.Run(Pixels.Halves(24, 24, f), effect);
        }

        [Fact]
        public void SmoothingFiltersKeepAFlatColourAndBlendOrKeepAnEdge()
        {
            // Each blur must keep a flat colour within 1 and blend the split; the ARGB box blur is
            // checked separately on a 32bpp input.
            var blurs = new Effect[]
            {
                (ref Bitmap b) => ImageEffects.BoxBlur(ref b, 3),
                (ref Bitmap b) => ImageEffects.GaussianBlur(ref b, 3),
                (ref Bitmap b) => ImageEffects.ApplyLogAverageBlur(ref b, 3, 3),
                (ref Bitmap b) => ImageEffects.BlurRegion(ref b, 4, new Rectangle(4, 4, 16, 16)),
                (ref Bitmap b) => ImageEffects.Convolve(ref b, new[,] { { 1, 1, 1 }, { 1, 1, 1 }, { 1, 1, 1 } }, 9, 0),
                (ref Bitmap b) => ImageEffects.ApplyMorphologicalFilter(ref b, 3, MorphologyMode.Average),
            };
            foreach (var blur in blurs)
            {
                Pixels.Near(Flat, FlatResult(blur), 1);
                Color edge = EdgeResult(blur).GetPixel(11, 12);
                // Blue must reach the last red column while green stays 0, so the channels are
                // blurred separately; the loose bounds fit every kernel size.
                Assert.True(edge.R > 100 && edge.B > 60 && edge.G == 0, edge.ToString());
            }
            Effect argbBlur = (ref Bitmap b) => ImageEffects.ApplyBoxBlurArgb(ref b, 3);
            Pixels.Near(Flat, FlatResult(argbBlur, PixelFormat.Format32bppArgb));
            Color argbEdge = EdgeResult(argbBlur, PixelFormat.Format32bppArgb).GetPixel(11, 12);
            Assert.True(argbEdge.R > 100 && argbEdge.B > 60, argbEdge.ToString());

            // Trails: along the row they reach across the edge, on the centre row of a spin they
            // stay on their own side.
            Effect directional = (ref Bitmap b) => ImageEffects.ApplyDirectionalBlur(ref b, 3, 0);
            Effect motion = (ref Bitmap b) => ImageEffects.ApplyMotionBlur(ref b, 4, 0);
            Effect zoom = (ref Bitmap b) => ImageEffects.ApplyZoomBlur(ref b, 10, 12, 12);
            Effect spin = (ref Bitmap b) => ImageEffects.ApplySpinBlur(ref b, 10, 12, 12);
            Pixels.Near(Flat, FlatResult(directional));
            Pixels.Near(Flat, FlatResult(motion, PixelFormat.Format32bppArgb));
            Pixels.Near(Flat, FlatResult(zoom));
            Pixels.Near(Flat, FlatResult(spin));
            // The samples start one pixel back: the blue pixel and three red ones.
            Pixels.Near(191, 0, 63, EdgeResult(directional).GetPixel(12, 12), 1);
            // 153 and 102 are 3/5 and 2/5 of 255, a five-sample mix of three red and two blue. The
            // zoom expects an even half of each at column 11.
            Pixels.Near(153, 0, 102, EdgeResult(motion, PixelFormat.Format32bppArgb).GetPixel(12, 12), 1);
            Pixels.Near(127, 0, 127, EdgeResult(zoom).GetPixel(11, 12), 1);
            Pixels.Near(Color.Red, EdgeResult(spin).GetPixel(11, 12));

            var keepers = new Effect[]
            {
                (ref Bitmap b) => ImageEffects.MedianFilter(ref b, 3),
                (ref Bitmap b) => ImageEffects.MedianFilter2(ref b, 2),
                (ref Bitmap b) => ImageEffects.MeanKuwaharaFilter(ref b, 3),
                (ref Bitmap b) => ImageEffects.MedianKuwaharaFilter(ref b, 3),
                (ref Bitmap b) => ImageEffects.ModeKuwaharaFilter(ref b, 3),
                (ref Bitmap b) => ImageEffects.ApplyColorKuwahara(ref b, 3),
                (ref Bitmap b) => ImageEffects.SharpenByAmount(ref b, 50),
                (ref Bitmap b) => ImageEffects.ApplyErrorDiffusionBlend(ref b, 2, 100),
                (ref Bitmap b) => ImageEffects.EdgeOverlay(ref b, 50),
            };
            foreach (var keeper in keepers)
            {
                // Edge-keeping filters must leave both sides of the split pure red and pure blue.
                Pixels.Near(Flat, FlatResult(keeper));
                var edge = EdgeResult(keeper);
                Pixels.Near(Color.Red, edge.GetPixel(11, 12));
                Pixels.Near(Color.Blue, edge.GetPixel(12, 12));
            }
        }

        [Fact]
        public void MorphologyTakesTheMaximumOrMinimumOfEachChannel()
        {
            Effect dilate = (ref Bitmap b) => ImageEffects.ApplyMorphologicalFilter(ref b, 3, MorphologyMode.Dilate);
            Effect erode = (ref Bitmap b) => ImageEffects.ApplyMorphologicalFilter(ref b, 3, MorphologyMode.Erode);
            Pixels.Near(Flat, FlatResult(dilate));
            Pixels.Near(Flat, FlatResult(erode));
            // At the split, dilation takes the larger of red and blue in each channel and erosion
            // the smaller, giving magenta and black; column 4, far from the split, stays red.
            Pixels.Near(255, 0, 255, EdgeResult(dilate).GetPixel(11, 12));
            Pixels.Near(0, 0, 0, EdgeResult(erode).GetPixel(12, 12));
            Pixels.Near(Color.Red, EdgeResult(erode).GetPixel(4, 12));
        }

        [Fact]
        public void EdgeFiltersAreFlatOnAFlatColourAndMarkAnEdgeInEachChannel()
        {
            var aroundGray = new Effect[]
            {
                (ref Bitmap b) => ImageEffects.DetectEdges(ref b, false),
                (ref Bitmap b) => ImageEffects.EdgeDetect(ref b, false),
                (ref Bitmap b) => ImageEffects.Sharpen(ref b, false),
                (ref Bitmap b) => ImageEffects.SharpenCenter(ref b, false),
                (ref Bitmap b) => ImageEffects.EmbossDiagonal(ref b, false),
            };
            foreach (var effect in aroundGray)
            {
                // No response shows as 127 in each channel.
                Pixels.Near(127, 127, 127, FlatResult(effect));
                // Red falls and blue rises across the edge, so they move opposite ways.
                Pixels.Near(255, 127, 0, EdgeResult(effect).GetPixel(11, 12));
            }
            var inverted = new Effect[]
            {
                (ref Bitmap b) => ImageEffects.DetectEdges2(ref b, false),
                (ref Bitmap b) => ImageEffects.DetectEdgesLaplacian(ref b, false),
            };
            foreach (var effect in inverted)
            {
                // These detectors mark edges downward from white: blue drops to 0 on the red side
                // and red drops to 0 on the blue side.
                Pixels.Near(255, 255, 255, FlatResult(effect));
                Pixels.Near(255, 255, 0, EdgeResult(effect).GetPixel(11, 12));
                Pixels.Near(0, 255, 255, EdgeResult(effect).GetPixel(12, 12));
            }
            Effect sobel = (ref Bitmap b) => ImageEffects.ApplySobelEdges(ref b, false);
            // Sobel gives magnitude, so flat areas are black and both red and blue light up at the
            // split.
            Pixels.Near(0, 0, 0, FlatResult(sobel));
            Pixels.Near(255, 0, 255, EdgeResult(sobel).GetPixel(11, 12));
            Pixels.Near(0, 0, 0, EdgeResult(sobel).GetPixel(4, 12));
        }

        [Fact]
        public void GrayFiltersMarkTheEdgeDark()
        {
            Effect map = (ref Bitmap b) => ImageEffects.ApplyEdgeMap(ref b, false, false);
            var edges = EdgeResult(map);
            // The edge map comes back as 8bpp indexed gray.
            Assert.Equal(PixelFormat.Format8bppIndexed, edges.PixelFormat);
            Pixels.Near(Color.White, FlatResult(map));
            Assert.True(edges.GetPixel(11, 12).R < 128 && edges.GetPixel(4, 12).R == 255);

            foreach (var kind in new[] { KernelKind.Edge_all, KernelKind.Edge_blur })
            {
                var sketch = EdgeResult((ref Bitmap b) => ImageEffects.ApplyPencilSketch(ref b, kind, 1));
                // The sketch must be dark at the split and near white on both sides away from it.
                Assert.True(sketch.GetPixel(11, 12).R < 128 && sketch.GetPixel(4, 12).R > 240 && sketch.GetPixel(20, 12).R > 240, kind.ToString());
            }

            Effect kuwahara = (ref Bitmap b) => ImageEffects.ConvertToIndexedGray(ref b) && ImageEffects.ApplyKuwaharaFilter(ref b, 3, false);
            // Gray values are truncated luminance: 0.299 × 200 + 0.587 × 100 + 0.114 × 30 = 121.92
            // gives 121, red gives 0.299 × 255 → 76, and blue gives 0.114 × 255 → 29.
            Pixels.Near(121, 121, 121, FlatResult(kuwahara));
            Pixels.Near(76, 76, 76, EdgeResult(kuwahara).GetPixel(11, 12));
            Pixels.Near(29, 29, 29, EdgeResult(kuwahara).GetPixel(12, 12));

            var relief = EdgeResult((ref Bitmap b) => ImageEffects.ApplyRelief(ref b, 50, 45, 2, Color.White, Color.Black));
            // Only requires the two flat sides to come out different.
            Assert.NotEqual(relief.GetPixel(4, 12), relief.GetPixel(20, 12));

            Color overlay = FlatResult((ref Bitmap b) => ImageEffects.ApplyKuwaharaOverlay(ref b, 3, 0.5f, Color.White));
            // The half-white overlay must keep Flat's channel order, 200 > 100 > 30.
            Assert.True(overlay.R > overlay.G && overlay.G > overlay.B, overlay.ToString());
        }
    }
}
