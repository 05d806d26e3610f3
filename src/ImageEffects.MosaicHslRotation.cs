/*
 * Applies in-place effects to Bitmaps: gray auto-levelling, Laplacian sharpening and edge
 * detection, cell-based mosaic patterns, a median filter, an RGB histogram chart, HSL-based hue
 * and lightness shifts, and rotation with a choice of resampling kernels. Most effects take the
 * bitmap by ref, return false when its pixel format or parameter range is not the one they handle,
 * open a PixelBuffer over it and walk the pixels row by row. The direct-index loops read red at
 * RedIndex and take green and blue one and two bytes below it. Effects that need an untouched
 * source (unsharp, edge overlay, median, rotation) read from a copy while writing the original.
 * Hue and lightness changes wrap a per-pixel RGB→HSL→RGB routine in a PixelOperation delegate and
 * hand it to ApplyPixelOperation.
 */
using System;
using System.Collections.Generic;using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;


using System.Drawing.Drawing2D;//SmoothingModeに使うため。

 
namespace ToBlog{
    //画像エフェクトのクラスです
    public static partial class ImageEffects
    {
        //filterクラスの中身
        #region static public メソッド

  
        
        //ここからイメージの作成
        /// <summary>
        /// Auto Levelling。引数saturationPercent には、飽和画素数%を指定できる(デフォルト1.5%)。
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public static bool StretchGrayContrast(ref Bitmap b, params double[] saturationPercent)
        {
            // Only 8-bit indexed images are stretched, because the histogram below indexes a
            // 256-entry table directly with each pixel value read through GrayPixelReader.
            if (b.PixelFormat != PixelFormat.Format8bppIndexed)
                return false;

            int Width = b.Width; int Height = b.Height;
            // ss is a blend factor between the measured range aa and the full 255 range. At 1.0
            // the target width cc is exactly 255, so the chosen band is stretched over the whole
            // scale.
            double ss = 1.0;
            // st is the pixel count allowed to saturate at each end. With the default 1.5%, a
            // 100×100 image gives st = 150, so the dark cut is the first level where more than 150
            // pixels lie at or below it.
            int st = (int)(Width * Height * 1.5 / 100.0);
            if (saturationPercent.Length != 0)
                st = (int)(Width * Height * saturationPercent[0] / 100.0);

            // dt first holds the pixel count per gray level and is later reused as the old→new
            // level lookup table.
            int[] dt = new int[256];
            var p32 = new GrayPixelReader(b);

            int i, j;
            for (i = 0; i < Height; i++)
                for (j = 0; j < Width; j++)
                    dt[p32[j, i]]++;

            int k, sum = 0;
            // Accumulates counts from the dark end. On the first level where the total exceeds st,
            // sum is overwritten with that level index, so after the loop sum holds the low cut
            // level rather than a count.
            for (k = 0; k < 256; k++)
            {
                sum += dt[k];
                if (sum > st)
                {
                    sum = k;
                    break;
                }
            }

            int sum1 = 0;
            // Same scan from the bright end; sum1 ends up holding the high cut level.
            for (k = 255; k >= 0; k--)
            {
                sum1 += dt[k];
                if (sum1 > st)
                {
                    sum1 = k;
                    break;
                }
            }

            // aa is the width of the kept band, inclusive of both ends. For a low cut of 10 and a
            // high cut of 245, aa = 236, cc = 255 and the gain rr ≈ 1.08.
            double aa = sum1 - sum + 1;
            double cc = aa + ss * (255 - aa);
            double rr = cc / aa;

            // Builds the mapping once per level: new = gain × (old − low cut), passed through
            // ClampToByte. With the numbers above, level 10 maps to 0, level 128 to about 127, and
            // level 245 to about 253.
            for (i = 0; i < 256; i++) dt[i] = ClampToByte(rr * (i - sum));
            // Second pass rewrites every pixel through the table, so the per-pixel cost is a
            // single lookup.
            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                    p32[x, y] = (byte)dt[p32[x, y]];
            // The reader is disposed only after both passes, because the same accessor is used for
            // counting and rewriting.
            p32.Dispose();
            return true;
        }



        //Laplacianオプションを加味したシャープネス
        /// <summary>
        /// // Laplacianオプションを加味したシャープネス
        ///引数がtrueの場合は、さらにグレースケールに変換する
        /// </summary>
        /// <param name="b"></param>
        /// <param name="toGray"></param>
        /// <returns></returns>
        public static bool Sharpen(ref Bitmap b, bool toGray)
        {
            // The 4-neighbour Laplacian weights sum to zero, so flat areas give no response. The
            // 127 passed to Convolve is the neutral level that SharpenByAmount later subtracts
            // back out.
            int[,] dt = { { 0, -1, 0 }, { -1, 4, -1 }, { 0, -1, 0 } };

            // With toGray, the && means ConvertToIndexedGray runs only when Convolve reports
            // success. Sharpen itself checks no pixel format and relies on Convolve's result.
            if (toGray)
                return Convolve(ref b, dt, 1.0, 127) && ConvertToIndexedGray(ref b);
            else
                return Convolve(ref b, dt, 1.0, 127);
        }




