/*
 * Bitmap filters, format conversions and preview renderers that work on raw pixel bytes through
 * PixelBuffer, GrayPixelReader and BitPixelWriter. Most colour filters accept only 24bpp RGB and
 * return false for any other format. They edit the bitmap in place in one of two ways:
 * ApplyPixelOperation runs a PixelOperation delegate over every pixel together with its double
 * parameters, and Convolve reads from a clone while it writes into the original.
 * ConvertToIndexedGray and ConvertToGradient build a new 8bpp bitmap, dispose the input and hand
 * the new bitmap back through ref. The histogram and palette renderers draw into fresh 24bpp
 * bitmaps that the caller then owns and must dispose.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace ToBlog
{
    // Image processing tools.
    public static partial class ImageEffects
    {
        /// <summary>
        /// Limits an int to the byte range, so 300 gives 255 and -5 gives 0. Values already in
        /// range pass through unchanged.
        /// </summary>
        public static byte ClampToByte(int b)
        {
            if (b < 0) return 0;
            if (b > 255) return 255;
            return (byte)b;
        }

        /// <summary>
        /// Clamps first and then casts, so the fractional part is truncated toward zero. For
        /// example, 127.9 gives 127 and 255.4 gives 255. Every negative value, including -0.5,
        /// gives 0.
        /// </summary>
        public static byte ClampToByte(double b)
        {
            if (b < 0) return 0;
            if (b > 255) return 255;
            return (byte)b;
        }

        ////////////////////////////////////////////////////////////////////////
        // 
        // 自造Dispose
        // 
        ////////////////////////////////////////////////////////////////////////
        public static void DisposeAll(params IDisposable[] b)
        {
            // Disposes the arguments in the order they are passed. Callers list pixel accessors
            // before the bitmaps they were built on, so each accessor is released before its
            // bitmap. An empty argument list does nothing.
            if (b.Length != 0) { for (int i = 0; i < b.Length; i++) b[i].Dispose(); }
        }

        /// <summary>
        /// 调色板预览。
        /// 返回167x167像素。
        /// </summary>
        /// <param name="b">要显示的调色板</param>
        /// <returns>调色板预览</returns>
        public static Bitmap RenderPaletteSwatches(Bitmap b)
        {
            // Each palette entry is drawn as a 10-pixel cell, 16 cells per row, starting 3 pixels
            // from the edge. A 256-entry palette therefore fills 160×160 pixels inside the
            // 167-pixel canvas. As an example, entry 17 lands at (13, 13). A bitmap without
            // palette entries gets only the empty grid.
            ColorPalette cp = b.Palette; //图像的调色板，无泄漏

            Bitmap re = new Bitmap(167, 167, PixelFormat.Format24bppRgb);
            Graphics g = Graphics.FromImage(re);
            g.Clear(Color.FloralWhite);

            SolidBrush sb = new SolidBrush(Color.AliceBlue);
            Rectangle rec = new Rectangle(0, 0, 10, 10);
            for (int i = 0; i < cp.Entries.Length; i++)
            {
                sb.Color = cp.Entries[i];
                rec.X = 3 + (i % 16) * 10;
                rec.Y = 3 + (i / 16) * 10;
                g.FillRectangle(sb, rec);
            }
            sb.Dispose();

            Pen p = new Pen(Color.Silver, 1);
            // Seventeen lines in each direction, 10 pixels apart, bound the 16×16 cells from 3 to
            // 163. They are drawn after the fills so the fills don't cover them.
            for (int i = 0; i < 17; i++)
            {
                g.DrawLine(p, 3, 3 + 10 * i, 163, 3 + 10 * i);
            }
            for (int j = 0; j < 17; j++)
            {
                g.DrawLine(p, 3 + 10 * j, 3, 3 + 10 * j, 163);
            }
            p.Dispose();
            g.Dispose();
            return re;
        }



        ////////////////////////////////////////////////////////////////////////
        // 
        // 彩图特有
        // 
        ////////////////////////////////////////////////////////////////////////
        public static bool RenderGrayHistogram(Bitmap b, out Bitmap re)
        {
            // Only 24bpp input is counted. For any other format, re is set to null so the out
            // parameter is still assigned.
            if (b.PixelFormat != PixelFormat.Format24bppRgb) { re = null; return false; }

            int w = b.Width;
            int h = b.Height;
            int[] hist = new int[256];
            hist.Initialize();

            int x, z;
            PixelBuffer o = new PixelBuffer(b); // 无泄漏

            int i, j;
            for (i = 0; i < h; i++)
            {
                for (j = 0; j < w; j++)
                {
                    // RedIndex gives the offset of the red byte. In the 24bpp layout, green and
                    // blue sit one and two bytes before it, which is why x-1 and x-2 are read as G
                    // and B. The weighted sum can't exceed 255, so z is always a valid histogram
                    // bin.
                    x = o.RedIndex(j, i);
                    z = (int)(o[x] * 0.299 + o[x - 1] * 0.587 + o[x - 2] * 0.114);
                    hist[z]++;
                }
            }
            o.Dispose();

            // 统计完毕
            // 打印图像


            int max = -1;
            // Finds the tallest bin. Heights are then scaled so that bin becomes 140 pixels tall.
            for (int k = 0; k < 256; k++)
            {
                if (hist[k] > max) { max = hist[k]; }
            }
            for (int k = 0; k < 256; k++)
            {
                // The product goes through long so that a large pixel count times 140 can't
                // overflow int. For example, a bin of 500 with max 1000 becomes 70 pixels.
                hist[k] = (int)((long)hist[k] * 140 / max);
            }
            re = new Bitmap(275, 160, PixelFormat.Format24bppRgb);
            Graphics g = Graphics.FromImage(re);
            g.Clear(Color.AntiqueWhite);

            Pen p1 = new Pen(Color.Gray, 1);
            for (int k = 0; k < 256; k++)
            {
                // Bin k is a vertical bar at x = 10 + k, drawn up from the baseline at y = 150.
                // The 256 bars span x 10 to 265.
                g.DrawLine(p1, 10 + k, 150, 10 + k, 150 - hist[k]);
            }

            p1.Color = Color.Black;
            g.DrawLine(p1, 10, 150, 10, 10);
            // Draws 21 ticks every 7 pixels up the y axis, covering the 140-pixel bar range. Even
            // ticks are 4 pixels long and odd ticks 2.
            for (int k = 0; k <= 20; k++)
            {
                if (k % 2 == 0) g.DrawLine(p1, 10, 150 - 7 * k, 6, 150 - 7 * k);
                else g.DrawLine(p1, 10, 150 - 7 * k, 8, 150 - 7 * k);
            }
            g.DrawLine(p1, 10, 150, 265, 150);
            // Draws 52 ticks every 5 pixels along the x axis, from 10 to 265. Even ticks are
            // longer, as on the y axis.
            for (int k = 0; k <= 51; k++)
            {
                if (k % 2 == 0) g.DrawLine(p1, 10 + 5 * k, 150, 10 + 5 * k, 154);
                else g.DrawLine(p1, 10 + 5 * k, 150, 10 + 5 * k, 152);
            }
            g.Dispose(); //重要
            p1.Dispose();

            return true;
        }

        ////////////////////////////////////////////////////////////////////////
        // 
        // 彩图->灰度
        // 
        ////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// 生成灰白色调色板
        /// </summary>
        public static bool MakeGrayPalette(Bitmap b)
        {
            // Only 8bpp indexed bitmaps get the ramp. Entry i becomes (i, i, i), so the index
            // itself is the gray level.
            if (b.PixelFormat != PixelFormat.Format8bppIndexed) { return false; }
            ColorPalette cp = b.Palette;
            for (int i = 0; i < cp.Entries.Length; i++)
            {
                ref Color cr = ref cp.Entries[i];
                cr = Color.FromArgb(i, i, i);
            }
            // The Palette getter returns a copy, so the edited entries only take effect once they
            // are assigned back.
            b.Palette = cp;
            return true;
        }

        public static bool ConvertToIndexedGray(ref Bitmap b)
        {
            // Builds an 8bpp gray bitmap whose pixel indices are the luminance values, 0.299R +
            // 0.587G + 0.114B truncated. On success the input bitmap is disposed and the ref
            // parameter is pointed at the new bitmap. On failure the input is left untouched.
            if (b.PixelFormat != PixelFormat.Format24bppRgb) { return false; }
            int w = b.Width;
            int h = b.Height;

            Bitmap re = new Bitmap(w, h, PixelFormat.Format8bppIndexed);
            if (!MakeGrayPalette(re)) { re.Dispose(); return false; }

            int x;
            PixelBuffer o = new PixelBuffer(b);
            GrayPixelReader p = new GrayPixelReader(re);
            for (int i = 0; i < h; i++)
            {
                for (int j = 0; j < w; j++)
                {
                    x = o.RedIndex(j, i);
                    p[j, i] = (byte)(o[x] * 0.299 + o[x - 1] * 0.587 + o[x - 2] * 0.114);
                }
            }

            // The accessors are disposed before the source bitmap they read from. After this, the
            // caller's reference to the old bitmap is replaced.
            DisposeAll(p, o, b);
            b = re;
            return true;
        }


        ////////////////////////////////////////////////////////////////////////
        // 
        // 彩色图片普适算法
        // 
        ////////////////////////////////////////////////////////////////////////
        public static bool ApplyPixelOperation(ref Bitmap b, PixelOperation m, params double[] va)
        {
            // Writes straight back into the source bitmap. The delegate gets each pixel's R, G and
            // B by ref, plus the shared va array, and whatever it leaves in those bytes is stored.
            // One va array is passed to every pixel, so a delegate may use spare slots in it as
            // scratch space.
            if (b.PixelFormat != PixelFormat.Format24bppRgb) { return false; }
            int w = b.Width;
            int h = b.Height;
            byte r1, g1, b1;
            int x;
            PixelBuffer o = new PixelBuffer(b);

            for (int i = 0; i < h; i++)
            {
                for (int j = 0; j < w; j++)
                {
                    x = o.RedIndex(j, i);
                    r1 = o[x];
                    g1 = o[x - 1];
                    b1 = o[x - 2];
                    m(ref r1, ref g1, ref b1, va);
                    o[x] = r1;
                    o[x - 1] = g1;
                    o[x - 2] = b1;
                }
            }
            o.Dispose();
            return true;
        }


        ////////////////////////////////////////////////////////////////////////
        // 
        // 反色
        // 
        ////////////////////////////////////////////////////////////////////////


        private static void InvertPixel(ref byte r, ref byte g, ref byte b, params double[] va) { r = (byte)(255 - r); g = (byte)(255 - g); b = (byte)(255 - b); }
        public static bool Invert(ref Bitmap b)
        {
            PixelOperation m = new PixelOperation(InvertPixel);
            return ApplyPixelOperation(ref b, m);
        }

        ////////////////////////////////////////////////////////////////////////
        // 
        // 去色
        // 
        ////////////////////////////////////////////////////////////////////////
        private static void GrayscalePixel(ref byte r, ref byte g, ref byte b, params double[] va) { g = b = r = (byte)(r * 0.299 + g * 0.587 + b * 0.114); }
        /// <summary>
        /// Sets all three channels to the truncated weighted luminance, so the bitmap stays 24bpp
        /// but looks gray.
        /// </summary>
        public static bool Grayscale(ref Bitmap b)
        {
            PixelOperation m = new PixelOperation(GrayscalePixel);
            return ApplyPixelOperation(ref b, m);
        }

        ////////////////////////////////////////////////////////////////////////
        // 
        // 阈值法，灰白图
        // 
        ////////////////////////////////////////////////////////////////////////
        public static bool ThresholdBinary(Bitmap b, int va, out Bitmap re)
        {
            // re is assigned before the format check, so a failed call still leaves it null.
            re = null;
            if (b.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb) { return false; }
            int w = b.Width;
            int h = b.Height;
            int x;
            PixelBuffer o = new PixelBuffer(b);
            BitPixelWriter p = new BitPixelWriter((re = new Bitmap(w, h, PixelFormat.Format1bppIndexed))); // 建立Format1bppIndexedBmp 带来便利
            for (int i = 0; i < h; i++)
            {
                for (int j = 0; j < w; j++)
                {
                    x = o.RedIndex(j, i);
                    // A bit is set when luminance is strictly above va. For example, with va =
                    // 128, the pixel (200, 100, 50) gives 59.8 + 58.7 + 5.7 = 124.2, so its bit is
                    // clear. Any va of 255 or more clears every bit.
                    p[j, i] = o[x] * 0.299 + o[x - 1] * 0.587 + o[x - 2] * 0.114 > va;
                }
            }
            o.Dispose();
            p.Dispose();
            return true;
        }

        /// <summary>
        /// 单色吸色
        /// </summary>
        public static bool ExtractColorMask(Bitmap b, Color va, out Bitmap re)
        {
            re = null;
            if (b.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb) { return false; }
            int w = b.Width;
            int h = b.Height;
            byte VR = va.R;
            byte VG = va.G;
            byte VB = va.B;
            int x;
            PixelBuffer o = new PixelBuffer(b);
            BitPixelWriter p = new BitPixelWriter((re = new Bitmap(w, h, PixelFormat.Format1bppIndexed))); // 建立Format1bppIndexedBmp 带来便利
            for (int i = 0; i < h; i++)
            {
                for (int j = 0; j < w; j++)
                {
                    x = o.RedIndex(j, i);
                    // A bit is set only when all three channels match the colour exactly, so a
                    // difference of one level in any channel clears it. The colour's alpha is
                    // ignored.
                    p[j, i] = o[x] == VR && o[x - 1] == VG && o[x - 2] == VB;
                }
            }
            o.Dispose();
            p.Dispose();
            return true;
        }

        /// <summary>
        /// 阈值法，彩图
        /// </summary>
        public static bool ThresholdReplaceWithColor(Bitmap b, int va, out Bitmap re, Color TC)
        {
            re = null;
            if (b.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb) { return false; }
            int w = b.Width;
            int h = b.Height;
            int x;
            PixelBuffer src = new PixelBuffer(b);
            // The output has the same size and format as the source, and the code uses the source
            // index x to address both.
            PixelBuffer dst = new PixelBuffer((re = new Bitmap(w, h, PixelFormat.Format24bppRgb)));

            bool c;
            for (int i = 0; i < h; i++)
            {
                for (int j = 0; j < w; j++)
                {
                    x = src.RedIndex(j, i);
                    c = src[x] * 0.299 + src[x - 1] * 0.587 + src[x - 2] * 0.114 > va;
                    // Pixels at or below the threshold take the colour TC. Brighter pixels become
                    // white. This is the reverse of ThresholdBinary, which sets bits for the
                    // brighter side.
                    if (!c)
                    {
                        dst[x] = TC.R;
                        dst[x - 1] = TC.G;
                        dst[x - 2] = TC.B;

                    }
                    else
                    {
                        dst[x] = 255;
                        dst[x - 1] = 255;
                        dst[x - 2] = 255;
                    }
                }
            }
            DisposeAll(dst, src);
            return true;
        }

        ////////////////////////////////////////////////////////////////////////
        // 
        // 亮度调节
        // 
        ////////////////////////////////////////////////////////////////////////

        private static void BrightnessPixel(ref byte R, ref byte G, ref byte B, params double[] VA)
        {
            R = ClampToByte(R + VA[0]);
            G = ClampToByte(G + VA[0]);
            B = ClampToByte(B + VA[0]);
        }
        public static bool AdjustBrightness(ref Bitmap b, double va)
        {
            // Only factors from 0 to 2 are accepted. The factor becomes a fixed offset added to
            // every channel: 0 gives -255 (black), 1 gives 0 (no change) and 1.5 gives +127.5.
            if (va < 0 || va > 2) { return false; }
            va = (va - 1) * 255; //算法复杂度为O(1)，可以防止每一点都运算
            PixelOperation m = new PixelOperation(BrightnessPixel);
            return ApplyPixelOperation(ref b, m, va);
        }

        ////////////////////////////////////////////////////////////////////////
        // 
        // 颜色调节
        // 
        ////////////////////////////////////////////////////////////////////////

        private static void MultiplyPixel(ref byte R, ref byte G, ref byte B, params double[] VA)
        {
            R = ClampToByte(R * VA[0]);
            G = ClampToByte(G * VA[1]);
            B = ClampToByte(B * VA[2]);
        }
        /// <summary>
        /// The parameters arrive in blue, green, red order but are passed on as red, green, blue,
        /// matching VA[0], VA[1] and VA[2] in MultiplyPixel. For example, vr = 1.2 turns a red of
        /// 200 into 240, and 220 into 255 after clamping.
        /// </summary>
        public static bool MultiplyChannels(ref Bitmap b, double vb, double vg, double vr)
        {
            PixelOperation m = new PixelOperation(MultiplyPixel);
            return ApplyPixelOperation(ref b, m, vr, vg, vb);
        }

        ////////////////////////////////////////////////////////////////////////
        // 
        // 对比度
        // 
        ////////////////////////////////////////////////////////////////////////

        private static void LookupPixel(ref byte R, ref byte G, ref byte B, params double[] VA)
        {
            // VA is a 256-entry lookup table indexed by the old channel value. Its entries have
            // already been clamped, so the byte cast is exact.
            R = (byte)VA[R];
            G = (byte)VA[G];
            B = (byte)VA[B];
        }
        public static bool AdjustContrast(ref Bitmap b, double v)
        {
            // v must be in [-1, 1]. The slope d = (1 + v)² stretches values about the midpoint
            // 127.5. With v = 0.5, d = 2.25, so 200 becomes 290.6 and is clamped to 255, while 100
            // becomes 65.6 and then 65. With v = -1, d is 0 and every value becomes 127.
            if (v > 1 || v < -1) { return false; }
            double d = (1 + v) * (1 + v);
            double[] x = new double[256];
            for (int i = 0; i < 256; i++)
            {
                x[i] = ClampToByte((i - 127.5) * d + 127.5);
            }
            PixelOperation ng = new PixelOperation(LookupPixel);
            return ApplyPixelOperation(ref b, ng, x);
        }

        ////////////////////////////////////////////////////////////////////////
        // 
        // 灰白图对比度
        // 
        ////////////////////////////////////////////////////////////////////////

        public static bool GrayscalePalette(ref Bitmap b)
        {
            if (b.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed) { return false; }

            int w = b.Width;
            int h = b.Height;
            ColorPalette cp = b.Palette;
            // t maps each palette index to the truncated luminance of that entry's colour.
            byte[] t = new byte[cp.Entries.Length];
            Color c;
            for (int i = 0; i < cp.Entries.Length; i++)
            {
                c = cp.Entries[i];
                t[i] = (byte)(c.R * 0.299 + c.G * 0.587 + c.B * 0.114);
            }

            GrayPixelReader o = new GrayPixelReader(b);
            for (int i = 0; i < h; i++)
            {
                for (int j = 0; j < w; j++)
                {
                    // Each pixel's index is replaced by its colour's gray level. MakeGrayPalette
                    // then makes index v show as (v, v, v), so the image keeps its apparent
                    // brightness but loses its hue.
                    o[j, i] = t[o[j, i]];
                }
            }
            o.Dispose();
            return MakeGrayPalette(b);
        }


        ////////////////////////////////////////////////////////////////////////
        // 
        // 卷积，彩图
        // 
        ////////////////////////////////////////////////////////////////////////
        public static bool Convolve(ref Bitmap b, int[,] m, double q, double v)
        {
            // Produces, for each pixel, the kernel-weighted sum of its neighbourhood divided by q
            // and offset by v. The first dimension of m is the horizontal extent (ox) and the
            // second the vertical (oy), so m[X, Y] is indexed column first. Both dimensions should
            // be odd so the kernel is centred on the pixel.
            if (b.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb) { return false; }
            int w = b.Width;
            int h = b.Height;
            int x = m.GetLength(0);
            int y = m.GetLength(1);
            int ox = (x - 1) / 2;
            int oy = (y - 1) / 2;
            int sx, sy, tx, ty, X, Y;
            // Neighbours are read from this clone, so pixels already written in b never feed into
            // later sums.
            Bitmap tmp = (Bitmap)b.Clone();
            PixelBuffer tmpptr = new PixelBuffer(tmp);
            PixelBuffer bptr = new PixelBuffer(b);

            int sumR, sumG, sumB, index, col, row;
            for (row = 0; row < h; row++)
            {
                for (col = 0; col < w; col++)
                {
                    sumB = 0;
                    sumG = sumB;
                    sumR = sumB;
                    for (tx = row - oy; tx <= row + oy; tx++)
                    {
                        for (sx = col - ox; sx <= col + ox; sx++)
                        {
                            X = sx - col + ox;
                            Y = tx - row + oy;
                            // Zero weights are skipped to avoid reading pixels that contribute
                            // nothing.
                            if (m[X, Y] != 0)
                            {
                                sy = sx;
                                ty = tx;
                                // A neighbour outside the image is replaced by the current pixel's
                                // own row or column rather than the nearest edge. For example, at
                                // col 0 a 3×3 kernel reads column 0 again where column -1 would
                                // be.
                                if (tx < 0 || tx > h - 1) { ty = row; }
                                if (sx < 0 || sx > w - 1) { sy = col; }
                                // y is reused here as a byte index. The kernel height it held
                                // earlier has already gone into oy.
                                y = tmpptr.RedIndex(sy, ty);
                                sumR += tmpptr[y] * m[X, Y];
                                sumG += tmpptr[y - 1] * m[X, Y];
                                sumB += tmpptr[y - 2] * m[X, Y];
                            }
                        }
                    }
                    index = bptr.RedIndex(col, row);
                    // The sums are ints, and the division by the double q keeps the fraction until
                    // ClampToByte truncates it.
                    bptr[index] = ClampToByte((sumR) / q + v);
                    bptr[index - 1] = ClampToByte((sumG) / q + v);
                    bptr[index - 2] = ClampToByte(sumB / q + v);
                }
            }
            DisposeAll(bptr, tmpptr, tmp);
            return true;
        }

        ////////////////////////////////////////////////////////////////////////
        // 
        // 浮雕 灰白图
        // 
        ////////////////////////////////////////////////////////////////////////
        public static bool EmbossDiagonal(ref Bitmap b, bool g)
        {
            // The weights sum to 0, so flat areas come out at the offset 127 (mid gray). Only
            // differences along the diagonal move pixels away from it.
            int[,] m = new int[,] { { 2, 0, 0 }, { 0, -1, 0 }, { 0, 0, -1 } };
            // With g, the result is also converted to 8bpp gray. Because of &&, that conversion
            // only runs if the convolution succeeded.
            if (g) return Convolve(ref b, m, 1, 127) && ConvertToIndexedGray(ref b);
            return Convolve(ref b, m, 1, 127);
        }

        public static bool SharpenCenter(ref Bitmap b, bool g)
        {
            // The kernel is the pixel minus its lower-right neighbour (m[2, 2] is column +1, row
            // +1), so flat areas give 127 here too.
            int[,] m = new int[,] {  { 0,0 ,0 },
                                            {0 ,1 ,0 },
                                            { 0,0 ,-1 }  };
            if (g) return Convolve(ref b, m, 1, 127) && ConvertToIndexedGray(ref b);
            return Convolve(ref b, m, 1, 127);
        }

        public static bool EdgeDetect(ref Bitmap b, bool g)
        {
            // The weights 4, -1, -1 and -2 sum to 0, so uniform regions come out at 127 and only
            // changes toward the right and downward move a pixel away from it.
            int[,] m = new int[,] {  { 0,0 ,0 },
                                            {0 ,4 ,-1 },
                                            { 0,-1 ,-2 }  };
            if (g) return Convolve(ref b, m, 1, 127) && ConvertToIndexedGray(ref b);
            return Convolve(ref b, m, 1, 127);
        }

        ////////////////////////////////////////////////////////////////////////
        // 
        // 渐变色
        // 
        ////////////////////////////////////////////////////////////////////////
        public static bool ApplyGradientPalette(Bitmap b, Color a, Color c)
        {
            if (b.PixelFormat != PixelFormat.Format8bppIndexed) { return false; }
            byte aR = a.R;
            byte aG = a.G;
            byte aB = a.B;
            byte cR = c.R;
            byte cG = c.G;
            byte cB = c.B;
            ColorPalette cp = b.Palette;
            byte r, g, B;
            for (int i = 0; i < cp.Entries.Length; i++)
            {
                // Entry i is interpolated from colour a at i = 0 to colour c at i = 255. Integer
                // division truncates toward zero. With aR = 0 and cR = 255, entry 128 gets 128.
                // With aR = 255 and cR = 0, entry 1 gets 255 - 1 = 254.
                r = (byte)((aR) + ((cR - aR) * i / 255));
                g = (byte)((aG) + ((cG - aG) * i / 255));
                B = (byte)((aB) + ((cB - aB) * i / 255));
                ref Color cr = ref cp.Entries[i];
                cr = Color.FromArgb(r, g, B);
            }
            b.Palette = cp;
            return true;
        }

        /// <summary>
        /// Fromat24转Format8bppIndexed带渐变orzzz保证返回的位图是有效的。
        /// </summary>
        public static bool ConvertToGradient(ref Bitmap b, Color a, Color c)
        {
            if (b.PixelFormat != PixelFormat.Format24bppRgb) { return false; } // 保证返回图像可行
            int w = b.Width;
            int h = b.Height;

            // The gradient palette is installed before any pixels are written. Each pixel's
            // luminance then becomes its index, so dark pixels take colours near a and bright ones
            // colours near c.
            Bitmap re = new Bitmap(w, h, PixelFormat.Format8bppIndexed);
            if (!ApplyGradientPalette(re, a, c)) { re.Dispose(); return false; }

            PixelBuffer o = new PixelBuffer(b);
            GrayPixelReader p = new GrayPixelReader(re);
            int x, i, j;
            for (i = 0; i < h; i++)
            {
                for (j = 0; j < w; j++)
                {
                    x = o.RedIndex(j, i);
                    p[j, i] = (byte)(o[x] * 0.299 + o[x - 1] * 0.587 + o[x - 2] * 0.114);
                }
            }

            // As in ConvertToIndexedGray, the input is disposed and replaced through ref only on
            // success.
            DisposeAll(p, o, b);
            b = re;
            return true;
        }


        /// <summary>
        /// 均值滤波，彩色
        /// </summary>
        public static bool BoxBlur(ref Bitmap b, int v)
        {
            // v is the radius, limited to 1 to 10. The square kernel is n = 2v + 1 wide and filled
            // with ones, and the sum is divided by n², so v = 1 averages a 3×3 block with divisor
            // 9. Because Convolve substitutes the centre pixel's row or column for off-image
            // neighbours, pixels near the border average with more of their own row or column.
            if (v < 1 || v > 10) { return false; }
            int n = v * 2 + 1;
            int[,] d = new int[n, n];
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    d[i, j] = 1;
                }
            }
            return Convolve(ref b, d, n * n, 0);
        }

        ////////////////////////////////////////////////////////////////////////
        // 
        // 颜色数统计
        // 
        ////////////////////////////////////////////////////////////////////////
        public static int CountDistinctColors(Bitmap b)
        {
            // Returns -1 for formats other than 24bpp.
            if (b.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb) { return -1; }
            int w = b.Width;
            int h = b.Height;
            int n = w * h;
            int[] c = new int[n];

            int p = 0;
            int index, i, j;
            PixelBuffer pixels = new PixelBuffer(b);
            for (i = 0; i < h; i++)
            {
                for (j = 0; j < w; j++, p++)
                {
                    index = pixels.RedIndex(j, i);
                    // Packs each pixel into one int as R in bits 16 to 23, G in bits 8 to 15 and B
                    // in bits 0 to 7. Two pixels share a key only if their colours are equal.
                    c[p] = (pixels[index] << 8 | pixels[index - 1]) << 8 | pixels[index - 2];
                }
            }
            pixels.Dispose();
            Array.Sort(c);
            // After sorting, equal colours are adjacent. The count starts at 1 for the first
            // colour and grows at every change between neighbours, so the keys 5, 5, 9, 12, 12
            // give 3.
            int re = 1;
            for (int k = 1; k < n; k++)
            {
                if (c[k - 1] != c[k]) { re++; }
            }
            return re;
        }

        ////////////////////////////////////////////////////////////////////////
        // 
        // 饱和度
        // 
        ////////////////////////////////////////////////////////////////////////
        private static void SaturatePixel(ref byte R, ref byte G, ref byte B, params double[] points)
        {
            // Slots 4 to 6 are scratch space, reserved by the three zeros Saturate passes. All
            // three originals are saved before R is overwritten because the G and B formulas still
            // need the old R.
            points[4] = R;
            points[5] = G;
            points[6] = B;
            R = ClampToByte(points[4] * (points[0] + points[3]) + points[5] * points[1] + points[6] * points[2]);
            G = ClampToByte(points[4] * points[0] + points[5] * (points[1] + points[3]) + points[6] * points[2]);
            B = ClampToByte(points[4] * points[0] + points[5] * points[1] + points[6] * (points[2] + points[3]));

        }
        public static bool Saturate(ref Bitmap b, double v)
        {
            // v is a percentage change. With v = 0, r = 1 and x = y = z = 0, so SaturatePixel
            // returns each pixel unchanged. With v = -100, r = 0, so all three channels get the
            // same weighted sum and the pixel turns gray. Positive v pushes each channel away from
            // that sum.
            double r = 1 + (v / 100);
            double lr = 1 - r;
            double x = 0.3086 * lr;
            double y = 0.6094 * lr;
            double z = 0.0820 * lr;
            PixelOperation m = new PixelOperation(SaturatePixel);
            // The three trailing zeros reserve slots 4 to 6 of the array that SaturatePixel writes
            // into.
            return ApplyPixelOperation(ref b, m, x, y, z, r, 0, 0, 0);
        }

        ////////////////////////////////////////////////////////////////////////
        // 
        // 曝光
        // 
        ////////////////////////////////////////////////////////////////////////
        private static void TablePixel(ref byte R, ref byte G, ref byte B, params double[] v)
        {
            // v is the 256-entry table built by ApplyGamma, indexed by the old channel value.
            R = ClampToByte(v[R]);
            G = ClampToByte(v[G]);
            B = ClampToByte(v[B]);
        }
        public static bool ApplyGamma(ref Bitmap b, double v)
        {
            double[] x = new double[256];
            for (int i = 0; i < 256; i++)
            {
                // Each table entry is (i/255)^(1/v) × 255, rounded by adding 0.5 before the later
                // truncation and capped at 255. With v = 2, i = 64 gives about 127.75 + 0.5, which
                // is stored as 128. Values of v above 1 brighten the midtones and values below 1
                // darken them.
                x[i] = Math.Min(255, Math.Pow(i / 255d, 1 / v) * 255 + 0.5);
            }
            PixelOperation m = new PixelOperation(TablePixel);
            return ApplyPixelOperation(ref b, m, x);
        }

        ////////////////////////////////////////////////////////////////////////
        // 
        // 尺寸改变
        // 
        ////////////////////////////////////////////////////////////////////////

        public static Bitmap Resize(Bitmap b, float ratio, InterpolationMode cl)
        {
            int w = b.Width;
            int h = b.Height;
            // Sizes are truncated, so 101 pixels at ratio 0.5 gives 50. The pixel format follows
            // the source, except that an indexed one, which Graphics cannot draw on, gives 32-bit
            // ARGB.
            PixelFormat pf = (b.PixelFormat & PixelFormat.Indexed) != 0 ? PixelFormat.Format32bppArgb : b.PixelFormat;
            Bitmap re = new Bitmap((int)(w * ratio), (int)(h * ratio), pf);
            Graphics t = Graphics.FromImage(re);
            t.InterpolationMode = cl;
            // Drawing into a rectangle of the scaled size makes Graphics resample the source with
            // the interpolation mode cl. The float size can be a fraction of a pixel larger than
            // the truncated bitmap, so that part is cut off.
            t.DrawImage(b, new RectangleF(0, 0, (w * ratio), (h * ratio)));
            t.Dispose();

            return re;
        }



        ////////////////////////////////////////////////////////////////////////
        // 
        // 中位值滤波
        // 
        ////////////////////////////////////////////////////////////////////////

        public static bool MedianFilter(ref Bitmap b, int va)
        {
            // Replaces each channel by the average of the values in its most common 16-level band
            // within a window of radius va. For example, red values 10, 12 and 200 fall in bands
            // 0, 0 and 12, band 0 wins, and the result is (10 + 12) / 2 = 11.
            if (b.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb) { return false; }
            int w = b.Width;
            int h = b.Height;
            int[] R = new int[16];
            int[] G = new int[16];
            int[] B = new int[16];
            // Neighbours come from the clone, so filtered pixels already written in b don't affect
            // later windows.
            Bitmap tmp = (Bitmap)b.Clone();
            PixelBuffer tmpptr = new PixelBuffer(tmp);
            PixelBuffer bptr = new PixelBuffer(b);
            int i, tx, ty, S, MB, MG, MR;
            int SG, SB, TB, TG, TR;

            for (int row = 0; row < h; row++)
            {
                for (int col = 0; col < w; col++)
                {
                    MB = MG = MR = -1;
                    S = TB = TG = TR = 0;
                    for (i = 0; i <= 15; i++)
                    {
                        R[i] = G[i] = B[i] = 0;
                    }
                    for (ty = row - va; ty <= row + va; ty++)
                    {
                        for (tx = col - va; tx <= col + va; tx++)
                        {
                            if (ty < 0 || ty > h - 1 || tx < 0 || tx > w - 1) { continue; }
                            tmpptr.SelectPixel(tx, ty);
                            // Shifting by 4 sorts each value into one of 16 bands of 16 levels:
                            // 0–15 is band 0, and so on up to 240–255 in band 15.
                            R[tmpptr.Red >> 4]++;
                            G[tmpptr.Green >> 4]++;
                            B[tmpptr.Blue >> 4]++;
                        }
                    }
                    for (i = 0; i <= 15; i++)
                    {
                        // The strict < keeps the lowest band when two bands have the same count.
                        if (MR < R[i]) { MR = R[i]; TR = i; }
                        if (MG < G[i]) { MG = G[i]; TG = i; }
                        if (MB < B[i]) { MB = B[i]; TB = i; }
                    }

                    // 精确度提升
                    S = SG = SB = MB = MG = MR = 0;
                    // The second pass averages only the values in the winning band. MR, MG and MB
                    // are reset and reused as sums, and S, SG and SB count the values in each. The
                    // window always includes the pixel itself, so each winning band has at least
                    // one member when va is zero or more.
                    for (ty = row - va; ty <= row + va; ty++)
                    {
                        for (tx = col - va; tx <= col + va; tx++)
                        {
                            if (ty < 0 || ty > h - 1 || tx < 0 || tx > w - 1) { continue; }
                            tmpptr.SelectPixel(tx, ty);
                            if (tmpptr.Red >> 4 == TR)
                            {
                                MR += tmpptr.Red;
                                S++;
                            }
                            if (tmpptr.Green >> 4 == TG)
                            {
                                MG += tmpptr.Green;
                                SG++;
                            }
                            if (tmpptr.Blue >> 4 == TB)
                            {
                                MB += tmpptr.Blue;
                                SB++;
                            }
                        }
                    }
                    bptr.SelectPixel(col, row);
                    bptr.Red = (byte)(MR / S);
                    bptr.Green = (byte)(MG / SG);
                    bptr.Blue = (byte)(MB / SB);
                }
            }
            DisposeAll(bptr, tmpptr, tmp);
            return true;
        }


        ////////////////////////////////////////////////////////////////////////
        // 
        // 旋转
        // 
        ////////////////////////////////////////////////////////////////////////

        public static Bitmap RotateWithBackground(Bitmap b, float v, Color c)
        {
            // A one-pixel border of colour c is added around the source before rotating. The
            // interpolated outer edge of the rotated image therefore blends with the background
            // instead of stopping at a hard edge.
            int w = b.Width + 2;
            int h = b.Height + 2;
            PixelFormat pf;
            // Transparent background forces 32-bit ARGB so the corners can stay transparent, and
            // so does an indexed source, which Graphics cannot draw on.
            if (c == Color.Transparent || (b.PixelFormat & PixelFormat.Indexed) != 0) { pf = PixelFormat.Format32bppArgb; }
            else { pf = b.PixelFormat; }
            Bitmap tmp = new Bitmap(w, h, pf);
            Graphics g = Graphics.FromImage(tmp);
            g.Clear(c);
            g.DrawImageUnscaled(b, 1, 1);
            g.Dispose();
            GraphicsPath gp = new GraphicsPath();
            gp.AddRectangle(new RectangleF(0, 0, w, h));
            Matrix mx = new Matrix();
            mx.Rotate(v);
            // GetBounds with the rotation gives the box that encloses the rotated rectangle. For
            // example, a 90° turn of a 12×8 padded image gives 8×12. The size is truncated to
            // whole pixels.
            RectangleF rf = gp.GetBounds(mx);

            Bitmap re = new Bitmap((int)rf.Width, (int)rf.Height, pf);

            g = Graphics.FromImage(re);
            g.Clear(c);
            // The transforms apply in reverse order of declaration: the image is rotated about the
            // origin first and then shifted by -X, -Y, so the rotated box's top-left lands at (0,
            // 0).
            g.TranslateTransform(-rf.X, -rf.Y);
            g.RotateTransform(v);
            g.InterpolationMode = InterpolationMode.HighQualityBilinear;
            g.DrawImageUnscaled(tmp, 0, 0);
            g.Dispose();
            tmp.Dispose();
            DisposeAll(gp, mx);
            return re;
        }

        ////////////////////////////////////////////////////////////////////////
        // 
        // 灰度直方图
        // 
        ////////////////////////////////////////////////////////////////////////

        public static bool RenderIndexedHistogram(Bitmap b, out Bitmap g)
        {
            // Counts 8bpp pixel indices rather than colours, so the histogram follows the palette
            // order. The chart uses the same scaling and axes as RenderGrayHistogram, but is 20
            // pixels taller and has its y axis at x = 8.
            if (b.PixelFormat != PixelFormat.Format8bppIndexed) { g = null; return false; }
            int w = b.Width;
            int h = b.Height;
            int[] hist = new int[256];

            GrayPixelReader p = new GrayPixelReader(b);
            int y, x;
            for (y = 0; y < h; y++)
            {
                for (x = 0; x < w; x++)
                {
                    hist[p[x, y]]++;
                }
            }
            p.Dispose();
            int mx = -1;
            int i;
            for (i = 0; i < 256; i++)
            {
                if (hist[i] > mx)
                {
                    mx = hist[i];
                }
            }
            for (i = 0; i < 256; i++)
            {
                // As in the colour histogram, long prevents overflow, and the tallest bin becomes
                // 140 pixels.
                hist[i] = (int)((long)hist[i] * 140 / mx);
            }
            g = new Bitmap(275, 180, PixelFormat.Format24bppRgb);
            Graphics t = Graphics.FromImage(g);
            t.Clear(Color.AntiqueWhite);

            Pen pn = new Pen(Color.Gray, 1);
            for (i = 0; i < 256; i++)
            {
                t.DrawLine(pn, 10 + i, 150, 10 + i, 150 - hist[i]);
            }

            pn.Color = Color.Black;
            t.DrawLine(pn, 8, 150, 8, 10);
            for (i = 0; i <= 20; i++)
            {
                if (i % 2 == 0) t.DrawLine(pn, 8, 150 - 7 * i, 4, 150 - 7 * i);
                else t.DrawLine(pn, 8, 150 - 7 * i, 6, 150 - 7 * i);
            }
            t.DrawLine(pn, 10, 150, 265, 150);
            for (i = 0; i <= 51; i++)
            {
                if (i % 2 == 0) t.DrawLine(pn, 10 + 5 * i, 150, 10 + 5 * i, 154);
                else t.DrawLine(pn, 10 + 5 * i, 150, 10 + 5 * i, 152);
            }
            ColorPalette cp = b.Palette;
            // The strip from y 158 to 175 shows the colour of each palette index under its bar. It
            // reads entries 0 to 255, one per histogram column.
            for (i = 0; i < 256; i++)
            {
                pn.Color = cp.Entries[i];
                t.DrawLine(pn, 10 + i, 175, 10 + i, 158);
            }
            t.Dispose();
            pn.Dispose();
            return true;
        }




        public static bool GaussianBlur(ref Bitmap b, int va)
        {
            if (b.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb) { return false; }
            // va is the standard deviation sigma, limited to 1 to 30. The kernel radius is 3 ×
            // sigma, and Gauss[i] is the weight at distance i. For va = 1 the weights are 1,
            // 0.607, 0.135 and 0.011.
            if (va < 1 | va > 30) { return false; }
            int w = b.Width;
            int h = b.Height;
            int size = va * 3;
            double[] Gauss = new double[size + 1];

            int i;
            for (i = 0; i <= size; i++)
            {
                // 在这里取消了1/(根号2pi*sigma)项
                Gauss[i] = Math.Exp(-(i * i / (2.0 * (va * va))));
            }
            // 小对大
            double sr, sg, sb, sp;
            int x;
            // The blur runs in two passes. The first runs horizontally, reading b and writing into
            // the clone. The second runs vertically, reading the clone and writing back into b.
            // The clone starts as a copy so it has the same size and format as b.
            Bitmap tmp = (Bitmap)b.Clone();
            PixelBuffer tmpptr = new PixelBuffer(tmp);
            PixelBuffer bptr = new PixelBuffer(b);
            int r, row, col;
            for (row = 0; row < h; row++)
            {
                for (col = 0; col < w; col++)
                {
                    double p = 0;
                    sb = sp = sg = sr = p;
                    for (r = col - size; r <= col + size; r++)
                    {
                        // Off-image neighbours are skipped, and p sums only the weights actually
                        // used. Dividing by p keeps the average correct near the borders.
                        if (r < 0 | r > w - 1) { continue; }
                        x = bptr.RedIndex(r, row);
                        sp = Gauss[Math.Abs(r - col)];
                        sr += bptr[x] * sp;
                        sg += bptr[x - 1] * sp;
                        sb += bptr[x - 2] * sp;
                        p += sp;
                    }
                    x = tmpptr.RedIndex(col, row);
                    tmpptr[x] = ClampToByte(sr / p);
                    tmpptr[x - 1] = ClampToByte(sg / p);
                    tmpptr[x - 2] = ClampToByte(sb / p);
                }
            }

            for (row = 0; row < h; row++)
            {
                for (col = 0; col < w; col++)
                {
                    double o = 0;
                    sb = sp = sg = sr = o;
                    for (r = row - size; r <= row + size; r++)
                    {
                        // Uses the same border handling as the horizontal pass, applied along the
                        // column. o sums the weights actually used.
                        if (r < 0 | r > h - 1) { continue; }
                        x = tmpptr.RedIndex(col, r);
                        sp = Gauss[Math.Abs(r - row)];
                        sr += tmpptr[x] * sp;
                        sg += tmpptr[x - 1] * sp;
                        sb += tmpptr[x - 2] * sp;
                        o += sp;
                    }
                    x = bptr.RedIndex(col, row);
                    bptr[x] = ClampToByte(sr / o);
                    bptr[x - 1] = ClampToByte(sg / o);
                    bptr[x - 2] = ClampToByte(sb / o);
                }
            }
            // The clone is only a work buffer. It is disposed here, leaving the blurred result in
            // b.
            DisposeAll(bptr, tmpptr, tmp);
            return true;
        }
    }
}
