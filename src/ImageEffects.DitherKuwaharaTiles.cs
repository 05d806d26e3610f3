/*
 * Applies pixel effects to System.Drawing bitmaps: Sobel edges, error-diffusion dithering to 1
 * bit, checkerboards, line screens, wave stripes, three Kuwahara variants (mean, median and mode)
 * and a mirrored 2×2 tiling. Every method except CreateCheckerboard returns false for input that
 * isn't 24bppRgb. The filters read pixels from a clone of the input through PixelBuffer or
 * GrayPixelReader, write results into the input or a new bitmap, and then release their helpers
 * with DisposeAll. Methods that take ref Bitmap can hand a different bitmap back to the caller,
 * either through a gray conversion or, in CreateRotatedTiles, through a new canvas that replaces
 * the disposed input.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace ToBlog
{
    // ReSharper disable All
    public static partial class ImageEffects
    {
        // Sobel algorithm
        public static bool ApplySobelEdges(ref Bitmap b, bool gray)
        {
            // Computes a Sobel gradient magnitude for each pixel and each colour channel. Input
            // that isn't 24bppRgb returns false and leaves b untouched.
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }
            int width = b.Width;
            int height = b.Height;
            // Flat regions give 0 from both kernels, so the output is dark except at edges. The
            // two kernels are transposes of each other, and only the root of their squared sums is
            // kept, so the magnitude does not depend on which kernel runs along which axis.
            int[,] gy = { { -1, -2, -1 }, { 0, 0, 0 }, { 1, 2, 1 } };
            int[,] gx = { { -1, 0, 1 }, { -2, 0, 2 }, { -1, 0, 1 } };
            int y, x, i, j;
            double sx, sx1, sx2, sy, sy1, sy2;
            // Reads come from the clone bs and writes go to b, so each output pixel is built from
            // original neighbours and never from neighbours that were already replaced.
            Bitmap bs = (Bitmap)b.Clone();
            PixelBuffer source = new PixelBuffer(bs);
            PixelBuffer result = new PixelBuffer(b);
            for (i = 0; i < height; i++)
            {
                for (j = 0; j < width; j++)
                {
                    sx = sx1 = sx2 = sy = sy1 = sy2 = 0;
                    for (y = i - 1; y <= i + 1; y++)
                    {
                        for (x = j - 1; x <= j + 1; x++)
                        {
                            int kx = x - j + 1;
                            int ky = y - i + 1;
                            int xl = x;
                            int yl = y;
                            // Each axis is handled on its own: a neighbour outside the image takes
                            // the centre pixel's coordinate on that axis. At j = 0 the x = -1
                            // column reads column 0, so border pixels still get nine samples.
                            if ((x < 0) | (x > width - 1))
                            {
                                xl = j;
                            }
                            if ((y < 0) | (y > height - 1))
                            {
                                yl = i;
                            }
                            source.SelectPixel(xl, yl);
                            sx += source.Red * gx[kx, ky];
                            sx1 += source.Green * gx[kx, ky];
                            sx2 += source.Blue * gx[kx, ky];
                            sy += source.Red * gy[kx, ky];
                            sy1 += source.Green * gy[kx, ky];
                            sy2 += source.Blue * gy[kx, ky];
                        }
                    }
                    result.SelectPixel(j, i);
                    // The positive weights of each kernel sum to 4, so each directional sum can
                    // reach 1020 in magnitude and the root about 1442. That is why every channel
                    // goes through ClampToByte before it is stored.
                    result.Red = ClampToByte(Math.Sqrt(sx * sx + sy * sy));
                    result.Green = ClampToByte(Math.Sqrt(sx1 * sx1 + sy1 * sy1));
                    result.Blue = ClampToByte(Math.Sqrt(sx2 * sx2 + sy2 * sy2));
                }
            }
            // The helpers are released before the optional conversion, which may replace b through
            // the ref. With gray false the method returns true; otherwise it returns whatever
            // ConvertToIndexedGray reports.
            DisposeAll(new IDisposable[] { result, source, bs });
            return !gray || ConvertToIndexedGray(ref b);
        }

        /// <summary>
        /// Builds a new 1bpp bitmap bmp by thresholding a grayscale copy of b and pushing each
        /// pixel's quantisation error onto unvisited neighbours with the chosen weight matrix. b
        /// itself is left unchanged. When the input is rejected, bmp stays null and the method
        /// returns false. A value of no greater than 0 jitters the threshold randomly; 0 keeps it
        /// fixed at 127.
        /// </summary>
        public static bool ErrorDiffusionDither(Bitmap b, DiffusionKind em, bool gray, Color black, Color white, byte no, out Bitmap bmp)
        {
            bmp = null;
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }
            if (no < 0 | no > 30)
            {
                return false;
            }
            int width = b.Width;
            int height = b.Height;

            Bitmap bs = (Bitmap)b.Clone();
            // The dither runs on an indexed gray clone. When gray is set, StretchGrayContrast also
            // runs on that clone with an empty array before any thresholding.
            ConvertToIndexedGray(ref bs);
            if (gray)
            {
                StretchGrayContrast(ref bs, new double[0]);
            }

            // Row 0 of each matrix is the current row, centred on the pixel; later rows lie below.
            // A value of -1 marks a skipped cell: the pixel itself, already-visited pixels to its
            // left, or mat3's unweighted corners. The weights match Floyd–Steinberg (/16), Stucki
            // (/42), Sierra (/32) and Jarvis–Judice–Ninke (/48). Each set sums to exactly 1, so
            // the whole error is passed on.
            double[,] mat1 = { { -1.0, -1, 7 / 16.0 }, { 3 / 16.0, 5 / 16.0, 1 / 16.0 } };
            double[,] mat2 = { { -1.0, -1, -1, 8 / 42.0, 4 / 42.0 }, { 2 / 42.0, 4 / 42.0, 8 / 42.0, 4 / 42.0, 2 / 42.0 }, { 1 / 42.0, 2 / 42.0, 4 / 42.0, 2 / 42.0, 1 / 42.0 } };
            double[,] mat3 = { { -1.0, -1, -1, 5.0 / 32, 3.0 / 32 }, { 2.0 / 32, 4.0 / 32, 5.0 / 32, 4.0 / 32, 2.0 / 32 }, { -1, 2.0 / 32, 3.0 / 32, 2.0 / 32, -1 } };
            double[,] mat4 = { { -1.0, -1, -1, 7 / 48.0, 5 / 48.0 }, { 3 / 48.0, 5 / 48.0, 7 / 48.0, 5 / 48.0, 3 / 48.0 }, { 1 / 48.0, 3 / 48.0, 5 / 48.0, 3 / 48.0, 1 / 48.0 } };

            bmp = new Bitmap(width, height, PixelFormat.Format1bppIndexed);
            byte th = 127;
            Random rd = new Random();
            // rd.Next(bias) yields 0 to 2·no, so the threshold falls between 127 - no and 127 +
            // no. For no = 10, bias is 21 and th ranges over 117..137. The cap of 30 keeps th
            // within 97..157.
            byte bias = (byte)(no * 2 + 1);
            // mat2 stays in use when em matches none of the four cases.
            double[,] op = mat2;
            switch (em)
            {
                case DiffusionKind.Mat1: op = mat1; break;
                case DiffusionKind.Mat2: op = mat2; break;
                case DiffusionKind.Mat3: op = mat3; break;
                case DiffusionKind.Mat4: op = mat4; break;
            }

            // w is the number of matrix rows (2 or 3) and h the number of columns (3 or 5). hh is
            // the reach on either side of the pixel: 1 for mat1 and 2 for the others.
            int w = op.GetLength(0);
            int h = op.GetLength(1);
            int hh = (h - 1) / 2;
            GrayPixelReader bg = new GrayPixelReader(bs);
            BitPixelWriter bp = new BitPixelWriter(bmp);

            for (int lat = 0; lat < height; lat++)
            {
                for (int col = 0; col < width; col++)
                {
                    if (no > 0)
                    {
                        // A new random threshold is drawn for every pixel, so two runs on the same
                        // image can differ.
                        th = (byte)(127 + rd.Next(bias) - no);
                    }
                    byte value = bg[col, lat];
                    // Pixels above th are written as true, and the error is measured against the
                    // level that was chosen. For example, 200 written true leaves 200 - 255 = -55,
                    // while 100 written false leaves +100 to spread.
                    bool flag = value > th;
                    bp[col, lat] = flag;
                    double old;

                    if (flag) { old = value - 255; }
                    else { old = value; }

                    for (int i = 0; i < w; i++)
                    {
                        for (int j = -hh; j <= hh; j++)
                        {
                            // Neighbours past the left or right edge are skipped. A row past the
                            // bottom ends the current matrix row, and every later matrix row
                            // breaks at once too, because lt only grows with i.
                            int lo = col + j;
                            if ((lo < 0) | (lo > width - 1))
                            {
                                continue;
                            }
                            int lt = lat + i;
                            if (lt > height - 1)
                            {
                                break;
                            }
                            if (op[i, j + hh] < 0)
                            {
                                continue;
                            }
                            // The error is added into the gray clone itself, so later pixels are
                            // thresholded on their adjusted values. The sum can fall outside
                            // 0..255 before ClampToByte stores it.
                            var v2 = bg[lo, lt] + old * op[i, j + hh];
                            bg[lo, lt] = ClampToByte(v2);
                        }
                    }
                }
            }
            DisposeAll(new IDisposable[] { bp, bg, bs });
            // The palette is edited on the retrieved copy and then assigned back, because changing
            // the returned ColorPalette alone does not update the bitmap. Entry 0 gets black and
            // entry 1 gets white.
            ColorPalette cp = bmp.Palette;
            cp.Entries[0] = black;
            cp.Entries[1] = white;
            bmp.Palette = cp;
            return true;
        }

        /// <summary>
        /// Paints a width × height 24bpp checkerboard of sizeOfBox squares. Tile (0,0) at the
        /// top-left takes black or a random colour, and each tile's edge neighbours take white. The
        /// returned bitmap belongs to the caller.
        /// </summary>
        public static Bitmap CreateCheckerboard(int width, int height, int sizeOfBox, Color black, Color white, bool isColorful)
        {
            // The +1 covers a partial last tile: width 100 with size 30 gives 4 tiles, the last cut
            // to 10 pixels. sizeOfBox 0 throws DivideByZeroException.
            int tilesAcross = (width / sizeOfBox) + 1;
            int tilesDown = (height / sizeOfBox) + 1;
            SolidBrush solidBrush1 = new SolidBrush(black);
            SolidBrush solidBrush2 = new SolidBrush(white);
            SolidBrush solidBrush;
            byte red, blue, green;
            // Tiles that reach past the bitmap's right or bottom edge are clipped by Graphics when
            // they are filled.
            Random rd = new Random();
            Rectangle rectS = new Rectangle(0, 0, sizeOfBox, sizeOfBox);
            Bitmap bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            Graphics gh = Graphics.FromImage(bmp);
            for (int i = 0; i < tilesAcross; i++)
            {
                for (int j = 0; j < tilesDown; j++)
                {
                    rectS.X = sizeOfBox * i;
                    rectS.Y = sizeOfBox * j;
                    // Tiles with an even i + j get the black brush. In colourful mode each such
                    // tile instead gets its own random colour, redrawn until red + green + blue is
                    // at most 330, which keeps the mean channel at 110 or below.
                    if ((i + j) % 2 == 0)
                    {
                        if (isColorful)
                        {
                            do
                            {
                                red = (byte)rd.Next(256);
                                green = (byte)rd.Next(256);
                                blue = (byte)rd.Next(256);
                            } while (red + blue + green > 330);
                            solidBrush = new SolidBrush(Color.FromArgb(red, green, blue));
                            gh.FillRectangle(solidBrush, rectS);
                            // Only the per-tile random brush is disposed here. The two shared
                            // brushes are reused for every tile and disposed after the loops.
                            solidBrush.Dispose();
                        }
                        else
                        {
                            solidBrush = solidBrush1;
                            gh.FillRectangle(solidBrush, rectS);
                        }
                    }
                    else
                    {
                        solidBrush = solidBrush2;
                        gh.FillRectangle(solidBrush, rectS);
                    }
                }
            }
            gh.Dispose();
            solidBrush2.Dispose();
            solidBrush1.Dispose();
            return bmp;
        }
        /// <summary>
        /// Draws a black-and-white board with no random colours.
        /// </summary>
        public static Bitmap CreateCheckerboard(int width, int height, int sizeOfBox)
        {
            return CreateCheckerboard(width, height, sizeOfBox, Color.Black, Color.White, false);
        }
        /// <summary>
        /// Draws a two-colour board in caller-chosen colours, with no random colours.
        /// </summary>
        public static Bitmap CreateCheckerboard(int width, int height, int sizeOfBox, Color black, Color white)
        {
            return CreateCheckerboard(width, height, sizeOfBox, black, white, false);
        }

        /// <summary>
        /// Redraws b as a line screen. The image is cut into bands of 2·sizeOfWidth + 1 pixels, and
        /// at each position along a band a black line is drawn across it, longer where the band is
        /// darker. b is then converted to indexed gray and recoloured between black and white.
        /// False means an unsupported format or sizeOfWidth outside 2..10; in that case b is
        /// untouched.
        /// </summary>
        public static bool DrawLineScreen(ref Bitmap b, int sizeOfWidth, bool isHorizontal, Color black, Color white)
        {
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }
            if (sizeOfWidth < 2 | sizeOfWidth > 10)
            {
                return false;
            }
            int width = b.Width;
            int height = b.Height;
            int space = sizeOfWidth * 2 + 1;

            // Darkness is sampled from a contrast-stretched gray clone, because b itself is
            // cleared to white and drawn over.
            Bitmap bmp = b.Clone() as Bitmap;
            ConvertToIndexedGray(ref bmp);
            StretchGrayContrast(ref bmp, new double[0]);

            Pen pen = new Pen(Color.Black, 1);
            Graphics g = Graphics.FromImage(b);
            g.Clear(Color.White);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            GrayPixelReader bit = new GrayPixelReader(bmp);

            if (isHorizontal)
            {
                // index is each band's centre row. Starting at sizeOfWidth makes the first band
                // begin at row 0, and running up to height + sizeOfWidth - 1 lets a final partial
                // band cover the bottom rows.
                for (int index = sizeOfWidth; index < height + sizeOfWidth; index += space)
                {
                    for (int i = 0; i < width; i++)
                    {
                        double num = 0;
                        int counted = 0;
                        // Rows past the bottom are cut off. counted stays at least 1 because each
                        // band's first row, index - sizeOfWidth, never lies past the last row.
                        for (int j = index - sizeOfWidth; j <= index + sizeOfWidth; j++)
                        {
                            if (j > height - 1)
                            {
                                break;
                            }
                            counted += 1;
                            num += 255 - bit[i, j];
                        }
                        // num becomes the mean darkness (0..1) times sizeOfWidth, which is the
                        // line's half-length. With sizeOfWidth 4 and an average gray of 64,
                        // darkness is 191 / 255 ≈ 0.75, so the line spans index - 3 to index + 3.
                        // The 0.1 floor keeps a tiny mark even on white.
                        num = num * sizeOfWidth / (counted * 255.0);
                        num = Math.Max(0.1, num);
                        g.DrawLine(pen, (float)i, (float)(index + num), (float)i, (float)(index - num));
                    }
                }
            }
            else
            {
                // Vertical mode swaps rows and columns: bands are column groups, and each line
                // runs horizontally across the band at row i.
                for (int index = sizeOfWidth; index < width + sizeOfWidth; index += space)
                {
                    for (int i = 0; i < height; i++)
                    {
                        double num = 0;
                        int counted = 0;
                        for (int j = index - sizeOfWidth; j <= index + sizeOfWidth; j++)
                        {
                            if (j > width - 1)
                            {
                                break;
                            }
                            counted += 1;
                            num += 255 - bit[j, i];
                        }
                        num = num * sizeOfWidth / (counted * 255.0);
                        num = Math.Max(0.1, num);
                        g.DrawLine(pen, (float)(index - num), (float)i, (float)(index + num), (float)i);
                    }
                }
            }

            bit.Dispose();
            g.Dispose();
            DisposeAll(bmp, pen);
            // The conversion waits until drawing is done, because Graphics.FromImage cannot draw
            // on an indexed bitmap. The conversion may replace b through the ref.
            ConvertToIndexedGray(ref b);
            ApplyGradientPalette(b, black, white);

            return true;
        }

        /// <summary>
        /// Applies Kuwahara smoothing. For each pixel, the four (sizeOfShift + 1)-square quadrants
        /// that have it as a corner are compared, and the pixel takes the mean colour of the
        /// quadrant with the smallest colour spread. Reads come from a clone and writes go to b;
        /// sizeOfShift must lie in 1..10.
        /// </summary>
        public static bool MeanKuwaharaFilter(ref Bitmap b, int sizeOfShift)
        {
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }
            if (sizeOfShift < 1 | sizeOfShift > 10)
            {
                return false;
            }
            int width = b.Width;
            int height = b.Height;
            // number is the pixel count of one quadrant, since each quadrant spans sizeOfShift + 1
            // columns and rows inclusive. For example, sizeOfShift 2 gives 9.
            int number = (sizeOfShift + 1) * (sizeOfShift + 1);
            int[] diff = new int[4];
            Point[] pots = new Point[4];
            // rect is one pixel short on each axis, and Rectangle.Contains excludes the right and
            // bottom edges. A quadrant therefore counts only when its far corner lies in columns
            // 0..width - 2 and rows 0..height - 2.
            Rectangle rect = new Rectangle(0, 0, width - 1, height - 1);
            int[] left = new int[4];
            int[] right = new int[4];
            int[] top = new int[4];
            int[] bottom = new int[4];
            int s1, s2, s3, mm, r, rm, gm, bm, i, j, k;
            Bitmap bmp = b.Clone() as Bitmap;
            PixelBuffer bs = new PixelBuffer(bmp);
            PixelBuffer bt = new PixelBuffer(b);
            for (i = 0; i < height; i++)
            {
                for (j = 0; j < width; j++)
                {
                    // Quadrants 0 to 3 are the top-left, top-right, bottom-right and bottom-left
                    // of (j, i). pots holds each quadrant's far corner, which is the only point
                    // tested against rect.
                    pots[0].X = j - sizeOfShift;
                    pots[0].Y = i - sizeOfShift;
                    left[0] = j - sizeOfShift;
                    right[0] = j;
                    top[0] = i - sizeOfShift;
                    bottom[0] = i;
                    pots[1].X = j + sizeOfShift;
                    pots[1].Y = i - sizeOfShift;
                    left[1] = j;
                    right[1] = j + sizeOfShift;
                    top[1] = i - sizeOfShift;
                    bottom[1] = i;
                    pots[2].X = j + sizeOfShift;
                    pots[2].Y = i + sizeOfShift;
                    left[2] = j;
                    right[2] = j + sizeOfShift;
                    top[2] = i;
                    bottom[2] = i + sizeOfShift;
                    pots[3].X = j - sizeOfShift;
                    pots[3].Y = i + sizeOfShift;
                    left[3] = j - sizeOfShift;
                    right[3] = j;
                    top[3] = i;
                    bottom[3] = i + sizeOfShift;
                    for (k = 0; k <= 3; k++)
                    {
                        // 1000 marks a quadrant that doesn't fit. A real spread is the sum of
                        // three channel ranges, at most 3 × 255 = 765, so any quadrant that fits
                        // beats it.
                        diff[k] = 1000;
                        if (rect.Contains(pots[k]))
                        {
                            rm = gm = bm = 0;
                            int max = 255;
                            s3 = s2 = s1 = max;
                            for (mm = left[k]; mm <= right[k]; mm++)
                            {
                                for (int xlt = top[k]; xlt <= bottom[k]; xlt++)
                                {
                                    bs.SelectPixel(mm, xlt);
                                    if (bs.Red > rm)
                                    {
                                        rm = bs.Red;
                                    }
                                    if (bs.Red < s3)
                                    {
                                        s3 = bs.Red;
                                    }
                                    if (bs.Green > gm)
                                    {
                                        gm = bs.Green;
                                    }
                                    if (bs.Green < s2)
                                    {
                                        s2 = bs.Green;
                                    }
                                    if (bs.Blue > bm)
                                    {
                                        bm = bs.Blue;
                                    }
                                    if (bs.Blue < s1)
                                    {
                                        s1 = bs.Blue;
                                    }
                                }
                            }
                            // The spread is max minus min for each channel, summed. A quadrant
                            // with red 10..50, green 20..20 and blue 0..30 scores 40 + 0 + 30 =
                            // 70.
                            diff[k] = rm - s3 + (gm - s2) + (bm - s1);
                        }
                    }
                    int low = 1000;
                    int mark = 0;
                    // Strict < keeps the first quadrant among ties, in the order 0 to 3. If no
                    // quadrant fits, mark stays 0 and the top-left quadrant is averaged.
                    for (mm = 0; mm <= 3; mm++)
                    {
                        if (diff[mm] < low)
                        {
                            low = diff[mm];
                            mark = mm;
                        }
                    }
                    // gm and bm are reused here as channel sums. Even at sizeOfShift 10 a quadrant
                    // holds 121 pixels, so a sum is at most 121 × 255.
                    r = gm = bm = 0;
                    for (mm = left[mark]; mm <= right[mark]; mm++)
                    {
                        for (int xlt = top[mark]; xlt <= bottom[mark]; xlt++)
                        {
                            bs.SelectPixel(mm, xlt);
                            r += bs.Red;
                            gm += bs.Green;
                            bm += bs.Blue;
                        }
                    }
                    bt.SelectPixel(j, i);
                    // Integer division truncates: a red sum of 1000 over 9 pixels stores 111.
                    bt.Red = ClampToByte(r / number);
                    bt.Green = ClampToByte(gm / number);
                    bt.Blue = ClampToByte(bm / number);
                }
            }
            DisposeAll(new IDisposable[] { bt, bs, bmp });
            return true;
        }

        /// <summary>
        /// Rebuilds b as vertical stripes placed every waveLength columns. Each stripe's half-width
        /// changes down the image along a profile that repeats every range rows, and each row
        /// segment is drawn in the average source colour it covers. waveLength must lie in 5..20
        /// and range in 5..60; otherwise the method returns false.
        /// </summary>
        public static bool DrawWaveStripes(ref Bitmap b, WaveShape mode, int waveLength, int range)
        {
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }
            if (waveLength < 5 | waveLength > 20)
            {
                return false;
            }
            if (range < 5 | range > 60)
            {
                return false;
            }
            int width = b.Width;
            int height = b.Height;
            double fWaveLength = waveLength;
            double space = range;
            // For each row phase 0..range - 1, yy holds the exact half-width and xx the same value
            // rounded to whole pixels. yy sets the drawn line and xx the span that is sampled.
            double[] yy = new double[range];
            int[] xx = new int[range];
            int num;

            switch (mode)
            {
                // Square uses the full waveLength for the first half of the period and 0 for the
                // rest. With range 10, rows 0..4 get waveLength and rows 5..9 get 0.
                case WaveShape.Square:
                    {
                        for (num = 0; num < range; num++)
                        {
                            if (num < space / 2)
                            {
                                yy[num] = fWaveLength;
                            }
                            else
                            {
                                yy[num] = 0;
                            }
                            xx[num] = (int)(yy[num] + 0.5);
                        }
                    }
                    break;
                // Sharply is a triangle rising from 0 to waveLength at mid-period and falling
                // back. With waveLength 10 and range 20, rows 5 and 15 both give 5.
                case WaveShape.Sharply:
                    {
                        for (num = 0; num < range; num++)
                        {
                            if (num < space / 2)
                            {
                                yy[num] = fWaveLength * num * 2 / space;
                            }
                            else
                            {
                                yy[num] = fWaveLength * 2 - (fWaveLength * num * 2 / space);
                            }
                            xx[num] = (int)(yy[num] + 0.5);
                        }
                    }
                    break;
                // Uneven climbs to waveLength over the first sixth, holds there until half, falls
                // to 0 by two thirds (4·wl - 6·wl·2/3 = 0), then stays at 0.
                case WaveShape.Uneven:
                    {
                        for (num = 0; num < range; num++)
                        {
                            if (num < space / 6)
                            {
                                yy[num] = fWaveLength * num * 6 / space;
                            }
                            else if (num < space / 2)
                            {
                                yy[num] = fWaveLength;
                            }
                            else if (num < space * 2 / 3)
                            {
                                yy[num] = fWaveLength * 4 - (fWaveLength * num * 6 / space);
                            }
                            else
                            {
                                yy[num] = 0;
                            }
                            xx[num] = (int)(yy[num] + 0.5);
                        }
                    }
                    break;
                // Sine is the Sharply triangle with a ripple of amplitude wl / 8, subtracted on
                // the rise and added on the fall. The ripple is zero at the ends and the middle of
                // each half.
                case WaveShape.Sine:
                    {
                        for (num = 0; num < range; num++)
                        {
                            if (num < space / 2)
                            {
                                yy[num] = fWaveLength * num * 2 / space - (fWaveLength / 8 * Math.Sin(num * 4 / space * Math.PI));
                            }
                            else
                            {
                                yy[num] = fWaveLength * 2 - (fWaveLength * num * 2 / space) + (fWaveLength / 8 * Math.Sin((num - space / 2) * 4 / space * Math.PI));
                            }
                            xx[num] = (int)(yy[num] + 0.5);
                        }
                    }
                    break;
            }

            // ou flips with each stripe. Alternate stripes use the profile or its complement,
            // waveLength minus the profile, so where one stripe narrows the next one widens.
            bool ou = false;
            // Colours are sampled from the clone bu, because lines are drawn straight onto b and
            // would otherwise feed into later samples.
            Bitmap bu = b.Clone() as Bitmap;
            Graphics g = Graphics.FromImage(b);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Pen pen = new Pen(Color.Black, 1);
            PixelBuffer bmp = new PixelBuffer(bu);
            int i, j;
            // Stripe centres sit at 0, waveLength, 2·waveLength and so on. The bound width - 1 +
            // waveLength lets the last centre fall at or past the right edge, so the final columns
            // are covered.
            for (i = 0; i < width - 1 + waveLength; i += waveLength)
            {
                ou = !ou;
                for (j = 0; j < height; j++)
                {
                    int r, gr, bl, number, temp;
                    r = gr = bl = number = 0;

                    temp = j % range;

                    int step;
                    double step2;

                    if (ou)
                    {
                        step = xx[temp];
                        step2 = yy[temp];
                    }
                    else
                    {
                        step = waveLength - xx[temp];
                        step2 = fWaveLength - yy[temp];
                    }

                    // Only columns inside the image are averaged. A stripe whose whole span lies
                    // past the right edge leaves number at 0 and draws nothing for that row.
                    for (num = i - step; num <= i + step; num++)
                    {
                        if ((num >= 0) & (num <= width - 1))
                        {
                            bmp.SelectPixel(num, j);
                            bl += bmp.Blue;
                            r += bmp.Red;
                            gr += bmp.Green;
                            number++;
                        }
                    }
                    if (number != 0)
                    {
                        bl /= number;
                        r /= number;
                        gr /= number;
                        pen.Color = Color.FromArgb(r, gr, bl);
                        g.DrawLine(pen, (float)(i - step2), (float)j, (float)(i + step2), (float)j);
                    }
                }
            }
            DisposeAll(new IDisposable[] { bmp, g, bu, pen });
            return true;
        }

        /// <summary>
        /// Uses the same quadrant choice as MeanKuwaharaFilter, but the pixel takes the per-channel
        /// median of the chosen quadrant. Channels are sorted separately, so the result can combine
        /// values from different pixels.
        /// </summary>
        public static bool MedianKuwaharaFilter(ref Bitmap b, int sizeOfRect)
        {
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }
            if (sizeOfRect < 1 | sizeOfRect > 10)
            {
                return false;
            }
            int width = b.Width;
            int height = b.Height;
            int num = (sizeOfRect + 1) * (sizeOfRect + 1);
            int[] diff = new int[4];
            Point[] pots = new Point[4];
            Rectangle rect = new Rectangle(0, 0, width - 1, height - 1);
            int[] left = new int[4];
            int[] right = new int[4];
            int[] top = new int[4];
            int[] bottom = new int[4];
            int r, g, bl, rm, gm, bm, i, j, k, mm, n1, nh;
            // The three buffers are reused for every pixel. Each holds exactly num entries, and
            // the chosen quadrant always fills all of them, so no stale values reach the sort.
            byte[] rs = new byte[num];
            byte[] gs = new byte[num];
            byte[] bs = new byte[num];
            // When num is even, half picks the upper of the two middle values. sizeOfRect 1 gives
            // num 4 and index 2 of the four sorted values.
            int half = num / 2;
            Bitmap cloned = b.Clone() as Bitmap;
            PixelBuffer bmp = new PixelBuffer(cloned);
            PixelBuffer bu = new PixelBuffer(b);
            for (i = 0; i < height; i++)
            {
                for (j = 0; j < width; j++)
                {
                    pots[0].X = j - sizeOfRect;
                    pots[0].Y = i - sizeOfRect;
                    left[0] = j - sizeOfRect;
                    right[0] = j;
                    top[0] = i - sizeOfRect;
                    bottom[0] = i;
                    pots[1].X = j + sizeOfRect;
                    pots[1].Y = i - sizeOfRect;
                    left[1] = j;
                    right[1] = j + sizeOfRect;
                    top[1] = i - sizeOfRect;
                    bottom[1] = i;
                    pots[2].X = j + sizeOfRect;
                    pots[2].Y = i + sizeOfRect;
                    left[2] = j;
                    right[2] = j + sizeOfRect;
                    top[2] = i;
                    bottom[2] = i + sizeOfRect;
                    pots[3].X = j - sizeOfRect;
                    pots[3].Y = i + sizeOfRect;
                    left[3] = j - sizeOfRect;
                    right[3] = j;
                    top[3] = i;
                    bottom[3] = i + sizeOfRect;
                    for (k = 0; k <= 3; k++)
                    {
                        diff[k] = 1000;
                        if (rect.Contains(pots[k]))
                        {
                            rm = gm = bm = 0;
                            r = g = bl = 255;
                            for (mm = left[k]; mm <= right[k]; mm++)
                            {
                                for (int ii = top[k]; ii <= bottom[k]; ii++)
                                {
                                    bmp.SelectPixel(mm, ii);
                                    if (bmp.Red > rm)
                                    {
                                        rm = bmp.Red;
                                    }
                                    if (bmp.Red < r)
                                    {
                                        r = bmp.Red;
                                    }
                                    if (bmp.Green > gm)
                                    {
                                        gm = bmp.Green;
                                    }
                                    if (bmp.Green < g)
                                    {
                                        g = bmp.Green;
                                    }
                                    if (bmp.Blue > bm)
                                    {
                                        bm = bmp.Blue;
                                    }
                                    if (bmp.Blue < bl)
                                    {
                                        bl = bmp.Blue;
                                    }
                                }
                            }
                            diff[k] = rm - r + (gm - g) + (bm - bl);
                        }
                    }
                    int min = 1000;
                    int mark = 0;
                    for (mm = 0; mm <= 3; mm++)
                    {
                        if (diff[mm] < min)
                        {
                            min = diff[mm];
                            mark = mm;
                        }
                    }
                    n1 = 0;
                    for (mm = left[mark]; mm <= right[mark]; mm++)
                    {
                        for (nh = top[mark]; nh <= bottom[mark]; nh++)
                        {
                            bmp.SelectPixel(mm, nh);
                            rs[n1] = bmp.Red;
                            gs[n1] = bmp.Green;
                            bs[n1] = bmp.Blue;
                            n1++;
                        }
                    }
                    Array.Sort(rs);
                    Array.Sort(gs);
                    Array.Sort(bs);
                    bu.SelectPixel(j, i);
                    bu.Red = rs[half];
                    bu.Green = gs[half];
                    bu.Blue = bs[half];
                }
            }
            DisposeAll(new IDisposable[] { bu, bmp, cloned });
            return true;
        }

        /// <summary>
        /// Uses the same quadrant choice again. Each channel of the chosen quadrant is split into
        /// 16 bins of 16 levels, the fullest bin is found, and the pixel takes the mean of that
        /// channel's values that fell in the fullest bin.
        /// </summary>
        public static bool ModeKuwaharaFilter(ref Bitmap b, int sizeOfRect)
        {
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }
            if (sizeOfRect < 1 | sizeOfRect > 10)
            {
                return false;
            }
            int width = b.Width;
            int height = b.Height;
            int[] d = new int[4];
            Point[] p = new Point[4];
            Rectangle rc = new Rectangle(0, 0, width - 1, height - 1);
            int[] left = new int[4];
            int[] right = new int[4];
            int[] top = new int[4];
            int[] bottom = new int[4];
            int red, green, blue, rm, gm, bm, i, j, k, mm, nh, mark, rMode, gMode, bMode, rCount, gCount, bCount;
            // Bin k covers levels 16k..16k + 15. The histograms are zeroed before each pixel.
            int[] rs = new int[16];
            int[] gs = new int[16];
            int[] bs = new int[16];
            Bitmap cloned = b.Clone() as Bitmap;
            PixelBuffer bmp = new PixelBuffer(cloned);
            PixelBuffer bu = new PixelBuffer(b);
            for (i = 0; i < height; i++)
            {
                for (j = 0; j < width; j++)
                {
                    p[0].X = j - sizeOfRect;
                    p[0].Y = i - sizeOfRect;
                    left[0] = j - sizeOfRect;
                    right[0] = j;
                    top[0] = i - sizeOfRect;
                    bottom[0] = i;
                    p[1].X = j + sizeOfRect;
                    p[1].Y = i - sizeOfRect;
                    left[1] = j;
                    right[1] = j + sizeOfRect;
                    top[1] = i - sizeOfRect;
                    bottom[1] = i;
                    p[2].X = j + sizeOfRect;
                    p[2].Y = i + sizeOfRect;
                    left[2] = j;
                    right[2] = j + sizeOfRect;
                    top[2] = i;
                    bottom[2] = i + sizeOfRect;
                    p[3].X = j - sizeOfRect;
                    p[3].Y = i + sizeOfRect;
                    left[3] = j - sizeOfRect;
                    right[3] = j;
                    top[3] = i;
                    bottom[3] = i + sizeOfRect;
                    for (k = 0; k <= 3; k++)
                    {
                        d[k] = 1000;
                        if (rc.Contains(p[k]))
                        {
                            rm = gm = bm = 0;
                            red = green = blue = 255;
                            for (mm = left[k]; mm <= right[k]; mm++)
                            {
                                for (int ii = top[k]; ii <= bottom[k]; ii++)
                                {
                                    bmp.SelectPixel(mm, ii);
                                    if (bmp.Red > rm)
                                    {
                                        rm = bmp.Red;
                                    }
                                    if (bmp.Red < red)
                                    {
                                        red = bmp.Red;
                                    }
                                    if (bmp.Green > gm)
                                    {
                                        gm = bmp.Green;
                                    }
                                    if (bmp.Green < green)
                                    {
                                        green = bmp.Green;
                                    }
                                    if (bmp.Blue > bm)
                                    {
                                        bm = bmp.Blue;
                                    }
                                    if (bmp.Blue < blue)
                                    {
                                        blue = bmp.Blue;
                                    }
                                }
                            }
                            d[k] = rm - red + (gm - green) + (bm - blue);
                        }
                    }
                    int min = 1000;
                    mark = 0;
                    for (mm = 0; mm <= 3; mm++)
                    {
                        if (d[mm] < min)
                        {
                            min = d[mm];
                            mark = mm;
                        }
                    }
                    rm = gm = bm = -1;
                    for (mm = 0; mm <= 15; mm++)
                    {
                        rs[mm] = gs[mm] = bs[mm] = 0;
                    }

                    for (mm = left[mark]; mm <= right[mark]; mm++)
                    {
                        for (nh = top[mark]; nh <= bottom[mark]; nh++)
                        {
                            bmp.SelectPixel(mm, nh);
                            // Shifting right by 4 divides by 16, so 200 lands in bin 12
                            // (192..207).
                            rs[bmp.Red >> 4]++;
                            gs[bmp.Green >> 4]++;
                            bs[bmp.Blue >> 4]++;
                        }
                    }
                    rMode = gMode = bMode = 0;
                    // rm, gm and bm start at -1 so bin 0 is taken first even when it is empty.
                    // Strict < keeps the lowest bin among equal counts.
                    for (mm = 0; mm <= 15; mm++)
                    {
                        if (rm < rs[mm])
                        {
                            rm = rs[mm];
                            rMode = mm;
                        }
                        if (gm < gs[mm])
                        {
                            gm = gs[mm];
                            gMode = mm;
                        }
                        if (bm < bs[mm])
                        {
                            bm = bs[mm];
                            bMode = mm;
                        }
                    }
                    // Only values inside the mode bin are averaged, so the result stays within
                    // that bin: 193 and 200 in bin 12 give 196. Each count is at least 1, because
                    // the fullest bin of a non-empty quadrant holds at least one pixel.
                    red = green = blue = rCount = gCount = bCount = 0;
                    for (mm = left[mark]; mm <= right[mark]; mm++)
                    {
                        for (nh = top[mark]; nh <= bottom[mark]; nh++)
                        {
                            bmp.SelectPixel(mm, nh);
                            if (bmp.Red >> 4 == rMode)
                            {
                                red += bmp.Red;
                                rCount++;
                            }
                            if (bmp.Green >> 4 == gMode)
                            {
                                green += bmp.Green;
                                gCount++;
                            }
                            if (bmp.Blue >> 4 == bMode)
                            {
                                blue += bmp.Blue;
                                bCount++;
                            }
                        }
                    }
                    bu.SelectPixel(j, i);
                    bu.Red = (byte)(red / rCount);
                    bu.Green = (byte)(green / gCount);
                    bu.Blue = (byte)(blue / bCount);
                }
            }
            DisposeAll(new IDisposable[] { bu, bmp, cloned });
            return true;
        }

        /// <summary>
        /// Replaces b with a bitmap twice as wide and tall that holds b and three mirrored copies,
        /// arranged so that neighbouring quadrants mirror each other across their shared edge. mode
        /// picks which quadrant holds the unflipped image.
        /// </summary>
        public static bool CreateRotatedTiles(ref Bitmap b, TileOrientation mode)
        {
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }
            int width = b.Width;
            int height = b.Height;
            // cp keeps b's 24bpp format. If mode matches no case, nothing is drawn onto it before
            // it is returned.
            Bitmap cp = new Bitmap(width * 2, height * 2, b.PixelFormat);
            Graphics g = Graphics.FromImage(cp);
            switch (mode)
            {
                // Each RotateFlip builds on b's current state: RotateNoneFlipX mirrors left-right,
                // and Rotate180FlipX mirrors top-bottom. Balance puts the original top-left, the
                // left-right mirror top-right, the 180° turn bottom-right and the top-bottom
                // mirror bottom-left.
                case TileOrientation.Balance:
                    g.DrawImageUnscaled(b, 0, 0);
                    b.RotateFlip(RotateFlipType.RotateNoneFlipX);
                    g.DrawImageUnscaled(b, width, 0);
                    b.RotateFlip(RotateFlipType.Rotate180FlipX);
                    g.DrawImageUnscaled(b, width, height);
                    b.RotateFlip(RotateFlipType.RotateNoneFlipX);
                    g.DrawImageUnscaled(b, 0, height);
                    break;
                // Clockwise puts the original top-right, the top-bottom mirror bottom-right, the
                // 180° turn bottom-left and the left-right mirror top-left.
                case TileOrientation.Clockwise:
                    g.DrawImageUnscaled(b, width, 0);
                    b.RotateFlip(RotateFlipType.Rotate180FlipX);
                    g.DrawImageUnscaled(b, width, height);
                    b.RotateFlip(RotateFlipType.RotateNoneFlipX);
                    g.DrawImageUnscaled(b, 0, height);
                    b.RotateFlip(RotateFlipType.Rotate180FlipX);
                    g.DrawImageUnscaled(b, 0, 0);
                    break;
                // Reverse puts the original bottom-left, the top-bottom mirror top-left, the 180°
                // turn top-right and the left-right mirror bottom-right.
                case TileOrientation.Reverse:
                    g.DrawImageUnscaled(b, 0, height);
                    b.RotateFlip(RotateFlipType.Rotate180FlipX);
                    g.DrawImageUnscaled(b, 0, 0);
                    b.RotateFlip(RotateFlipType.RotateNoneFlipX);
                    g.DrawImageUnscaled(b, width, 0);
                    b.RotateFlip(RotateFlipType.Rotate180FlipX);
                    g.DrawImageUnscaled(b, width, height);
                    break;
                // Anticlockwise puts the original bottom-right, the left-right mirror bottom-left,
                // the 180° turn top-left and the top-bottom mirror top-right.
                case TileOrientation.Anticlockwise:
                    g.DrawImageUnscaled(b, width, height);
                    b.RotateFlip(RotateFlipType.RotateNoneFlipX);
                    g.DrawImageUnscaled(b, 0, height);
                    b.RotateFlip(RotateFlipType.Rotate180FlipX);
                    g.DrawImageUnscaled(b, 0, 0);
                    b.RotateFlip(RotateFlipType.RotateNoneFlipX);
                    g.DrawImageUnscaled(b, width, 0);
                    break;
            }
            g.Dispose();
            // The input has been flipped in place and is now disposed, so any other reference the
            // caller kept to it can no longer be used. Only the new canvas comes back through b.
            b.Dispose();
            b = cp;
            return true;
        }
    }
    // ReSharper restore All
}