        //=======自作のアンシャープマスキングの実装
        /// <summary>
        /// Laplacianを使って実質のアンシャープマスキング(ぼかして差分を加味する方式では無い)
        ///　アンシャープマスキング
        /// </summary>
        /// <param name="b"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        public static bool SharpenByAmount(ref Bitmap b, int amount)
        {
            // Only 24-bit RGB is handled, since the loop below addresses three bytes per pixel
            // relative to RedIndex.
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
                return false;

            int Width = b.Width; int Height = b.Height;
            // The Laplacian is computed on a copy so the original values remain available to add
            // the response onto. Sharpen's return value is not checked.
            Bitmap dsttmp = (Bitmap)b.Clone();

            Sharpen(ref dsttmp, false);
            // amount is a percentage. For example, 50 scales the edge response by 0.5.
            double sharpRate = amount / 100.0;
            int i, index1, index2;
            var sptr = new PixelBuffer(b);
            var dptr = new PixelBuffer(dsttmp);
            for (i = 0; i < Height; i++)
            {
                for (int j = 0; j < Width; j++)
                {
                    index1 = sptr.RedIndex(j, i);
                    index2 = dptr.RedIndex(j, i);

                    // Adds the signed response (value − 127) × rate to each channel. With an
                    // original of 100, a response of 147 and amount 50, the result is 100 + 20 ×
                    // 0.5 = 110. Red sits at index1, green at index1 − 1 and blue at index1 − 2.
                    sptr[index1] = ClampToByte(sptr[index1] + (dptr[index2] - 127) * sharpRate);          //R
                    sptr[index1 - 1] = ClampToByte(sptr[index1 - 1] + (dptr[index2 - 1] - 127) * sharpRate);    //G
                    sptr[index1 - 2] = ClampToByte(sptr[index1 - 2] + (dptr[index2 - 2] - 127) * sharpRate);    //B
                }
            }
            // The buffers are disposed before the copy bitmap they were opened on.
            dptr.Dispose();
            dsttmp.Dispose();
            sptr.Dispose();
            return true;
        }
        //=======自作のアンシャープマスキングの実装(終わり)





        /// <summary>
        /// // 指定されたステップ数のベタ画像フィルタ(割とすごい)
        /// </summary>
        /// <param name="b"></param>
        /// <param name="step"></param>
        /// <returns></returns>
        public static bool Pixelate(ref Bitmap b, int step)
        {
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
                return false;
            // step must be between 2 and 30. The non-short-circuit | evaluates both comparisons,
            // which makes no difference here.
            if (step < 2 | step > 30)
                return false;

            int Width = b.Width;
            int Height = b.Height;

            int k, index;
            int y;
            int x; PixelBuffer sptr = new PixelBuffer(b);

            // Walks the image in step×step cells from the top-left. Cells on the right and bottom
            // edges can be partial; for example, a width of 10 with step 4 gives cells at columns
            // 0, 4 and 8, and the last cell is 2 pixels wide.
            for (y = 0; y < Height; y += step)
                for (x = 0; x < Width; x += step)
                {
                    // Resets all three channel sums and the pixel counter k to zero for each cell.
                    int blue = 0; int green = blue; int red = blue; k = blue;

                    for (int m = y; m < y + step; m++)
                        for (int n = x; n < x + step; n++)
                        {
                            // Skips positions past the image edge, so partial cells average only
                            // their real pixels.
                            if (m > Height - 1 | n > Width - 1) continue;
                            k++;
                            index = sptr.RedIndex(n, m);
                            red += sptr[index];             //R
                            green += sptr[index - 1];         //G
                            blue += sptr[index - 2];         //B
                        }

                    // k is at least 1 because every cell origin lies inside the image, so this
                    // division never divides by zero. Integer division truncates the average.
                    red /= k;
                    green /= k;
                    blue /= k;
                    // Second pass paints the whole cell (clipped the same way) with the averaged
                    // colour.
                    for (int m = y; m < y + step; m++)
                        for (int n = x; n < x + step; n++)
                        {
                            if (m > Height - 1 | n > Width - 1) continue;
                            index = sptr.RedIndex(n, m);
                            sptr[index] = (byte)red;
                            sptr[index - 1] = (byte)green;
                            sptr[index - 2] = (byte)blue;
                        }
                }
            sptr.Dispose();
            return true;
        }

        /// <summary>
        /// // 指定されたステップ数のスクエアフィルタ(割とすごい)
        /// </summary>
        /// <param name="b"></param>
        /// <param name="step"></param>
        /// <returns></returns>
        public static bool HalftoneDots(ref Bitmap b, int step)
        {
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
                return false;
            // Same 2..30 step range as the other cell filters.
            if (step < 2 | step > 30)
                return false;

            int Width = b.Width;
            int Height = b.Height;

            int k, index;
            int i, j, m, n;


            // u and v are the number of cell columns and rows plus one, enough to hold each cell's
            // average colour. The masks are indexed [column q, row p].
            int u = Width / step + 1;
            int v = Height / step + 1;
            var maskR = new byte[u, v];
            var maskG = new byte[u, v];
            var maskB = new byte[u, v];

            int p = 0, q;
            byte rr, gg, bb;

            PixelBuffer sptr = new PixelBuffer(b);
            // First pass: average each cell, record the average in the masks, and fill the cell
            // with a lower-contrast version of it as the background behind the dot.
            for (i = 0; i < Height; i += step)
            {
                q = 0;
                for (j = 0; j < Width; j += step)
                {
                    int blue = 0; int green = blue; int red = blue; k = blue;

                    for (m = i; m < i + step; m++)
                        for (n = j; n < j + step; n++)
                        {
                            if (m > Height - 1 | n > Width - 1) continue;
                            k++;
                            index = sptr.RedIndex(n, m);
                            red += sptr[index];             //R
                            green += sptr[index - 1];         //G
                            blue += sptr[index - 2];         //B
                        }

                    red /= k;
                    green /= k;
                    blue /= k;

                    maskR[q, p] = (byte)red;
                    maskG[q, p] = (byte)green;
                    maskB[q, p] = (byte)blue;


                    // Bright channels are scaled down and dark channels up, so the cell background
                    // moves toward mid-gray. For example, 200 becomes 160 and 100 becomes 120. The
                    // largest result, 127 × 1.2 ≈ 152, still fits a byte.
                    if (red > 127)
                        rr = (byte)(red * 0.8);
                    else
                        rr = (byte)(red * 1.2);

                    if (green > 127)
                        gg = (byte)(green * 0.8);
                    else
                        gg = (byte)(green * 1.2);

                    if (blue > 127)
                        bb = (byte)(blue * 0.8);
                    else
                        bb = (byte)(blue * 1.2);

                    for (m = i; m < i + step; m++)
                        for (n = j; n < j + step; n++)
                        {
                            if (m > Height - 1 | n > Width - 1) continue;

                            index = sptr.RedIndex(n, m);
                            sptr[index] = rr;
                            sptr[index - 1] = gg;
                            sptr[index - 2] = bb;
                        }

                    // q counts cells across the row and p counts rows, matching the mask indices
                    // filled above.
                    q++;
                }
                p++;
            }
            // The pixel buffer must be released before Graphics.FromImage draws on the same
            // bitmap.
            sptr.Dispose();

            


            // One brush and one rectangle are reused for every dot, with only the colour and
            // position changed per cell.
            System.Drawing.SolidBrush bc = new System.Drawing.SolidBrush(Color.Black);
            Rectangle ra = new Rectangle(0, 0, step, step);
            Graphics gp = Graphics.FromImage(b);
            //このままだと四角いままなので、円に描画する。
            //Bitmapに描画するときは、Graphicsを使用する。
            //円を大量に描画するので、AntiaAliasをかけてスムーズにしておく。
            gp.SmoothingMode = SmoothingMode.AntiAlias;


            // Second pass retraces the same cell grid so that q and p line up with the masks
            // written in the first pass.
            p = 0;

            for (i = 0; i < Height; i += step)
            {
                q = 0;

                for (j = 0; j < Width; j += step)
                {
                    // Each dot takes the cell's unmodified average colour, so it stands out
                    // against the contrast-reduced background.
                    bc.Color = Color.FromArgb(maskR[q, p], maskG[q, p], maskB[q, p]);
                    //offset
                    ra.X = j;
                    // The ellipse is inscribed in the step×step cell. On partial edge cells it
                    // extends past the bitmap and is clipped by GDI+.
                    ra.Y = i;
                    //描画を行う。
                    gp.FillEllipse(bc, ra);
                    q++;

                }
                p++;
            }
            // The Graphics object and brush are disposed after all dots are drawn.
            gp.Dispose();
            bc.Dispose();
            return true;
        }





