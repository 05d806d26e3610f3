/*
 * Applies a set of bitmap effects to System.Drawing bitmaps: grayscale inversion, convolution edge
 * detection, a pencil-sketch blend, max/min neighbourhood filters, several geometric distortions,
 * rotated and mirrored tiles, a kaleidoscope, border frames, translucent fills, channel addition,
 * a log-domain blur, brightness-to-alpha conversion and an alpha-weighted box blur. Most methods
 * check the pixel format and their numeric limits first, and return false before touching anything
 * if a check fails. Neighbourhood and distortion filters read from a clone or padded copy and
 * write into the original, so pixels written earlier never feed later reads. The pixel wrappers
 * and temporary bitmaps are released together through DisposeAll, readers before the bitmaps they
 * wrap. ApplyKaleidoscope and ConvertToAlphaMask dispose the bitmap passed in and hand a new one
 * back through the ref parameter.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace ToBlog
{
    public static partial class ImageEffects
    {
        //色調整系 ここから

        /// <summary>
        /// ネガポジ反転
        /// </summary>
        /// <param name="b">対象(元絵)となるBitmapオブジェクト（フォーマットが8bppIndexedのみ）（※ 直接変更を加えている。）</param>
        /// <returns>反転出来たときは[True]、出来なかったときは[False]を返す。</returns>
        public static bool InvertGrayscale(ref Bitmap b)
        {

            // Only 8bpp indexed input is accepted; any other format returns false and leaves the
            // bitmap untouched.
            if (b.PixelFormat != PixelFormat.Format8bppIndexed)
            {
                return false;
            }

            int width = b.Width;
            int height = b.Height;

            GrayPixelReader gray = new GrayPixelReader(b);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Each byte v becomes 255 − v, so 40 becomes 215 and 255 becomes 0. Each
                    // result depends only on the same pixel, so writing in place needs no copy.
                    gray[x, y] = (byte)(0xFF - gray[x, y]);
                }
            }
            // The method returns true whenever the format check passed.
            gray.Dispose();

            return true;
        }

        //画像処理系 ここから

        /// <summary>
        /// エッジ検出
        /// </summary>
        /// <param name="b">対象(元絵)となるBitmapオブジェクト（※ 直接変更を加えている。）</param>
        /// <param name="gray">trueのときは検出後にグレースケール化する</param>
        /// <returns>処理に成功したときは[True]、失敗したときは[False]を返す。</returns>
        public static bool DetectEdges2(ref Bitmap b, bool gray)
        {
            // Laplacian-style kernel whose weights sum to 0. A flat area gives 8·v − 8·v = 0,
            // while a pixel that differs from its neighbours gives a nonzero response: a centre of
            // 200 with all eight neighbours at 100 gives 1600 − 800 = 800.
            int[,] kernel = {
                                {  -1,  -1,  -1 },
                                {  -1,   8,  -1 },
                                {  -1,  -1,  -1 }
                             };

            if (gray)
            {
                // The && short-circuits, so ConvertToIndexedGray runs only after Convolve returns
                // true. A false from either call makes the method return false.
                return Convolve(ref b, kernel, 1, 255) && ConvertToIndexedGray(ref b);
            }
            else
            {
                return Convolve(ref b, kernel, 1, 255);
            }
        }

        /// <summary>
        /// エッジを絵柄にする
        /// </summary>
        /// <param name="b">対象(元絵)となるBitmapオブジェクト（※ 直接変更を加えている。）</param>
        /// <param name="gray">trueのときは検出後にグレースケール化する</param>
        /// <returns>処理に成功したときは[True]、失敗したときは[False]を返す。</returns>
        public static bool DetectEdgesLaplacian(ref Bitmap b, bool gray)
        {

            // The negative weights shrink with distance from the centre and sum to −60 (rows −9,
            // −14, −14, −14, −9), which balances the centre 60. Uniform regions still give 0, but
            // the 5×5 support responds to broader changes than the 3×3 kernel in DetectEdges2.
            int[,] kernel = {
                                { -1, -2, -3, -2, -1 },
                                { -2, -3, -4, -3, -2 },
                                { -3, -4, 60, -4, -3 },
                                { -2, -3, -4, -3, -2 },
                                { -1, -2, -3, -2, -1 }
                            };

            if (gray)
            {
                return Convolve(ref b, kernel, 1, 255) && ConvertToIndexedGray(ref b);
            }
            else
            {
                return Convolve(ref b, kernel, 1, 255);
            }
        }

        /// <summary>
        /// 鉛筆画風
        /// </summary>
        /// <param name="b">対象(元絵)となるBitmapオブジェクト（フォーマットが24bppRgbのみ）（※ 直接変更を加えている。）</param>
        /// <param name="kind">エッジ検出の種類</param>
        /// <param name="strength">さじ加減</param>
        /// <returns>処理に成功したときは[True]、失敗したときは[False]を返す。</returns>
        public static bool ApplyPencilSketch(ref Bitmap b, KernelKind kind, double strength)
        {
            // Only 24bpp RGB input is accepted; the sketch is never built from other formats.
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }

            int width = b.Width;
            int height = b.Height;

            double dodge, burn, value;

            // Entry n holds strength·sin(nπ/160). Examples: n = 0 gives 0, n = 80 gives strength,
            // n = 160 gives 0 again, and n = 200 gives strength·sin(1.25π) ≈ −0.71·strength. Table
            // entries above 160 are negative, so subtracting them raises the value instead of
            // lowering it.
            double[] sinTable = new double[0xFF + 1];
            {
                int n;
                for (n = 0; n <= 0xFF; n++)
                {
                    sinTable[n] = strength * Math.Sin((double)n * Math.PI / 160);
                }
            }

            // The edge map is computed on a separate clone, so b is not altered by edge detection.
            // The return values of the DetectEdges calls below are not checked.
            Bitmap edge = b.Clone() as Bitmap;

            // For any kind other than these two, no edge detection runs on the clone, and the
            // blend uses the clone as it is.
            switch (kind)
            {
                case KernelKind.Edge_all:
                    {
                        //輪郭線
                        DetectEdges2(ref edge, true);
                        break;
                    }
                case KernelKind.Edge_blur:
                    {
                        DetectEdgesLaplacian(ref edge, true);
                        break;
                    }
            }

            StretchGrayContrast(ref edge, new double[0]); //コントラスト調整

            // b is passed through ApplyEdgeMap before the blend, so dst reads the result of that
            // call rather than the original colours.
            ApplyEdgeMap(ref b, true, false);

            // src reads the contrast-stretched edge image and dst reads and overwrites b. Each
            // output depends only on the same position in both images, so b can be rewritten in
            // place.
            GrayPixelReader src = new GrayPixelReader(edge);
            GrayPixelReader dst = new GrayPixelReader(b);

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Dodge blend: both gray values are inverted, combined by a geometric mean and
                    // inverted back when written. An edge value of 255 gives dodge 0, so value is
                    // 0 and the pixel comes out white whatever b holds. Edge 55 with b at 155
                    // gives dodge 200, burn 100 and value √20000 ≈ 141.4.
                    dodge = 0xFF - src[x, y];
                    burn = 0xFF - dst[x, y];

                    value = Math.Sqrt(dodge * burn);  //覆い焼きの計算
                    // sinTable peaks at n = 80 (sin(π/2)), so mid-range values lose up to strength
                    // and values near 0 or 255 lose little. (int)value stays within 0..255 only
                    // while strength is small enough that the value doesn't go below 0.
                    value -= sinTable[(int)value];    //輪郭だけ強調させる計算

                    // With strength 0, the example above writes 255 − 141.4 ≈ 113.6 before
                    // ClampToByte turns it into a byte.
                    dst[x, y] = ClampToByte(0xFF - value);
                }
            }

            // The two readers are disposed before the edge clone they read from.
            DisposeAll(new IDisposable[] { dst, src, edge });

            return true;
        }

        /// <summary>
        /// 最大値・最小値フィルタ（膨張・収縮）
        /// </summary>
        /// <param name="b">対象(元絵)となるBitmapオブジェクト（フォーマットが24bppRgbのみ）（※ 直接変更を加えている。）</param>
        /// <param name="size">大きさ指定</param>
        /// <param name="mode">最大値・平均・最小値</param>
        /// <returns>処理に成功したときは[True]、失敗したときは[False]を返す。</returns>
        public static bool ApplyMorphologicalFilter(ref Bitmap b, int size, MorphologyMode mode)
        {

            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }

            // size is the window radius. 1 gives a 3×3 window and 10 gives 21×21, so cost grows
            // with (2·size + 1)² per pixel.
            if (size < 1 || size > 10)
            {
                return false;
            }

            int width = b.Width;
            int height = b.Height;

            byte maxR, maxG, maxB, minR, minG, minB;

            // Neighbours are read from this untouched copy. Reading from b would let
            // already-filtered pixels widen the effect as the scan moves.
            Bitmap copy = (Bitmap)b.Clone();

            PixelBuffer src = new PixelBuffer(copy);
            PixelBuffer dst = new PixelBuffer(b);

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Each accumulator starts at the identity of its operation, max at 0 and min
                    // at 255, so the first in-bounds neighbour always replaces it.
                    maxR = maxG = maxB = 0;
                    minR = minG = minB = 0xFF;

                    for (int ny = y - size; ny <= y + size; ny++)
                    {
                        for (int nx = x - size; nx <= x + size; nx++)
                        {
                            // Out-of-image neighbours are skipped rather than padded, so border
                            // pixels use a clipped window. The centre pixel is always inside, so
                            // at least one sample is taken.
                            if (!(nx < 0 || nx > width - 1) && !(ny < 0 || ny > height - 1))
                            {
                                src.SelectPixel(nx, ny);
                                // Average tracks both the maximum and the minimum. For a mode
                                // outside these three, neither switch matches, so the destination
                                // pixel keeps its original value.
                                switch (mode)
                                {
                                    case MorphologyMode.Dilate:
                                        {
                                            maxR = Math.Max(maxR, src.Red);
                                            maxG = Math.Max(maxG, src.Green);
                                            maxB = Math.Max(maxB, src.Blue);
                                            break;
                                        }
                                    case MorphologyMode.Average:
                                        {
                                            maxR = Math.Max(maxR, src.Red);
                                            maxG = Math.Max(maxG, src.Green);
                                            maxB = Math.Max(maxB, src.Blue);

                                            minR = Math.Min(minR, src.Red);
                                            minG = Math.Min(minG, src.Green);
                                            minB = Math.Min(minB, src.Blue);
                                            break;
                                        }
                                    case MorphologyMode.Erode:
                                        {
                                            minR = Math.Min(minR, src.Red);
                                            minG = Math.Min(minG, src.Green);
                                            minB = Math.Min(minB, src.Blue);
                                            break;
                                        }
                                }
                            }
                        }
                    }
                    dst.SelectPixel(x, y); //書き込み先にセット
                    switch (mode)
                    {
                        case MorphologyMode.Dilate:
                            {
                                dst.Red = maxR;
                                dst.Green = maxG;
                                dst.Blue = maxB;
                                break;
                            }
                        case MorphologyMode.Average:
                            {
                                // Average writes the midpoint of the extremes, not the mean. With
                                // neighbour values 10, 50 and 200 it gives (200 + 10) / 2 = 105.
                                // The byte operands are added as int, so the sum cannot wrap.
                                dst.Red = ClampToByte((maxR + minR) / 2);
                                dst.Green = ClampToByte((maxG + minG) / 2);
                                dst.Blue = ClampToByte((maxB + minB) / 2);
                                break;
                            }
                        case MorphologyMode.Erode:
                            {
                                dst.Red = minR;
                                dst.Green = minG;
                                dst.Blue = minB;
                                break;
                            }
                    }
                }
            }

            DisposeAll(new IDisposable[] { dst, src, copy });

            return true;
        }

        /// <summary>
        /// 渦巻き
        /// </summary>
        /// <param name="b">対象(元絵)となるBitmapオブジェクト（フォーマットが24bppRgbのみ）（※ 直接変更を加えている。）</param>
        /// <param name="amount">渦巻きの回転</param>
        /// <param name="waves">波の数</param>
        /// <param name="radius">半径</param>
        /// <param name="centerX">中心座標x</param>
        /// <param name="centerY">中心座標y</param>
        /// <returns>処理に成功したときは[True]、失敗したときは[False]を返す。</returns>
        public static bool ApplySwirl(ref Bitmap b, double amount, int waves, double radius, int centerX, int centerY)
        {
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }

            // A radius of 0 is accepted, but then no pixel satisfies both distance ≤ radius and
            // distance ≥ 1, so the image comes back unchanged with true.
            if (radius < 0)
            {
                return false;
            }

            // waves is the number of full sine cycles between the centre and the radius, limited
            // to 1..16.
            if (waves < 1 || waves > 16)
            {
                return false;
            }

            int width = b.Width;
            int height = b.Height;

            int waveCount = waves;
            int margin = 2;
            double turn = amount;

            // (0, 0) is read as "use the image centre", so the top-left corner itself can never be
            // chosen as the centre. A 640×480 image gives (320, 240).
            if (centerX == 0 && centerY == 0)
            {
                centerX = width / 2;
                centerY = height / 2;
            }

            Bitmap padded = new Bitmap(width + margin * 2, height + margin * 2, b.PixelFormat);  //端の部分は歪まないので嵩増しして歪ませる

            // The original is drawn at (margin, margin) inside a light-gray border 2 pixels wide.
            // Source coordinates are later shifted by margin to address the original inside this
            // padded copy, and b is written through dst.
            Graphics g = Graphics.FromImage(padded);

            g.Clear(Color.LightGray);
            g.DrawImageUnscaled(b, margin, margin);//元絵を描く
            g.Dispose();

            // RectangleF.Contains excludes the right and bottom edges, so a point exactly at width
            // − 1 takes the clamping branch. That branch samples the same position anyway.
            RectangleF bounds = new RectangleF(0.0F, 0.0F, (float)(width - 1), (float)(height - 1));  //ここから出なければ画面外参照を回避できる

            double distance, angle, srcX, srcY;

            PixelBuffer src = new PixelBuffer(padded);
            PixelBuffer dst = new PixelBuffer(b);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    distance = Math.Sqrt((x - centerX) * (x - centerX) + (y - centerY) * (y - centerY));  //中心からの距離
                    // Pixels outside the radius keep their original values, because dst wraps b
                    // itself. The distance ≥ 1 test also keeps the division by distance below away
                    // from zero.
                    if (distance <= radius && distance >= 1)
                    {
                        angle = Math.Atan2(y - centerY, x - centerX);
                        // The sine completes waveCount cycles between the centre and the radius,
                        // so the twist direction alternates ring by ring. Dividing by distance
                        // makes inner rings turn further. At distance = radius the term is
                        // sin(2·waveCount·π) = 0, so the edge of the disc meets the untouched
                        // area. Example: waves 1, radius 100, distance 25 gives sin(π/2) = 1 and
                        // an offset of turn/25 radians.
                        angle += turn * Math.Sin(2 * waveCount * distance / radius * Math.PI) / distance; //渦巻くための処理
                        // The source point keeps the same distance from the centre; only its angle
                        // changes.
                        srcX = distance * Math.Cos(angle) + centerX;
                        srcY = distance * Math.Sin(angle) + centerY;

                        if (bounds.Contains(new PointF((float)srcX, (float)srcY)))
                        {
                            srcX += margin; //嵩増しした分、ここで座標をずらす
                            srcY += margin;
                            SampleBicubic(dst, src, x, y, srcX, srcY);
                        }
                        else
                        {
                            //画面外参照
                            if (srcX < 0)
                            {
                                // Clamping each coordinate to the image rectangle makes off-image
                                // samples repeat the nearest border position of the original.
                                srcX = 0;
                            }

                            if (srcX > width - 1)
                            {
                                srcX = width - 1;
                            }

                            if (srcY < 0)
                            {
                                srcY = 0;
                            }

                            if (srcY > height - 1)
                            {
                                srcY = height - 1;
                            }

                            srcX += margin; //嵩増しした分、ここで座標をずらす
                            srcY += margin;

                            SampleBicubic(dst, src, x, y, srcX, srcY);
                        }
                    }
                }
            }

            DisposeAll(new IDisposable[] { dst, src, padded });
            return true;
        }

        /// <summary>
        /// 縦横にずらす(歪みアイテム)
        /// </summary>
        /// <param name="b">対象(元絵)となるBitmapオブジェクト（フォーマットが24bppRgbのみ）（※ 直接変更を加えている。）</param>
        /// <param name="size">大きさ</param>
        /// <param name="axis">左右（横）上下（縦）両方</param>
        /// <returns>処理に成功したときは[True]、失敗したときは[False]を返す。</returns>
        public static bool ApplyShiftDisplacement(ref Bitmap b, int size, ShiftAxis axis)
        {

            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }

            if (size < 2 || size > 100)
            {
                return false;
            }

            int width = b.Width;
            int height = b.Height;

            // With size 2 the period is 5. Outputs x = 5..9 read 3, 5, 7, 9, 11, so each band of 5
            // pixels samples a wider span at every second column and then jumps back. This gives a
            // sawtooth displacement.
            int period = size * 2 + 1;
            int srcX, srcY;

            // Sources are read from this clone, because shifted reads would otherwise pick up
            // pixels that were already moved.
            Bitmap copy = b.Clone() as Bitmap;

            PixelBuffer src = new PixelBuffer(copy);
            PixelBuffer dst = new PixelBuffer(b);

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    srcX = x;
                    srcY = y;

                    switch (axis)
                    {
                        case ShiftAxis.yoko:
                            {
                                srcX = (x + (x % period)) - size;
                                break;
                            }
                        case ShiftAxis.tate:
                            {
                                srcY = (y + (y % period)) - size;
                                break;
                            }
                        case ShiftAxis.yotate:
                            {
                                srcX = (x + (x % period)) - size;
                                srcY = (y + (y % period)) - size;
                                break;
                            }
                        // An unlisted axis keeps the source equal to the destination, so the pixel
                        // is copied onto itself.
                        default:
                            {
                                break;
                            }
                    }
                    // When the source falls outside these bounds, nothing is written and the
                    // destination pixel keeps its original colour.
                    if (srcX > 0 && srcX < width && srcY > 0 && srcY < height)
                    {
                        dst.SelectPixel(x, y);
                        src.SelectPixel(srcX, srcY);

                        dst.Red = src.Red;
                        dst.Green = src.Green;
                        dst.Blue = src.Blue;
                    }

                }
            }

            DisposeAll(new IDisposable[] { dst, src, copy });

            return true;
        }

        /// <summary>
        /// 歪みアイテム（極座標の波）
        /// </summary>
        /// <param name="b">対象(元絵)となるBitmapオブジェクト（フォーマットが24bppRgbのみ）（※ 直接変更を加えている。）</param>
        /// <param name="size">大きさ</param>
        /// <param name="centerX">中心座標x</param>
        /// <param name="centerY">中心座標y</param>
        /// <returns>処理に成功したときは[True]、失敗したときは[False]を返す。</returns>
        public static bool ApplyPolarRipple(ref Bitmap b, int size, int centerX, int centerY)
        {

            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }

            if (size < 2 || size > 100)
            {
                return false;
            }

            int width = b.Width;
            int height = b.Height;

            // period bounds the remainder, so the horizontal offset always lies between size and
            // 2·size − 1 pixels to the right.
            int period = size;

            if (centerX == 0 && centerY == 0)
            {
                centerX = width / 2;
                centerY = height / 2;
            }

            int srcX, srcY;
            double angle, distance;

            Bitmap copy = b.Clone() as Bitmap;

            PixelBuffer src = new PixelBuffer(copy);
            PixelBuffer dst = new PixelBuffer(b);

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    distance = Math.Sqrt((x - centerX) * (x - centerX) + (y - centerY) * (y - centerY));
                    angle = Math.Atan2(y - centerY, x - centerX);
                    // The remainder is taken before size is added. Angle + π runs over 0..2π,
                    // which becomes 0..360 degrees, and 0.2·distance adds growth with radius.
                    // Example: size 10, a pixel 50 px right of the centre has angle 0 → 180 + 10 =
                    // 190 → 190 % 10 = 0, so srcX = x + 10. Because the offset is at least size,
                    // the rightmost size columns always fall outside and stay unchanged.
                    srcX = x + (int)((angle + Math.PI) * 180 / Math.PI + 0.2 * distance) % period + size;  //中心から離れるほど歪む
                    // Only columns move; each row is read from itself.
                    srcY = y;

                    if (srcX > 0 && srcX < width && srcY > 0 && srcY < height)
                    {
                        dst.SelectPixel(x, y);
                        src.SelectPixel(srcX, srcY);

                        dst.Red = src.Red;
                        dst.Green = src.Green;
                        dst.Blue = src.Blue;
                    }

                }
            }
            DisposeAll(new IDisposable[] { dst, src, copy });

            return true;
        }

        /// <summary>
        /// 歪みアイテム（同心円）
        /// </summary>
        /// <param name="b">対象(元絵)となるBitmapオブジェクト（フォーマットが24bppRgbのみ）（※ 直接変更を加えている。）</param>
        /// <param name="size">同心円の幅</param>
        /// <param name="centerX">中心座標x</param>
        /// <param name="centerY">中心座標y</param>
        /// <returns>処理に成功したときは[True]、失敗したときは[False]を返す。</returns>
        public static bool ApplyRotationalWave(ref Bitmap b, int size, double centerX, double centerY)
        {

            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }

            if (size < 2 || size > 100)
            {
                return false;
            }

            int width = b.Width;
            int height = b.Height;

            // As in ApplySwirl, (0, 0) selects the image centre.
            if (centerX == 0 && centerY == 0)
            {
                centerX = width / 2;
                centerY = height / 2;
            }

            int margin = 1;
            int step = size;

            double angle, distance, srcX, srcY;

            Bitmap padded = new Bitmap(width + margin * 2, height + margin * 2, b.PixelFormat);  //端の部分は歪まないので嵩増しして歪ませる

            Graphics g = Graphics.FromImage(padded);

            g.Clear(Color.Gray);
            g.DrawImageUnscaled(b, margin, margin);//元絵を描く
            g.Dispose();

            PixelBuffer src = new PixelBuffer(padded);
            PixelBuffer dst = new PixelBuffer(b);

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    distance = Math.Sqrt((x - centerX) * (x - centerX) + (y - centerY) * (y - centerY));
                    angle = Math.Atan2(y - centerY, x - centerX);
                    // step equals size, so (int)distance % step lies in 0..size−1 and the radius
                    // always shrinks by between 1 and size pixels. Examples with size 10: 25 → 25
                    // + 5 − 10 = 20 and 20 → 10. Near the centre the result can go negative: 3 →
                    // −4, which then samples 4 px on the opposite side of the centre.
                    distance = distance + (int)distance % step - size;

                    srcX = distance * Math.Cos(angle) + centerX;
                    srcY = distance * Math.Sin(angle) + centerY;

                    // Sources must lie strictly inside the original, so border pixels and pixels
                    // whose source falls outside keep their original values.
                    if (srcX > 0 && srcX < width - 1 && srcY > 0 && srcY < height - 1)
                    {
                        //ここから出なければ領域外参照はしない
                        srcX += margin; //嵩増しした分、ここで座標をずらす
                        srcY += margin;
                        SampleBilinear(dst, src, x, y, srcX, srcY);
                    }
                }
            }

            DisposeAll(new IDisposable[] { dst, src, padded });

            return true;
        }

        /// <summary>
        /// 指定位置を中心に切り出して回転させた絵を作る
        /// </summary>
        /// <param name="b">元絵</param>
        /// <param name="centerX">中心座標x</param>
        /// <param name="centerY">中心座標y</param>
        /// <param name="radius">半径</param>
        /// <param name="angle">回転量</param>
        /// <returns>作成したBitmap</returns>
        public static Bitmap CreateSpinTile(Bitmap b, int centerX, int centerY, int radius, double angle)
        {

            // The canvas is 10% larger than the radius on every side. Radius 100 gives half = 110
            // and a 220×220 canvas, with (centerX, centerY) of the source placed at (110, 110).
            // Uncovered areas stay yellow.
            double half = radius * 1.1;

            int offset = (int)half;

            Bitmap canvas = new Bitmap((int)half * 2, (int)half * 2, PixelFormat.Format24bppRgb);

            Graphics g = Graphics.FromImage(canvas);

            g.Clear(Color.Yellow);
            g.DrawImageUnscaled(b, offset - centerX, offset - centerY);//元絵を描く
            g.Dispose();

            // angle is scaled by −30 before rotation, so 1 becomes −30 in the call below.
            angle = -angle * 30;

            Bitmap rotated = RotateWithBackground(canvas, (float)angle, Color.Green);

            // canvas can be disposed here because rotated is a separate bitmap returned by
            // RotateWithBackground.
            canvas.Dispose();

            Bitmap result = new Bitmap((int)half * 2, (int)half * 2, PixelFormat.Format24bppRgb);

            g = Graphics.FromImage(result);

            g.Clear(Color.Blue);
            // Whatever size rotated has, its centre is placed at (offset, offset). Anything beyond
            // the 2·offset square is cut off, and corners it leaves uncovered stay blue.
            g.DrawImageUnscaled(rotated, offset - rotated.Width / 2, offset - rotated.Height / 2);//回転した絵を描く
            g.Dispose();

            rotated.Dispose();

            return result;
        }

        /// <summary>
        /// 六角形の模様を作る
        /// </summary>
        /// <param name="b">元絵</param>
        /// <param name="centerX">中心座標x</param>
        /// <param name="centerY">中心座標y</param>
        /// <param name="radius">半径</param>
        /// <param name="angle">回転量</param>
        /// <returns>作成したBitmap</returns>
        public static Bitmap CreateHexagonMotif(Bitmap b, int centerX, int centerY, int radius, double angle)
        {

            // Radius 100 gives a 220×220 tile, so cx = cy = 110 and r = 99.
            Bitmap tile = CreateSpinTile(b, centerX, centerY, radius, angle);

            int width = tile.Width;

            int height = tile.Height;

            double cx = width / 2d;

            double cy = height / 2d;

            double px, py;

            double r = Math.Min(cx, cy) * 0.9; //画像の短辺の半分より少し小さい半径

            double a1 = 300, a2 = 60, a3 = 0;

            Color background = Color.Gray;

            // Each MirrorAcrossLine call receives the bitmap left by the previous one, so the
            // order of these calls determines the final pattern. The first three use lines through
            // the centre at 300, 60 and 0.
            MirrorAcrossLine(ref tile, cx, cy, a1, background);
            MirrorAcrossLine(ref tile, cx, cy, a2, background);
            MirrorAcrossLine(ref tile, cx, cy, a3, background);

            //60°の位置
            px = cx + r * Math.Cos((double)(60 * Math.PI / 180));
            // The y term is subtracted because image y grows downward, so this point lies above
            // the centre. With the numbers above, the 60° point is (159.5, ≈24.3).
            py = cy - r * Math.Sin((double)(60 * Math.PI / 180));

            MirrorAcrossLine(ref tile, px, py, 240, background);

            // px moves to the mirrored 120° position, 110 − 49.5 = 60.5, while py stays at the
            // same height.
            px = cx - r * Math.Cos((double)(60 * Math.PI / 180));

            MirrorAcrossLine(ref tile, px, py, 180, background);
            MirrorAcrossLine(ref tile, px, py, 120, background);

            MirrorAcrossLine(ref tile, cx, cy, 0, background);

            return tile;
        }

        /// <summary>
        /// 周囲に枠を描く(マット)
        /// </summary>
        /// <param name="b">対象(元絵)となるBitmapオブジェクト（フォーマットが24bppRgbのみ）（※ 直接変更を加えている。）</param>
        /// <param name="color">カラー指定</param>
        /// <param name="layers">マット情報</param>
        /// <returns>処理に成功したときは[True]、失敗したときは[False]を返す。</returns>
        public static bool DrawBorderFrames(ref Bitmap b, Color color, params BorderLayer[] layers)
        {

            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }

            int width = b.Width;
            int height = b.Height;

            Region region;
            int offset = 0;

            SolidBrush brush = new SolidBrush(Color.Black);
            Graphics g = Graphics.FromImage(b);

            // Layers go from the outside in. offset counts the total width already used, so each
            // ring sits just inside the previous one.
            for (int i = 0; i < layers.Length; i++)
            {
                // Layers narrower than 1 pixel are skipped and take no space.
                if (layers[i].Width >= 1) //幅
                {
                    // A layer with opacity 0 draws nothing but still takes its width, which leaves
                    // a gap between the neighbouring rings.
                    if (layers[i].Opacity == 0) //不透明度が0
                    {
                        offset += layers[i].Width;
                    }
                    else
                    {
                        // The ring is the rectangle inset by offset minus the rectangle inset by
                        // offset + Width. For a 100×80 image with widths 5 and then 3, the first
                        // ring is (0,0,100,80) minus (5,5,90,70) and the second is (5,5,90,70)
                        // minus (8,8,84,64).
                        region = new Region(new Rectangle(offset, offset, width - offset * 2, height - offset * 2));
                        region.Exclude(new Rectangle(offset + layers[i].Width, offset + layers[i].Width, width - offset * 2 - layers[i].Width * 2, height - offset * 2 - layers[i].Width * 2));
                        offset += layers[i].Width;
                        // Opacity is a percentage 0..100 scaled to an alpha of 0..255, for example 50 →
                        // 127.
                        brush.Color = Color.FromArgb(layers[i].Opacity * 255 / 100, color);
                        // Only the brush's alpha changes between layers. Graphics blends partly
                        // transparent fills over the pixels already in b.
                        g.FillRegion(brush, region);
                        region.Dispose();
                    }

                }
            }

            brush.Dispose();
            g.Dispose();

            return true;
        }

        /// <summary>
        /// 正Ｎ角形の回転タイルを作る
        /// </summary>
        /// <param name="b">元絵</param>
        /// <param name="sides">角の数</param>
        /// <param name="centerX">中心座標x</param>
        /// <param name="centerY">中心座標y</param>
        /// <param name="radius">半径</param>
        /// <param name="angle">回転量</param>
        /// <returns>作成したBitmap</returns>
        public static Bitmap CreatePolygonTile(Bitmap b, int sides, int centerX, int centerY, int radius, double angle)
        {

            double half = radius * 1.05;

            // Dividing by cos(π/sides) enlarges the square so the rotated N-gon stays covered.
            // Radius 100 with 6 sides gives half = 105 and size = (int)(210 / 0.866) = 242; with 4
            // sides it gives (int)(210 / 0.7071) = 296.
            double ratio = Math.Cos((double)(Math.PI / sides)); //正Ｎ角ごとの長さ 1/cosθ

            int size = (int)(half * 2 / ratio);

            Bitmap canvas = new Bitmap(size, size, PixelFormat.Format24bppRgb);
            Graphics g = Graphics.FromImage(canvas);

            g.Clear(Color.Yellow);
            // Integer halving places (centerX, centerY) of the source at the canvas centre.
            g.DrawImageUnscaled(b, (int)((canvas.Width / 2) - centerX), (int)((canvas.Height / 2) - centerY));//元絵を描く
            g.Dispose();

            angle = -angle * 30;

            Bitmap rotated = RotateWithBackground(canvas, (float)angle, Color.Green);

            canvas.Dispose();

            Bitmap result = new Bitmap(size, size, PixelFormat.Format24bppRgb);

            g = Graphics.FromImage(result);

            g.Clear(Color.Blue);
            // When rotated is larger than result, the offsets become negative and the overflow is
            // cropped evenly on both sides.
            g.DrawImageUnscaled(rotated, ((int)(result.Width - rotated.Width)) / 2, ((int)(result.Height - rotated.Height)) / 2);//回転した絵を描く
            g.Dispose();

            rotated.Dispose();

            return result;
        }

        /// <summary>
        /// 万華鏡
        /// </summary>
        /// <param name="b">対象(元絵)となるBitmapオブジェクト（フォーマットが24bppRgbのみ）（※ 差し替えている。）</param>
        /// <param name="count">分割数</param>
        /// <param name="reverse">回転方向</param>
        /// <param name="size">大きさ</param>
        /// <param name="background">背景色指定</param>
        /// <returns>正しく処理できたときは[True]、出来なかったときは[False]を返す。</returns>
        public static bool ApplyKaleidoscope(ref Bitmap b, int count, bool reverse, double size, Color background)
        {
            // Between 4 and 20 wedges are accepted; anything else returns false before b is
            // touched.
            if (count < 4 || count > 20)
            {
                return false;
            }

            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }

            int width = b.Width;
            int height = b.Height;

            double step = 2 * Math.PI / count; //正Ｎ角ごとの角度

            double cx = width / 2d;
            double cy = height / 2d;

            // The mirror runs on b itself before b becomes the texture source, so every wedge is
            // cut from the mirrored image.
            if (reverse)
            {
                MirrorAcrossLine(ref b, cx, cy, 270, background);
            }
            else
            {
                MirrorAcrossLine(ref b, cx, cy, 90, background);
            }

            // The wedge's top edge lies size pixels above the centre, with half-width
            // size·tan(step/2). With count 6 and size 100, step is 60° and tan 30° ≈ 0.577, so the
            // top runs from cx − 58.7 to cx + 58.7 after the extra pixel on each side.
            double leftX = cx - size * Math.Tan(step / 2) - 1;
            double topY = cy - size;
            double rightX = cx + size * Math.Tan(step / 2) + 1; //少し伸ばしている

            double rightY = topY;

            //中心と上辺の2点で三角形を作る
            PointF[] wedgePoints = {new PointF((float)cx, (float)cy),
                                 new PointF((float)leftX, (float)topY),
                                 new PointF((float)rightX, (float)rightY)};

            System.Drawing.Drawing2D.GraphicsPath wedge = new System.Drawing.Drawing2D.GraphicsPath();

            wedge.AddPolygon(wedgePoints);

            double stepDegrees = step * 180 / Math.PI; //ラジアンから度数法へ

            PointF center = new PointF((float)cx, (float)cy);

            System.Drawing.Drawing2D.Matrix rotation = new System.Drawing.Drawing2D.Matrix();

            // TextureBrush tiles its image by default, so a size larger than half the image still
            // fills the wedge with repeated content instead of leaving it empty.
            TextureBrush brush = new TextureBrush(b);

            Bitmap result = new Bitmap(width, height, b.PixelFormat);
            Graphics g = Graphics.FromImage(result);
            g.Clear(background);
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            //回していく
            for (int i = 0; i < count; i++)
            {
                rotation.Reset();
                rotation.RotateAt((float)stepDegrees * i, center);//回転行列を作る

                //図形への回転の適用
                System.Drawing.Drawing2D.GraphicsPath rotatedWedge = wedge.Clone() as System.Drawing.Drawing2D.GraphicsPath;
                rotatedWedge.Transform(rotation);

                // The transform is reset and then replaced on every pass, so rotations do not
                // accumulate across iterations.
                brush.ResetTransform();

                brush.Transform = rotation;

                g.FillPath(brush, rotatedWedge);

                rotatedWedge.Dispose();
            }

            // b is disposed only after the brush built from it, and then replaced by result. The
            // caller's reference afterwards points to the new bitmap.
            DisposeAll(new IDisposable[] { g, brush, rotation, wedge, b });
            b = result;

            return true;
        }

        /// <summary>
        /// 範囲をぼかして半透明の白で塗る
        /// </summary>
        /// <param name="b">対象(元絵)となるBitmapオブジェクト（フォーマットが24bppRgbのみ）（※ 直接変更を加えている。）</param>
        /// <param name="rect">範囲</param>
        /// <param name="opacity">不透明度（％）</param>
        /// <param name="blur">ぼかしの大きさ</param>
        /// <returns>正しく処理できたときは[True]、出来なかったときは[False]を返す。</returns>
        public static bool FillTranslucentRectangle(ref Bitmap b, Rectangle rect, int opacity, int blur)
        {
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }

            // The area is blurred first, so the translucent fill lies over softened content
            // instead of sharp detail.
            BlurRegion(ref b, blur, rect);

            // opacity is a percentage turned into alpha, so 50 gives 127. Color.FromArgb accepts
            // only 0..255, so opacity must stay within 0..100 or this call throws.
            SolidBrush brush = new SolidBrush(Color.FromArgb(opacity * 255 / 100, Color.FromArgb(0xF4, 0xF4, 0xF4)));

            Graphics g = Graphics.FromImage(b);

            g.FillRectangle(brush, rect);

            g.Dispose();
            brush.Dispose();

            return true;
        }

        /// <summary>
        /// 同じ大きさの画像を加算する
        /// </summary>
        /// <param name="b">加算先（フォーマットが24bppRgbのみ）（※ 直接変更を加えている。）</param>
        /// <param name="g">加算する画像（フォーマットが24bppRgbのみ）</param>
        /// <param name="r">加算するチャンネル</param>
        /// <returns>正しく処理できたときは[True]、出来なかったときは[False]を返す。</returns>
        public static bool AddImages(Bitmap b, Bitmap g, ColorChannel r)
        {
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }

            if (g.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }

            // Both bitmaps must match in size and format; otherwise the method returns false and
            // nothing is changed.
            int width = b.Width;
            int height = b.Height;

            //画像サイズが同じでなければ終了
            if (g.Width != width || g.Height != height)
            {
                return false;
            }

            PixelBuffer src = new PixelBuffer(g);
            PixelBuffer dst = new PixelBuffer(b);

            switch (r)
            {
                // Sums are formed in int, so 200 + 100 = 300 reaches ClampToByte without wrapping
                // at byte. Each channel case adds only its own channel. A value with no matching
                // case changes nothing and still returns true.
                case ColorChannel.All:
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            src.SelectPixel(x, y);
                            dst.SelectPixel(x, y);
                            dst.Red = ClampToByte(dst.Red + src.Red);
                            dst.Green = ClampToByte(dst.Green + src.Green);
                            dst.Blue = ClampToByte(dst.Blue + src.Blue);
                        }
                    }
                    break;
                case ColorChannel.Red:
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            src.SelectPixel(x, y);
                            dst.SelectPixel(x, y);
                            dst.Red = ClampToByte(dst.Red + src.Red);
                        }
                    }
                    break;
                case ColorChannel.Green:
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            src.SelectPixel(x, y);
                            dst.SelectPixel(x, y);
                            dst.Green = ClampToByte(dst.Green + src.Green);
                        }
                    }
                    break;
                case ColorChannel.Blue:
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            src.SelectPixel(x, y);
                            dst.SelectPixel(x, y);
                            dst.Blue = ClampToByte(dst.Blue + src.Blue);
                        }
                    }
                    break;
            }

            DisposeAll(new IDisposable[] { dst, src });

            return true;
        }

        /// <summary>
        /// 指定位置に画像を加算する
        /// </summary>
        /// <param name="b">加算先（フォーマットが24bppRgbのみ）（※ 直接変更を加えている。）</param>
        /// <param name="g">加算する画像（フォーマットが24bppRgbのみ）</param>
        /// <param name="r">加算するチャンネル</param>
        /// <param name="left">加算する位置x</param>
        /// <param name="top">加算する位置y</param>
        /// <returns>正しく処理できたときは[True]、出来なかったときは[False]を返す。</returns>
        public static bool AddImagesAt(Bitmap b, Bitmap g, ColorChannel r, int left, int top)
        {
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }

            if (g.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }

            Rectangle area = new Rectangle(0, 0, b.Width, b.Height);
            Rectangle placed = new Rectangle(left, top, g.Width, g.Height);
            // A placement that misses b entirely is not an error: it returns true without changing
            // anything.
            if (!area.IntersectsWith(placed))
            {
                return true;
            }

            // area becomes the overlap in b's coordinates. For a 100×100 b and a 50×50 g at (80,
            // −10), the overlap is (80, 0, 20, 40), so x runs 80..99 and y runs 0..39.
            area.Intersect(placed);

            int startX = area.X;
            int startY = area.Y;
            int endX = startX + area.Width;
            int endY = startY + area.Height;

            PixelBuffer src = new PixelBuffer(g);
            PixelBuffer dst = new PixelBuffer(b);

            switch (r)
            {
                case ColorChannel.All:
                    for (int y = startY; y < endY; y++)
                    {
                        for (int x = startX; x < endX; x++)
                        {
                            // Subtracting the placement turns b coordinates into g coordinates; in
                            // the example above g is read at x 0..19 and y 10..49.
                            src.SelectPixel(x - left, y - top);
                            dst.SelectPixel(x, y);
                            dst.Red = ClampToByte(dst.Red + src.Red);
                            dst.Green = ClampToByte(dst.Green + src.Green);
                            dst.Blue = ClampToByte(dst.Blue + src.Blue);
                        }
                    }
                    break;
                case ColorChannel.Red:
                    for (int y = startY; y < endY; y++)
                    {
                        for (int x = startX; x < endX; x++)
                        {
                            src.SelectPixel(x - left, y - top);
                            dst.SelectPixel(x, y);
                            dst.Red = ClampToByte(dst.Red + src.Red);
                        }
                    }
                    break;
                case ColorChannel.Green:
                    for (int y = startY; y < endY; y++)
                    {
                        for (int x = startX; x < endX; x++)
                        {
                            src.SelectPixel(x - left, y - top);
                            dst.SelectPixel(x, y);
                            dst.Green = ClampToByte(dst.Green + src.Green);
                        }
                    }
                    break;
                case ColorChannel.Blue:
                    for (int y = startY; y < endY; y++)
                    {
                        for (int x = startX; x < endX; x++)
                        {
                            src.SelectPixel(x - left, y - top);
                            dst.SelectPixel(x, y);
                            dst.Blue = ClampToByte(dst.Blue + src.Blue);
                        }
                    }
                    break;
            }

            DisposeAll(new IDisposable[] { dst, src });

            return true;
        }

        /// <summary>
        /// ぼかし
        /// </summary>
        /// <param name="b">対象(元絵)となるBitmapオブジェクト（フォーマットが24bppRgbのみ）（※ 直接変更を加えている。）</param>
        /// <param name="radius">ぼかし効果の大きさ</param>
        /// <param name="weight">初期値0なので、さじ加減・アクセント程度の加算に</param>
        /// <returns>処理に成功したときは[True]、失敗したときは[False]を返す。</returns>
        public static bool ApplyLogAverageBlur(ref Bitmap b, int radius, int weight)
        {
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }

            if (radius < 1 || radius > 30)
            {
                return false;
            }

            if (weight < 0 || weight > 20)
            {
                return false;
            }

            int width = b.Width;
            int height = b.Height;

            // The base ranges from 1.010 to 1.030. Averaging base^v and taking the log back gives
            // a mean weighted toward bright values. With base 1.01, pixels 0 and 255 give (1 +
            // 12.64) / 2 ≈ 6.82, whose log is ≈ 193 rather than the plain mean 127.5.
            double logBase = 1.01 + ((double)weight) / 1000;
            double[] powTable = new double[0xFF + 1];
            int n;
            for (n = 0; n <= 0xFF; n++)
            {
                powTable[n] = Math.Pow(logBase, n);
            }

            // The mask marks a disc. For radius 1 only the centre and its four direct neighbours
            // are 1, because the corners lie at squared distance 2 > 1.
            int[,] mask = new int[radius * 2 + 1, radius * 2 + 1];

            int radiusSquared = radius * radius;
            for (int mx = 0; mx < radius * 2 + 1; mx++)
            {
                for (int my = 0; my < radius * 2 + 1; my++)
                {
                    mask[mx, my] = ((mx - radius) * (mx - radius) + (my - radius) * (my - radius) <= radiusSquared) ? 1 : 0;
                }
            }

            double sumR, sumG, sumB;
            int count;

            // Neighbours are read from this clone, so already-blurred pixels never feed later
            // ones.
            Bitmap copy = b.Clone() as Bitmap;

            PixelBuffer src = new PixelBuffer(copy);
            PixelBuffer dst = new PixelBuffer(b);

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    count = 0;
                    sumR = sumG = sumB = 0;
                    for (int ny = y - radius; ny < y + radius + 1; ny++)
                    {
                        for (int nx = x - radius; nx < x + radius + 1; nx++)
                        {
                            if (!(ny < 0 || ny > height - 1) && !(nx < 0 || nx > width - 1))
                            {
                                src.SelectPixel(nx, ny);

                                sumR += powTable[(int)src.Red] * mask[nx - x + radius, ny - y + radius];
                                sumG += powTable[(int)src.Green] * mask[nx - x + radius, ny - y + radius];
                                sumB += powTable[(int)src.Blue] * mask[nx - x + radius, ny - y + radius];

                                // count adds up only in-bounds pixels inside the disc. The centre
                                // always qualifies, so the division below never has a zero count.
                                count += mask[nx - x + radius, ny - y + radius];
                            }
                        }
                    }
                    dst.SelectPixel(x, y);

                    dst.Red = ClampToByte(Math.Log(sumR / count, logBase));
                    dst.Green = ClampToByte(Math.Log(sumG / count, logBase));
                    dst.Blue = ClampToByte(Math.Log(sumB / count, logBase));
                }
            }

            DisposeAll(new IDisposable[] { dst, src, copy });

            return true;
        }

        /// <summary>
        /// 明るさをアルファ値にする
        /// </summary>
        /// <param name="b">対象(元絵)となるBitmapオブジェクト（フォーマットが24bppRgbのみ）（※ 32bppArgbに差し替えている。）</param>
        /// <param name="stretch">グレースケールのコントラストを調整するかどうか</param>
        /// <param name="invert">明るさを反転してアルファ値に使うかどうか</param>
        /// <returns>処理に成功したときは[True]、失敗したときは[False]を返す。</returns>
        public static bool ConvertToAlphaMask(ref Bitmap b, bool stretch, bool invert)
        {
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }

            int width = b.Width;
            int height = b.Height;

            Bitmap result = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            Graphics g = Graphics.FromImage(result);

            // The colours are copied into the 32bpp result before b is converted to gray, because
            // that conversion changes b.
            g.DrawImageUnscaled(b, 0, 0);

            g.Dispose();

            ConvertToIndexedGray(ref b); //グレースケール化

            if (stretch)
            {
                StretchGrayContrast(ref b, new double[0]);
            }

            // The loop copies each gray value into the result's alpha channel and leaves its
            // colour channels as copied.
            GrayPixelReader gray = new GrayPixelReader(b);
            ChannelPixelAccessor target = new ChannelPixelAccessor(result);

            if (invert)
            {
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // With invert, dark areas become opaque and light areas transparent: gray
                        // 30 gives alpha 225.
                        target[x, y, ColorChannel.Alpha] = (byte)(0xFF - gray[x, y]);
                    }
                }
            }
            else
            {
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        target[x, y, ColorChannel.Alpha] = gray[x, y];
                    }
                }
            }

            // The gray b is disposed and the ARGB result takes its place through the ref
            // parameter.
            DisposeAll(new IDisposable[] { target, gray, b });

            b = result;

            return true;
        }

        /// <summary>
        /// アルファ値を考慮したぼかし
        /// </summary>
        /// <param name="b">対象(元絵)となるBitmapオブジェクト（フォーマットが32bppArgbのみ）（※ 直接変更を加えている。）</param>
        /// <param name="size">大きさ</param>
        /// <returns>処理に成功したときは[True]、失敗したときは[False]を返す。</returns>
        public static bool ApplyBoxBlurArgb(ref Bitmap b, int size)
        {

            if (b.PixelFormat != PixelFormat.Format32bppArgb)
            {
                return false;
            }

            // size is the window radius, so 1..10 gives windows from 3×3 to 21×21, clipped at the
            // image border.
            if (size < 1 || size > 10)
            {
                return false;
            }

            int width = b.Width;
            int height = b.Height;

            int alpha, sum1, sum2, sum3, count;

            // Sums are read from this clone so earlier outputs do not feed later windows.
            Bitmap copy = (Bitmap)b.Clone();

            ChannelPixelAccessor src = new ChannelPixelAccessor(copy);
            ChannelPixelAccessor dst = new ChannelPixelAccessor(b);

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    count = sum3 = sum2 = sum1 = alpha = 0;
                    for (int ny = y - size; ny <= y + size; ny++)
                    {
                        for (int nx = x - size; nx <= x + size; nx++)
                        {
                            if (!(nx < 0 || nx > width - 1) && !(ny < 0 || ny > height - 1))
                            {
                                src.SelectPixel(nx, ny);

                                alpha += src.Alpha;
                                // Each colour is weighted by its alpha, so transparent pixels add
                                // no colour. A 21×21 window sums at most 441·255·255 ≈ 28.7
                                // million, which fits in int.
                                sum1 += src.Red * src.Alpha;
                                sum2 += src.Green * src.Alpha;
                                sum3 += src.Blue * src.Alpha;

                                count++;
                            }
                        }
                    }
                    dst.SelectPixel(x, y);
                    // Alpha is the plain window average, while colour is divided by total alpha.
                    // For an opaque red 255 pixel next to a fully transparent black one, alpha
                    // averages 255 / 2 = 127 but red stays 255·255 / 255 = 255 instead of
                    // darkening to 127.
                    dst.Alpha = (byte)(alpha / count);
                    dst.Red = ClampToByte((double)sum1 / alpha);
                    dst.Green = ClampToByte((double)sum2 / alpha);
                    dst.Blue = ClampToByte((double)sum3 / alpha);
                }
            }

            DisposeAll(new IDisposable[] { dst, src, copy });

            return true;
        }
    }
}