        /// <summary>
        /// // 指定されたステップ数のトライアングルフィルタ(割とすごい)
        /// </summary>
        /// <param name="b"></param>
        /// <param name="step"></param>
        /// <returns></returns>
        public static bool TrianglePattern(ref Bitmap b, int step)
        {
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
                return false;
            // Same 2..30 step range as the other cell filters.
            if (step < 2 | step > 30)
                return false;

            int Width = b.Width;
            int Height = b.Height;

            int k, index;
            int i, j, m, n;


            // The mask sizing and [column, row] indexing match HalftoneDots.
            int u = Width / step + 1;
            int v = Height / step + 1;
            var maskR = new byte[u, v];
            var maskG = new byte[u, v];
            var maskB = new byte[u, v];
            int p = 0, q;
            byte rr, gg, bb;
            PixelBuffer sptr = new PixelBuffer(b);

            for (i = 0; i < Height; i += step)
            {
                q = 0;
                for (j = 0; j < Width; j += step)
                {
                    int blue = 0; int green = blue; int red = blue; k = blue;

                    for (m = i; m < i + step; m++)
                        for (n = j; n < j + step; n++)
                        {
                            if (m > Height - 1 | n > Width - 1) continue;
                            k++;
                            index = sptr.RedIndex(n, m);
                            red += sptr[index];             //R
                            green += sptr[index - 1];         //G
                            blue += sptr[index - 2];         //B
                        }

                    // Truncated integer averages over the in-bounds pixels of the cell; k ≥ 1 as
                    // in Pixelate.
                    red /= k;
                    green /= k;
                    blue /= k;

                    maskR[q, p] = (byte)red;
                    maskG[q, p] = (byte)green;
                    maskB[q, p] = (byte)blue;

                    rr = (byte)red;
                    gg = (byte)green;
                    bb = (byte)blue;
                    // Mid-range channels (16..229) are darkened by 15 for the cell background.
                    // Values of 15 or less, or 230 or more, are left unchanged so the subtraction
                    // cannot wrap the byte.
                    if (red < 230 & red > 15) rr = (byte)(red - 15);
                    if (green < 230 & green > 15) gg = (byte)(green - 15);
                    if (blue < 230 & blue > 15) bb = (byte)(blue - 15);



                    for (m = i; m < i + step; m++)
                        for (n = j; n < j + step; n++)
                        {
                            if (m > Height - 1 | n > Width - 1) continue;
                            index = sptr.RedIndex(n, m);
                            sptr[index] = rr;
                            sptr[index - 1] = gg;
                            sptr[index - 2] = bb;
                        }
                    q++;
                }
                p++;

            }
            // The buffer is released before GDI+ draws triangles on the bitmap.
            sptr.Dispose();




            System.Drawing.SolidBrush bc = new System.Drawing.SolidBrush(Color.Black);
            // pt is reused for every triangle; only its coordinates are updated per cell.
            Point[] pt = new Point[3];
            Graphics gp = Graphics.FromImage(b);
            //このままだと四角いままなので、三角に描画する。
            //Bitmapに描画するときは、Graphicsを使用する。
            //三角を大量に描画するので、AntiaAliasをかけてスムーズにしておく。
            gp.SmoothingMode = SmoothingMode.AntiAlias;


            p = 0;

            for (i = 0; i < Height; i += step)
            {
                q = 0;
                for (j = 0; j < Width; j += step)
                {
                    // Reloads the cell's true average, not the darkened background value.
                    rr = maskR[q, p];
                    gg = maskG[q, p];
                    bb = maskB[q, p];

                    // Mid-range channels are brightened by 15 in the triangle, mirroring the −15
                    // on the background. For example, an average of 100 gives a background of 85
                    // and a triangle of 115, a 30-level step between the two halves.
                    if (rr < 230 & rr > 15)
                        rr = (byte)(rr + 15);
                    if (gg < 230 & gg > 15)
                        gg = (byte)(gg + 15);
                    if (bb < 230 & bb > 15)
                        bb = (byte)(bb + 15);

                    bc.Color = Color.FromArgb(rr, gg, bb);
                    // The triangle covers the upper-left half of the cell: top-left, top-right and
                    // bottom-left corners. The diagonal runs from top-right to bottom-left.
                    pt[0].X = j; pt[0].Y = i;
                    pt[1].X = j + step; pt[1].Y = i;
                    pt[2].X = j; pt[2].Y = i + step;
                    gp.FillPolygon(bc, pt);
                    q++;
                }
                p++;
            }
            gp.Dispose();
            bc.Dispose();
            return true;
        }




        /// <summary>
        /// HLSからRGBを求める
        /// </summary>
        public static void HslToRgb(int r, int g, int b, out byte red1, out byte green1, out byte blue1)
        {
            // Inputs are hue in degrees (0..360), saturation 0..255 in g and lightness 0..255 in
            // b, the same scales RgbToHsl outputs. r is reused afterwards as a scratch hue offset.
            int h = r;
            const double maxLevel = 255.0;

            double aa = g / maxLevel;
            double cc = b / maxLevel;

            double dd, abs, l, s;

            // Zero saturation means gray: all three channels take the lightness value directly.
            if (g == 0)
                l = s = abs = dd = cc;
            else
            {
                // l and s are the upper and lower channel levels of the HLS model. For lightness
                // cc, l is cc(1 + sat) when cc ≤ 0.5, otherwise cc + sat − cc·sat, and s = 2cc −
                // l.
                if (cc <= 0.5)
                    l = cc * (1 + aa);
                else
                    l = cc * (1 - aa) + aa;

                s = 2 * cc - l;
                r = h + 120;
                if (r >= 360) r -= 360;
                // Red uses hue + 120°. Within 0..60 it ramps from s up to l, from 60 to 180 it
                // holds l, from 180 to 240 it ramps back down, and beyond that it stays at s. For
                // hue 0, full saturation and lightness 128: l = 1, s ≈ 0.004, red's offset hue is
                // 120, so red = l → 255.
                if (r < 60)
                    abs = s + (l - s) * r / 60;

                else if (r < 180) abs = l;
                else if (r < 240) abs = s + (l - s) * (240 - r) / 60; else abs = s; r = h;

                // The r = h at the end of the previous line runs after the whole red chain,
                // whichever branch was taken, so green is evaluated at the unshifted hue.
                if (r < 60)
                    dd = s + (l - s) * r / 60;

                else if (r < 180)
                    dd = l;

                else if (r < 240)
                    dd = s + (l - s) * (240 - r) / 60;

                else
                    dd = s;



                //色相Hを求める

                r = h - 120;
                // Blue uses hue − 120°, wrapped into 0..359. In the worked example this gives 240,
                // so blue = s → about 1.
                if (r < 0) r += 360;

                if (r < 60)
                    cc = s + (l - s) * r / 60;

                else if (r < 180)
                    cc = l;

                else if (r < 240)
                    cc = s + (l - s) * (240 - r) / 60;

                else
                    cc = s;

            }


            // The byte casts truncate toward zero. Channels come out in 0..255 because l and s
            // stay within 0..1 for inputs in range.
            red1 = (byte)(abs * maxLevel);
            green1 = (byte)(dd * maxLevel);
            blue1 = (byte)(cc * maxLevel);
        }



        /// <summary>
        /// RGBからHLSを求める
        /// </summary>
        public static void RgbToHsl(byte red1, byte green1, byte blue1, out int red2, out int green2, out int blue2)
        {
            // Scales each channel to 0..1 before finding the extremes.
            double rr = red1 / 255.0; double gg = green1 / 255.0; double bb = blue1 / 255.0;
            double ma, mn; double hue, dif, num;

            ma = Math.Max(Math.Max(rr, gg), bb);
            mn = Math.Min(Math.Min(rr, gg), bb);
            // num is the lightness, the midpoint of the largest and smallest channel.
            num = (ma + mn) / 2;
            // Near-equal extremes are treated as gray: hue and saturation become 0, which also
            // avoids dividing by ma − mn below.
            if ((ma - mn) < 0.000001)//ほとんど等しい場合
                hue = dif = 0;
            else//等しくない
            {
                // Saturation uses the range divided by ma + mn for lighter-half-or-below, and by 2
                // − ma − mn for brighter colours, so it stays within 0..1.
                if (num <= 0.5)
                    dif = (ma - mn) / (ma + mn);
                else
                    dif = (ma - mn) / (2 - ma - mn);

                // rn, gn and bn measure each channel's distance from the maximum relative to the
                // range. The dominant channel picks a 0/2/4 sector base and the other two set the
                // position within it.
                double rn = (ma - rr) / (ma - mn);
                double gn = (ma - gg) / (ma - mn);
                double bn = (ma - bb) / (ma - mn);
                if (ma == rr) hue = bn - gn; //色相
                else if (ma == gg) hue = 2 + rn - bn;
                else hue = 4 + gn - rn;
                //0～60で正規化
                hue = 60 * hue;
                // Negative hues (red dominant with blue above green) are wrapped into 0..360. Pure
                // red (255,0,0) gives hue 0, saturation 255 and lightness 127.
                if (hue < 0.0) hue += 360.0;
            }
            // Every output is truncated by the int casts: hue in degrees, saturation and lightness
            // scaled to 0..255.
            red2 = (int)hue; green2 = (int)(dif * 255); blue2 = (int)(num * 255);//0～360と0～255で出力
        }




















        /// <summary>
        /// ヒストグラム
        /// </summary>
        /// <param name="b"></param>
        /// <param name="histogramImage"></param>
        /// <returns></returns>
        public static bool DrawHistogram(Bitmap b, out Bitmap histogramImage)
        {
            // Only 24-bit RGB is accepted; on rejection the out image is set to null so the caller
            // always receives a defined value.
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                histogramImage = null;
                return false;
            }
            int Width = b.Width; int Height = b.Height;
            // y counts luminance and dr, dg, db count each channel, one bin per 0..255 value.
            int[] y = new int[256];
            int[] dr = new int[256];
            int[] dg = new int[256];
            int[] db = new int[256];

            int i, index, z;
            var sptr = new PixelBuffer(b);
            int j, k;
            for (j = 0; j < Height; j++)
                for (k = 0; k < Width; k++)
                {
                    index = sptr.RedIndex(k, j);         //画素位置の取得 
                    dr[sptr[index]]++;
                    dg[sptr[index - 1]]++;
                    db[sptr[index - 2]]++;

                    //輝度値の算出 (NTSC)
                    z = (int)(sptr[index] * 0.299 + sptr[index - 1] * 0.587 + sptr[index - 2] * 0.114);
                    // The NTSC weights sum to 1, so z stays within 0..255 and is a valid bin
                    // index.
                    y[z]++;
                }
            sptr.Dispose();
            // One shared maximum across all four histograms puts every curve on the same vertical
            // scale, with the tallest bin reaching the top.
            int max = -1;
            for (i = 0; i < 256; i++)
            {
                if (dr[i] > max)
                    max = dr[i];
                if (dg[i] > max)
                    max = dg[i];
                if (db[i] > max)
                    max = db[i];
                if (y[i] > max)
                    max = y[i];
            }
            PointF[] p = new PointF[256];
            // The fixed 275×160 canvas leaves room for 256 x-positions starting at 10 plus the
            // axes.
            histogramImage = new Bitmap(275, 160, PixelFormat.Format24bppRgb);

            //Bitmapを描画したい時は、Graphicsが必要。
            Graphics gp = Graphics.FromImage(histogramImage);
            //最初からスクエアはスムーズにしたいので、ここで設定しておく。
            gp.SmoothingMode = SmoothingMode.AntiAlias;



            // Clears the canvas to the background colour before any curve is drawn.
            gp.Clear(Color.AntiqueWhite);

            //描画線の色指定
            Pen pen = new Pen(Color.Red, 1.5f);

            for (i = 0; i < 256; i++)
            {
                //頻度を格納したdataをグラフの高さに合わせて適当（？）に調整する。
                p[i].X = 10 + i;
                // Each count maps linearly to a height in 150 (zero) .. 10 (the maximum), so 140
                // pixels span the full range. max is at least 1 for any image with pixels.
                p[i].Y = 150 - dr[i] * 140.00f / max;
            }
            //赤成分を描画
            gp.DrawLines(pen, p);

            //緑成分を描画
            pen.Color = Color.ForestGreen;
            // The X coordinates from the red pass are kept; only Y is recomputed for each later
            // curve.
            for (i = 0; i < 256; i++)
                p[i].Y = 150 - dg[i] * 140.00f / max;
            gp.DrawLines(pen, p);


            //青成分を描画
            pen.Color = Color.Blue;
            for (i = 0; i < 256; i++)
                p[i].Y = 150 - db[i] * 140.00f / max;
            gp.DrawLines(pen, p);


            //輝度値を描画
            pen.Color = Color.Black;
            for (i = 0; i < 256; i++)
                p[i].Y = 150 - y[i] * 140.00f / max;
            gp.DrawLines(pen, p);

            //座標軸を描画
            //色も指定
            pen.Color = Color.Black;
            //縦線
            gp.DrawLine(pen, 8, 150, 8, 10);
            // 21 ticks every 7 pixels cover 150 down to 10. Even ticks are longer.
            for (i = 0; i <= 20; i++)
            {
                if (i % 2 == 0) gp.DrawLine(pen, 8, 150 - 7 * i, 4, 150 - 7 * i);
                else gp.DrawLine(pen, 8, 150 - 7 * i, 6, 150 - 7 * i);
            }

            //横線
            gp.DrawLine(pen, 10, 150, 265, 150);
            //目盛りを描画
            for (i = 0; i <= 51; i++)
            {
                // 52 ticks every 5 pixels span x = 10..265. Even ticks are longer.
                if (i % 2 == 0) gp.DrawLine(pen, 10 + 5 * i, 150, 10 + 5 * i, 154);
                else gp.DrawLine(pen, 10 + 5 * i, 150, 10 + 5 * i, 152);
            }


            // The Graphics object and pen are disposed here; the histogram bitmap itself is handed
            // to the caller through the out parameter.
            gp.Dispose();
            pen.Dispose();
            return true;
        }



        /// <summary>
        /// 8近傍のLaplacianによるエッジ検出
        ///引数がtrueの場合は、さらにグレースケールに変換する
        /// </summary>
        /// <param name="b"></param>
        /// <param name="toGray"></param>
        /// <returns></returns>
        public static bool DetectEdges(ref Bitmap b, bool toGray)
        {
            // 8-neighbour Laplacian: the weights sum to zero, so uniform regions give no response
            // and only the 127 level passed to Convolve remains.
            int[,] dt = { { -1, -1, -1 }, { -1, 8, -1 }, { -1, -1, -1 } };

            if (toGray)
                return Convolve(ref b, dt, 1.0, 127) && ConvertToIndexedGray(ref b);
            else
                return Convolve(ref b, dt, 1.0, 127);
        }



        /// <summary>
        /// エッジ検出の結果を、指定された割合(%)で元の画像に重ねる
        /// </summary>
        /// <param name="b"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        public static bool EdgeOverlay(ref Bitmap b, int amount)
        {
            // Same 24-bit requirement as SharpenByAmount, for the same three-bytes-per-pixel
            // addressing.
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
                return false;

            int Width = b.Width; int Height = b.Height;
            // Edges are detected on a copy so the original colours stay intact for blending.
            Bitmap edges = (Bitmap)b.Clone();
            DetectEdges(ref edges, false);
            // amount is a percentage of the signed edge response added back. For example, 100 adds
            // the full response and 0 leaves the image unchanged.
            double rate = amount / 100.0;

            var sptr = new PixelBuffer(b);
            var eptr = new PixelBuffer(edges);
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    int sIndex = sptr.RedIndex(x, y);
                    int eIndex = eptr.RedIndex(x, y);

                    //3成分それぞれに、エッジの強さを加える
                    for (int c = 0; c < 3; c++)
                        sptr[sIndex - c] = ClampToByte(sptr[sIndex - c] + (eptr[eIndex - c] - 127) * rate);
                }
            }
            // Both buffers appear before the edges bitmap they were opened on in the list given to
            // DisposeAll.
            DisposeAll(new IDisposable[] { eptr, sptr, edges });
            return true;
        }



        /// <summary>
        /// 指定された範囲だけに、指定されたステップ数のベタ画像フィルタをかける
        /// </summary>
        /// <param name="b"></param>
        /// <param name="step"></param>
        /// <param name="area"></param>
        /// <returns></returns>
        public static bool PixelateRegion(ref Bitmap b, int step, Rectangle area)
        {
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
                return false;
            if (step < 2 | step > 30)
                return false;

            int Width = b.Width;
            int Height = b.Height;
            // bottom and right are the inclusive last row and column of the area. Cell pixels
            // beyond them are skipped so the mosaic stays inside the rectangle.
            int bottom = area.Y + area.Height - 1;
            int right = area.X + area.Width - 1;

            int k, index;
            PixelBuffer sptr = new PixelBuffer(b);

            // The grid starts at the area's corner, not the image origin. A cell whose origin lies
            // outside the image is skipped whole.
            for (int y = area.Y; y < area.Y + area.Height; y += step)
            {
                if (y < 0 | y > Height - 1) continue;

                for (int x = area.X; x < area.X + area.Width; x += step)
                {
                    if (x < 0 | x > Width - 1) continue;

                    // k counts only pixels inside both the image and the area. It is at least 1
                    // because the cell origin passed both checks.
                    int sumR = 0, sumG = 0, sumB = 0; k = 0;

                    for (int m = y; m < y + step; m++)
                        for (int n = x; n < x + step; n++)
                        {
                            if (m > Height - 1 | n > Width - 1) continue;
                            if (m > bottom | n > right) continue;
                            k++;
                            index = sptr.RedIndex(n, m);
                            sumR += sptr[index];
                            sumG += sptr[index - 1];
                            sumB += sptr[index - 2];
                        }

                    // Truncated integer average of the clipped cell.
                    sumR /= k;
                    sumG /= k;
                    sumB /= k;

                    // Writes the average back under the same two clipping rules used when summing.
                    for (int m = y; m < y + step; m++)
                        for (int n = x; n < x + step; n++)
                        {
                            if (m > Height - 1 | n > Width - 1) continue;
                            if (m > bottom | n > right) continue;
                            index = sptr.RedIndex(n, m);
                            sptr[index] = (byte)sumR;
                            sptr[index - 1] = (byte)sumG;
                            sptr[index - 2] = (byte)sumB;
                        }
                }
            }
            sptr.Dispose();
            return true;
        }



        /// <summary>
        /// ただのメジアン
        /// </summary>
        /// <param name="b"></param>
        /// <param name="radius"></param>
        /// <returns></returns>
        public static bool MedianFilter2(ref Bitmap b, int radius)
        {
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
                return false;
            // radius must be between 1 and 5, giving windows from 3×3 up to 11×11.
            if (radius < 1 | radius > 5)
                return false;

            int Width = b.Width;
            int Height = b.Height;
            // For example, radius 2 gives a 25-pixel window, and median index 12 is the 13th of 25
            // sorted values.
            int windowSize = (2 * radius + 1) * (2 * radius + 1);
            int median = windowSize / 2;
            var valueR = new byte[windowSize];
            var valueG = new byte[windowSize];
            var valueB = new byte[windowSize];
            int s;

            // Reads come from a copy so that medians already written do not feed into later
            // windows.
            Bitmap dstTmp = (Bitmap)b.Clone();

            var sptrTmp = new PixelBuffer(dstTmp);
            var sptr = new PixelBuffer(b);

            int i, j, k, l;

            for (i = 0; i < Height; i++)
                for (j = 0; j < Width; j++)
                { s = 0;
                    // Collects the in-bounds window samples into the first s slots. Near borders
                    // fewer than windowSize samples are gathered.
                    for (k = i - radius; k <= i + radius; k++)
                        for (l = j - radius; l <= j + radius; l++)
                        {
                            if (l < 0 | l > Width - 1) continue;
                            if (k < 0 | k > Height - 1) continue;
                            sptrTmp.SelectPixel(l, k);
                            valueR[s] = sptrTmp.Red;
                            valueG[s] = sptrTmp.Green;
                            valueB[s] = sptrTmp.Blue;
                            s++;
                        }
                    // Each channel is sorted on its own over only the first s entries, so
                    // leftovers from earlier windows are ignored. The output channels can come
                    // from different source pixels.
                    Array.Sort(valueR, 0, s);
                    Array.Sort(valueG, 0, s);
                    Array.Sort(valueB, 0, s);
                    // For a clipped window the middle is s / 2, the upper middle for an even
                    // count. For example, a corner with radius 1 has 4 samples and takes index 2.
                    if (s == windowSize) s = median;
                    else s /= 2;

                    sptr.SelectPixel(j, i);
                    sptr.Red = valueR[s];
                    sptr.Green = valueG[s];
                    sptr.Blue = valueB[s];
                }

            // Both buffers are released before the copy bitmap.
            sptrTmp.Dispose();
            sptr.Dispose();

            dstTmp.Dispose();

            return true;
        }




        //ここから、色相変更の実装
        #region
        //色相をずらす
        static void ShiftHuePixel(ref byte r, ref byte g, ref byte b, params double[] h)
        {
        
            // hu, sa and be receive hue in degrees and saturation and lightness on 0..255.
            int hu, sa, be;
            RgbToHsl(r, g, b, out hu, out sa, out be);
           // h[0] carries the degree shift passed through ApplyPixelOperation.
           hu += (int)h[0];
            // With a shift limited to ±359 and hue 0..359, one wrap in either direction brings the
            // sum back into range. A sum of exactly 360 is kept, and HslToRgb gives the same
            // colour for it as for 0.
            if (hu > 360) hu -= 360;
            if (hu < 0) hu += 360;
            HslToRgb(hu, sa, be, out r, out g, out b);
            
        }


        //色の変更
        public static bool  ShiftHue(ref Bitmap b, int degree)
        {
            // The shift is limited to −359..359 degrees so that a single wrap in ShiftHuePixel is
            // enough.
            if (degree < -359 | degree > 359)
                return false;


            PixelOperation chh = new PixelOperation(ShiftHuePixel);//色んな色相を作る。
            // The degree value travels inside the params array and reaches ShiftHuePixel as h[0].
            return ApplyPixelOperation(ref b, chh, new double[] { degree });//デリゲートに渡してやる。
        }
    

        //ここから輝度変更
        static void AdjustLightnessPixel(ref byte r, ref byte g, ref byte b, params double[] l)
        {
          
            // mn holds the 0..255 lightness from RgbToHsl.
            int h, s, mn;
            RgbToHsl(r, g, b, out h, out s, out mn);
            // The offset is added to lightness and passed through ClampToByte, so hue and
            // saturation stay as converted.
            mn = ClampToByte(mn + l[0]);
            HslToRgb(h, s, mn, out r, out g, out b);
          

        }
    

        //ここから輝度変更の実装
        public static bool  AdjustLightness(ref Bitmap b, int percent)
        {
            // percent becomes an offset on the 0..255 lightness scale. For example, 20 gives 51
            // and −20 gives −51.
            double be = 255.0 * percent / 100.0;
            PixelOperation chh = new PixelOperation(AdjustLightnessPixel);
            return ApplyPixelOperation(ref b, chh, new double[] { be });
        }

        #endregion




        //ここから回転処理の実装
        #region
        #region
        /// <summary>
        /// // 中心(c,c)から距離m,角度θ(backwards)dの点は、Gravity(x,y)=(xCos(θ)ーysin(θ)+c,xsin(θ)+ycos(θ)+c)
        /// </summary>
        /// <param name="b"></param>
        /// <param name="angle">回転角度(度)</param>
        /// <param name="background">背景色</param>
        /// <param name="mode">補間法を指定</param>
        /// <returns></returns>
        public static void RotateImage(ref Bitmap b, double angle, Color background, ResampleMode mode)
        {

            int Width = b.Width;
            int Height = b.Height;
            // A 2-pixel border gives the interpolators neighbour pixels beyond the image edge. For
            // example, bicubic reads from floor − 1 to floor + 2, which stays within the padded
            // bitmap for every accepted coordinate.
            int border = 2;//aliasing
            double cx = Width / 2.0;//center
            double cy = Height / 2.0;
            // angle is in degrees and converted to radians for the trigonometry below.
            angle = angle * Math.PI / 180.0;// Convert to radians

            double distance, theta, tx, ty;


            // The padded copy is filled with the background colour before the image is drawn into
            // it, so border reads blend toward that colour.
            Bitmap padded = new Bitmap(Width + border * 2, Height + border * 2, b.PixelFormat);
            Graphics gp = Graphics.FromImage(padded);

            gp.Clear(background);
            gp.DrawImageUnscaled(b, border, border);
            gp.Dispose();

            // The target is cleared to the background colour; destination pixels whose source
            // falls outside the image keep it.
            gp = Graphics.FromImage(b);
            gp.Clear(background); gp.Dispose();


            var srcptr = new PixelBuffer(padded);
            var dstptr = new PixelBuffer(b);



            int i, j;
            for (i = 0; i < Height; i++)
            {
                for (j = 0; j < Width; j++)
                {
                    // Inverse mapping: each destination pixel is expressed as distance and angle
                    // from the center, turned back by angle, and converted to the source position
                    // it comes from. For 90°, a pixel d to the right of center reads from d above
                    // center.
                    distance = Math.Sqrt((j - cx) * (j - cx) + (i - cy) * (i - cy));
                    theta = Math.Atan2((i - cy), (j - cx));
                    theta -= angle;
                    tx = distance * Math.Cos(theta) + cx;
                    ty = distance * Math.Sin(theta) + cy;

                    // Accepts source positions in the open range (−1, Width) × (−1, Height), so
                    // pixels just past an edge can still blend with the padding.
                    if (tx > -1 & tx < Width & ty > -1 & ty < Height)
                    {
                        // Shifts into the padded bitmap's coordinates.
                        tx += border;
                        ty += border;
                        // A mode without a case here leaves the destination pixel at the
                        // background colour.
                        switch (mode)
                        {
                            case ResampleMode.Nearest3: SampleNearest(dstptr, srcptr, j, i, tx, ty); break;
                            case ResampleMode.Bilinear3: SampleBilinear(dstptr, srcptr, j, i, tx, ty); break;
                            case ResampleMode.Bicubic3: SampleBicubic(dstptr, srcptr, j, i, tx, ty); break;
                            case ResampleMode.Bicubic4: SampleBSpline(dstptr, srcptr, j, i, tx, ty); break;
                            case ResampleMode.Bezier3: SampleBicubic2(dstptr, srcptr, j, i, tx, ty); break;
                            case ResampleMode.Spline3: SampleLanczos(dstptr, srcptr, j, i, tx, ty); break;
                        }
                    }
                }
            }
            dstptr.Dispose();
            srcptr.Dispose();
            padded.Dispose();
        }

        //最近傍法
        public static void SampleNearest(PixelBuffer dstptr, PixelBuffer srcptr, int j, int i, double tx, double ty)
        {
            // Adding 0.5 before the int cast rounds to the nearest pixel. tx and ty are
            // non-negative here, so truncation acts as rounding down.
            int x = (int)(tx + 0.5);
            int y = (int)(ty + 0.5);
            dstptr.SelectPixel(j, i);
            srcptr.SelectPixel(x, y);
            dstptr.Red = srcptr.Red;
            dstptr.Green = srcptr.Green;
            dstptr.Blue = srcptr.Blue;
        }
        //バイリニア
        public static void SampleBilinear(PixelBuffer dstptr, PixelBuffer srcptr, int j, int i, double tx, double ty)
        {
            // The fractional part of each coordinate weights the right and lower neighbour. For
            // example, tx = 3.25 gives columns 3 and 4 with weights 0.75 and 0.25.
            int x1 = (int)Math.Floor(tx);
            int x2 = x1 + 1;
            double proportionx2 = tx - x1;
            double proportionx1 = 1 - proportionx2;
            int y1 = (int)Math.Floor(ty);
            int y2 = y1 + 1;
            double proportiony2 = ty - y1;
            double proportiony1 = 1 - proportiony2;

            // The four weights sum to 1, so the blended value stays within 0..255 and the byte
            // cast only truncates.
            dstptr[j, i, ColorChannel.Red] = (byte)(srcptr[x1, y1, ColorChannel.Red] * proportionx1 * proportiony1 + srcptr[x2, y1, ColorChannel.Red] * proportionx2 * proportiony1 + srcptr[x1, y2, ColorChannel.Red] * proportionx1 * proportiony2 + srcptr[x2, y2, ColorChannel.Red] * proportionx2 * proportiony2);
            dstptr[j, i, ColorChannel.Green] = (byte)(srcptr[x1, y1, ColorChannel.Green] * proportionx1 * proportiony1 + srcptr[x2, y1, ColorChannel.Green] * proportionx2 * proportiony1 + srcptr[x1, y2, ColorChannel.Green] * proportionx1 * proportiony2 + srcptr[x2, y2, ColorChannel.Green] * proportionx2 * proportiony2);
            dstptr[j, i, ColorChannel.Blue] = (byte)(srcptr[x1, y1, ColorChannel.Blue] * proportionx1 * proportiony1 + srcptr[x2, y1, ColorChannel.Blue] * proportionx2 * proportiony1 + srcptr[x1, y2, ColorChannel.Blue] * proportionx1 * proportiony2 + srcptr[x2, y2, ColorChannel.Blue] * proportionx2 * proportiony2);
        }
        //バイキュービック３
        public static void SampleBicubic(PixelBuffer dstptr, PixelBuffer srcptr, int j, int i, double tx, double ty)
        {
            int intX = (int)Math.Floor(tx);
            int intY = (int)Math.Floor(ty);
            double v_Red = 0, v_Green = 0, v_Blue = 0, r, s;
            double distanceX, distanceY;
            // Sums a 4×4 neighbourhood, from floor − 1 to floor + 2 on each axis, so every
            // distance is at most 2.
            for (int n = intY - 1; n < intY + 3; n++)
                for (int m = intX - 1; m < intX + 3; m++)
                {
                    distanceX = Math.Abs(tx - m);
                    distanceY = Math.Abs(ty - n);

                    // Cubic kernel: 1 at distance 0, 0 at distances 1 and 2, and 0.625 at distance
                    // 0.5. It dips negative between 1 and 2, which is why the sums are clamped.
                    if (distanceX < 1)
                        r = (distanceX - 1) * (distanceX * distanceX - distanceX - 1);
                    else
                        r = -(distanceX - 1) * (distanceX - 2) * (distanceX - 2);

                    if (distanceY < 1)
                        s = (distanceY - 1) * (distanceY * distanceY - distanceY - 1);
                    else
                        s = -(distanceY - 1) * (distanceY - 2) * (distanceY - 2);

                    v_Red += (srcptr[m, n, ColorChannel.Red] * r * s);
                    v_Green += (srcptr[m, n, ColorChannel.Green] * r * s);
                    v_Blue += (srcptr[m, n, ColorChannel.Blue] * r * s);
                }
            // Negative weights can push the sum outside 0..255, so each channel goes through
            // ClampToByte.
            dstptr[j, i, ColorChannel.Red] = ClampToByte(v_Red);
            dstptr[j, i, ColorChannel.Green] = ClampToByte(v_Green);
            dstptr[j, i, ColorChannel.Blue] = ClampToByte(v_Blue);
        }
        //バイキュービック４
        public static void SampleBSpline(PixelBuffer dstptr, PixelBuffer srcptr, int j, int i, double tx, double ty)
        {
            int intX = (int)Math.Floor(tx);
            int intY = (int)Math.Floor(ty);
            double v_Red = 0, v_Green = 0, v_Blue = 0, r, s;
            double distanceX, distanceY;
            // Uses the same 4×4 neighbourhood and clamping as SampleBicubic, with a different
            // weight curve.
            for (int n = intY - 1; n < intY + 3; n++)
                for (int m = intX - 1; m < intX + 3; m++)
                {
                    distanceX = Math.Abs(tx - m);
                    distanceY = Math.Abs(ty - n);

                    // This kernel is also 1 at distance 0 and 0 at distances 1 and 2, so
                    // whole-pixel positions reproduce the source exactly. At distance 0.5 it gives
                    // 0.5625, and it is negative between 1 and 2.
                    if (distanceX < 1)
                        r = 0.5 * (distanceX - 2) * (distanceX + 1) * (distanceX - 1);
                    else
                        r = -(distanceX - 3) * (distanceX - 2) * (distanceX - 1) / 6;

                    if (distanceY < 1)
                        s = 0.5 * (distanceY - 2) * (distanceY + 1) * (distanceY - 1);
                    else
                        s = -(distanceY - 3) * (distanceY - 2) * (distanceY - 1) / 6;

                    v_Red += (srcptr[m, n, ColorChannel.Red] * r * s);
                    v_Green += (srcptr[m, n, ColorChannel.Green] * r * s);
                    v_Blue += (srcptr[m, n, ColorChannel.Blue] * r * s);
                }
            dstptr[j, i, ColorChannel.Red] = ClampToByte(v_Red);
            dstptr[j, i, ColorChannel.Green] = ClampToByte(v_Green);
            dstptr[j, i, ColorChannel.Blue] = ClampToByte(v_Blue);
        }
        #endregion
        #endregion 
        #endregion
    }
}
