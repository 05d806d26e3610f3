using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;

namespace ToBlog
{
    public static partial class ImageEffects
    {
        /// <summary>
        /// 运动模糊
        /// </summary>
        /// <param name="b">要处理的图像（原址操作，要求图像格式为Format32bppArgb）</param>
        /// <param name="g">模糊长度（采样像素个数），要求不小于2</param>
        /// <param name="r">模糊方向的角度</param>
        /// <returns>返回一个bool值，表示操作是否成功</returns>
        public static bool ApplyMotionBlur(ref Bitmap b, int g, double r)
        {
            //图像格式检查
            if (b.PixelFormat != PixelFormat.Format32bppArgb)
                return false;
            //模糊长度检查
            if (g < 2)
                return false;

            int width = b.Width;
            int height = b.Height;

            // Adding 180 degrees reverses sin and cos, so each pixel averages the pixels lying on
            // the opposite side of angle r.
            r += 180;

            //计算sin和cos
            double sin = Math.Sin(r * Math.PI / 180);
            double cos = Math.Cos(r * Math.PI / 180);
            //卷积核像素索引矩阵
            int[] dx = new int[g];
            int[] dy = new int[g];
            for (int i = 0; i < g; i++)
            {
                // The (int) cast truncates toward zero, so negative offsets round up. For example,
                // with g = 3 and r = 0, cos is -1 and dx becomes 0, -1, -2, while dy stays 0.
                dx[i] = (int)((i + 1) * cos + 0.5);
                dy[i] = (int)((i + 1) * sin + 0.5);
            }

            int rx, ry;
            int tx, ty, redSum;
            // Reads come from this clone and writes go to b, so blurred pixels already written are
            // never sampled again.
            Bitmap ib = b.Clone() as Bitmap;
            #region AA
            using (ChannelPixelAccessor ur = new ChannelPixelAccessor(ib), wr = new ChannelPixelAccessor(b))
            {
                for (int i = 0; i < height; i++)
                    for (int j = 0; j < width; j++)
                    {
                        ur.SelectPixel(j, i);

                        // tx accumulates alpha over the samples and ty counts them; both already
                        // include the centre pixel.
                        tx = ur.Alpha;
                        ty = 1;
                        // Each colour sum is weighted by alpha and then divided by the summed
                        // alpha in tx. This keeps pixels with a small alpha from darkening the
                        // result.
                        redSum = ur.Red * ur.Alpha;
                        int greenSum = ur.Green * ur.Alpha;
                        int blueSum = ur.Blue * ur.Alpha;

                        // Offsets that land outside the image are skipped without being counted,
                        // so pixels near the edge average fewer samples.
                        for (int k = 1; k <= g; k++)
                        {
                            rx = j + dx[k - 1];
                            ry = i + dy[k - 1];
                            if (!(rx < 0 || rx > width - 1 || ry < 0 || ry > height - 1))
                            {
                                ur.SelectPixel(rx, ry);
                                tx += ur.Alpha;
                                redSum += ur.Red * ur.Alpha;
                                greenSum += ur.Green * ur.Alpha;
                                blueSum += ur.Blue * ur.Alpha;
                                ty++;
                            }
                        }

                        // The accessor was last moved to a sample in ur, so the output pixel must
                        // be selected on wr before writing.
                        wr.SelectPixel(j, i);
                        // The alpha average is a plain mean over the ty pixels in range; integer
                        // division drops the fraction.
                        wr.Alpha = (byte)(tx / ty);
                        wr.Red = ClampToByte((double)redSum / tx);
                        wr.Green = ClampToByte((double)greenSum / tx);
                        wr.Blue = ClampToByte((double)blueSum / tx);
                    }
            }
            #endregion 
            // The clone is released only after both accessors have been disposed by the using
            // block.
            ib.Dispose();
            return true;
        }

        /// <summary>
        /// 输出图像的直方图
        /// </summary>
        /// <param name="b">图像数据（要求输入的位图是Format24bppRgb格式）</param>
        /// <param name="g">输出的直方图（是Format24bppRgb格式）</param>
        /// <returns>返回bool值显示直方图计算操作是否成功</returns>
        public static bool CreateHistogram(Bitmap b, out Bitmap g)
        {
            //图片格式检查
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                // On a format mismatch, the out parameter is still assigned, as C# requires, and
                // no bitmap is created.
                g = null;
                return false;
            }

            //获取图片的长度
            int width = b.Width;
            int height = b.Height;

            int[] histogram = new int[256];
            int H;
            int S;
            int I;
            byte bgr, bgg, bgb;
            using (PixelBuffer wr = new PixelBuffer(b))
            {
                //计算各个像素的S分量各自强度的个数
                for (int i = 0; i < height; i++)
                    for (int j = 0; j < width; j++)
                    {
                        wr.SelectPixel(j, i);
                        bgr = wr.Red;
                        bgg = wr.Green;
                        bgb = wr.Blue;
                        RgbToHsl(bgr, bgg, bgb, out H, out S, out I);

                        // The S value from RgbToHsl is used directly as an index, so it has to
                        // fall within 0 to 255.
                        histogram[S]++;
                    }
            }

            int max = -1;
            for (int i = 0; i < 256; i++)
            {
                if (histogram[i] > max)
                    max = histogram[i];
            }
            for (int i = 0; i < 256; i++)
            {
                // Bars are scaled so the tallest is 140 pixels high. The long cast keeps count *
                // 140 from overflowing int; for example, with max = 5000, a count of 2500 becomes
                // 70.
                histogram[i] = (int)((long)histogram[i] * 140 / max);
            }
            // Bars run from x = 10 to 265, one pixel wide per level, and rise from the baseline at
            // y = 150.
            g = new Bitmap(275, 160, PixelFormat.Format24bppRgb);
            Graphics gp = Graphics.FromImage(g);
            gp.Clear(Color.AntiqueWhite);
            Pen pen = new Pen(Color.Gray, 1f);
            for (int i = 0; i < 256; i++)
            {
                gp.DrawLine(pen, 10 + i, 150, 10 + i, 150 - histogram[i]);
            }

            pen.Color = Color.Black;
            gp.DrawLine(pen, 8, 150, 8, 10);//y轴

            // The y axis gets 21 ticks, 7 pixels apart, covering the 140-pixel bar range up to y =
            // 10. Even ticks extend 4 pixels left and odd ticks extend 2.
            for (int i = 0; i <= 20; i++)
            {
                if (i % 2 == 0)
                {
                    gp.DrawLine(pen, 8, 150 - 7 * i, 4, 150 - 7 * i);
                }
                else
                {
                    gp.DrawLine(pen, 8, 150 - 7 * i, 6, 150 - 7 * i);
                }
            }

            gp.DrawLine(pen, 10, 150, 265, 150);//x轴


            // The x axis gets 52 ticks, 5 pixels apart, spanning x = 10 to 265. Every tenth tick
            // is 6 pixels long, every fifth is 4, and the rest are 2.
            for (int i = 0; i <= 51; i++)
            {
                if (i % 10 == 0)
                {
                    gp.DrawLine(pen, 10 + 5 * i, 150, 10 + 5 * i, 156);
                }
                else if (i % 5 == 0)
                {
                    gp.DrawLine(pen, 10 + 5 * i, 150, 10 + 5 * i, 154);
                }
                else
                {
                    gp.DrawLine(pen, 10 + 5 * i, 150, 10 + 5 * i, 152);
                }
            }


            gp.Dispose();
            pen.Dispose();
            return true;
        }

        /// <summary>
        /// 图像畸变处理
        /// </summary>
        /// <param name="b">处理的图像（要求图像是Format24bppRgb格式，处理后为Format32bppArgb格式）</param>
        /// <returns>返回操作是否成功</returns>
        public static bool ApplyFisheyeDistortion(ref Bitmap b)
        {
            //检查图像格式
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
                return false;

            //获取图像宽高
            int width = b.Width;
            int height = b.Height;

            // The P-pixel border lets SampleBicubic read its 4x4 neighbourhood (floor - 1 to floor
            // + 2) around any accepted sample without leaving b3. Accepted srcX lies in [-1, A),
            // so it lies in [2, A + 3) after the offset, inside a bitmap of width A + 6.
            int P = 3;//周边像素
            int A = Math.Max(width, height);//长边像素
            RectangleF rect = new RectangleF(-1, -1, A + 1, A + 1);
            Bitmap b3 = new Bitmap(A + P * 2, A + P * 2, PixelFormat.Format32bppArgb);
            Graphics graphics = Graphics.FromImage(b3);
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            // The source is stretched into an A x A square inside the border, so a non-square
            // image is distorted to square before warping and restored by the final resize.
            graphics.DrawImage(b, P, P, A, A);
            graphics.Dispose();

            Bitmap b1 = new Bitmap(A, A, PixelFormat.Format32bppArgb);
            graphics = Graphics.FromImage(b1);
            graphics.Dispose();

            double srcX;
            double srcY;
            double k1;
            using (ChannelPixelAccessor ur = new ChannelPixelAccessor(b3), wr = new ChannelPixelAccessor(b1))
            {
                double d3 = A / 2.0;
                for (int i = 1; i < A; i++)
                    for (int j1 = 0; j1 < A; j1++)
                    {
                        // k1 is half the chord of a circle of radius d3 at row i. Row 0 would give
                        // 0, which is why the loop starts at 1. For example, with A = 100 and i =
                        // 10, k1 = sqrt(1000 - 100) = 30, so column j1 = 20 maps to srcX = 50 *
                        // (-30) / 30 + 50 = 0.
                        k1 = Math.Sqrt(2 * d3 * i - i * i);
                        if (k1 == 0)
                        {
                            srcX = 0;
                        }
                        else
                        {
                            srcX = d3 * (j1 - d3) / k1 + d3;
                        }
                        srcY = i;
                        // RectangleF.Contains accepts -1 <= x < A and -1 <= y < A. Output pixels
                        // that map outside keep b1's initial pixel values.
                        if (rect.Contains((float)srcX, (float)srcY))
                        {
                            srcX += P;
                            srcY += P;
                            // Arguments go in as (column, row), which SampleBicubic passes to the
                            // writer's indexer and SelectPixel in that order.
                            SampleBicubic(wr, ur, j1, i, srcX, srcY);
                        }
                    }
            }
            b3.Dispose();


            // The warped square is scaled back to the original width and height.
            Bitmap b2 = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            graphics = Graphics.FromImage(b2);
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            graphics.DrawImage(b1, 0, 0, width, height);
            graphics.Dispose();
            b1.Dispose();

            // The caller's bitmap is disposed and replaced by a new Format32bppArgb bitmap, so any
            // other reference to the old bitmap becomes invalid.
            b.Dispose();
            b = b2;

            return true;
        }

        /// <summary>
        /// 三次卷积插值
        /// </summary>
        /// <param name="wr">结果图像</param>
        /// <param name="ur">原图像</param>
        /// <param name="i">结果图像的索引</param>
        /// <param name="j">结果图像的索引</param>
        /// <param name="x0">用于计算原图图像的索引</param>
        /// <param name="y0">用于计算原图图像的索引</param>
        public static void SampleBicubic(ChannelPixelAccessor wr, ChannelPixelAccessor ur, int i, int j, double x0, double y0)
        {
            // Floor rather than a cast keeps the neighbourhood correct for negative coordinates.
            // No bounds check is made, so the caller must keep x0 - 1 through x0 + 2 inside ur.
            int x1 = (int)(Math.Floor(x0));
            int y1 = (int)(Math.Floor(y0));

            double alpha = 0;
            double red = 0;
            double green = 0;
            double blue = 0;
            double dx, dy, wx, wy;
            // Loops over the 4x4 grid from one pixel before the floor to two pixels after, in each
            // axis.
            for (int y = y1 - 1; y < y1 + 3; y++)
                for (int x = x1 - 1; x < x1 + 3; x++)
                {
                    // The kernel pieces give weight 1 at distance 0 and weight 0 at distances 1
                    // and 2. For example, at x0 = 2.5 the four columns are 1.5, 0.5, 0.5 and 1.5
                    // away, with weights -0.125, 0.625, 0.625 and -0.125, which sum to 1.
                    dx = Math.Abs(x0 - x);
                    dy = Math.Abs(y0 - y);
                    //卷积核权重
                    if (dx < 1)
                        wx = (dx - 1) * (dx * dx - dx - 1);
                    else
                        wx = -(dx - 1) * (dx - 2) * (dx - 2);
                    if (dy < 1)
                        wy = (dy - 1) * (dy * dy - dy - 1);
                    else
                        wy = -(dy - 1) * (dy - 2) * (dy - 2);

                    ur.SelectPixel(x, y);
                    // The outer weights can be negative, so these sums can fall outside 0 to 255;
                    // ClampToByte is applied to the results.
                    alpha += ur.Alpha * wx * wy;
                    // Colour is summed weighted by alpha so the division by alpha below gives a
                    // weighted average colour.
                    red += ur.Red * ur.Alpha * wx * wy;
                    green += ur.Green * ur.Alpha * wx * wy;
                    blue += ur.Blue * ur.Alpha * wx * wy;
                }

            // The indexer and SelectPixel both take the column i first, then the row j.
            wr[i, j, ColorChannel.Alpha] = ClampToByte(alpha);
            // When the weighted alpha sum is zero, the colour channels are left unchanged, which also
            // avoids a division by zero.
            if (alpha != 0)
            {
                wr.SelectPixel(i, j);
                wr.Red = ClampToByte(red / alpha);
                wr.Green = ClampToByte(green / alpha);
                wr.Blue = ClampToByte(blue / alpha);
            }
        }

        /// <summary>
        /// 双线性插值
        /// </summary>
        /// <param name="wr">结果图像</param>
        /// <param name="ur">原图像</param>
        /// <param name="i">结果图像的索引</param>
        /// <param name="j">结果图像的索引</param>
        /// <param name="x0">用于计算原图图像的索引</param>
        /// <param name="y0">用于计算原图图像的索引</param>
        public static void SampleBilinear(ChannelPixelAccessor wr, ChannelPixelAccessor ur, int i, int j, double x0, double y0)
        {
            // Samples the 2x2 block at floor and floor + 1. For example, at x0 = 2.25, columns 2
            // and 3 get weights 0.75 and 0.25, and the four products of x and y weights sum to 1.
            int left = (int)Math.Floor(x0);
            int right = 1 + left;
            double fracX = x0 - left;
            double restX = 1 - fracX;

            int top = (int)Math.Floor(y0);
            int bottom = 1 + top;
            double fracY = y0 - top;
            double restY = 1 - fracY;

            // The weighted alpha is truncated by the byte cast, not rounded.
            byte A = (byte)(ur[left, top, ColorChannel.Alpha] * restX * restY + ur[right, top, ColorChannel.Alpha] * fracX * restY + ur[left, bottom, ColorChannel.Alpha] * restX * fracY + ur[right, bottom, ColorChannel.Alpha] * fracX * fracY);
            wr[i, j, ColorChannel.Alpha] = A;
            // Colour is written only when the blended alpha is nonzero, which both avoids dividing
            // by zero and leaves the colour of fully transparent results unchanged.
            if (A != 0)
            {
                // Each colour is an alpha-weighted blend divided by the blended alpha, the same
                // scheme SampleBicubic uses.
                wr[i, j, ColorChannel.Red] = (byte)((ur[left, top, ColorChannel.Red] * ur[left, top, ColorChannel.Alpha] * restX * restY + ur[right, top, ColorChannel.Red] * ur[right, top, ColorChannel.Alpha] * fracX * restY + ur[left, bottom, ColorChannel.Red] * ur[left, bottom, ColorChannel.Alpha] * restX * fracY + ur[right, bottom, ColorChannel.Red] * ur[right, bottom, ColorChannel.Alpha] * fracX * fracY) / A);
                wr[i, j, ColorChannel.Green] = (byte)((ur[left, top, ColorChannel.Green] * ur[left, top, ColorChannel.Alpha] * restX * restY + ur[right, top, ColorChannel.Green] * ur[right, top, ColorChannel.Alpha] * fracX * restY + ur[left, bottom, ColorChannel.Green] * ur[left, bottom, ColorChannel.Alpha] * restX * fracY + ur[right, bottom, ColorChannel.Green] * ur[right, bottom, ColorChannel.Alpha] * fracX * fracY) / A);
                wr[i, j, ColorChannel.Blue] = (byte)((ur[left, top, ColorChannel.Blue] * ur[left, top, ColorChannel.Alpha] * restX * restY + ur[right, top, ColorChannel.Blue] * ur[right, top, ColorChannel.Alpha] * fracX * restY + ur[left, bottom, ColorChannel.Blue] * ur[left, bottom, ColorChannel.Alpha] * restX * fracY + ur[right, bottom, ColorChannel.Blue] * ur[right, bottom, ColorChannel.Alpha] * fracX * fracY) / A);
            }
        }

        /// <summary>
        /// Per-pixel operation over one pixel's red, green and blue values, passed by reference,
        /// with any extra numeric parameters.
        /// </summary>
        public delegate void PixelOperation(ref byte r, ref byte g, ref byte b, params double[] param);

        /// <summary>
        /// 对比度拉伸
        /// </summary>
        /// <param name="b">要处理的图片（要求图像是Format24bppRgb格式）</param>
        /// <param name="param">第一个数为参数（要在0-100之间）</param>
        /// <returns>返回bool值显示操作是否成功</returns>
        public static bool StretchContrast(ref Bitmap b, params double[] param)
        {
            //检查图像格式
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
                return false;

            int width = b.Width;
            int height = b.Height;

            // With L = 1, s = fg + 255 - fg = 255, so t = 255 / fg and the range V1..V2 is
            // stretched across 0 to 255.
            double L = 1;
            // N is the number of pixels cut off at each end. For example, 1000 x 800 pixels with
            // the default 1.5% gives N = 12000. N stays below half of all pixels, so both running
            // counts below pass it and the two ends never cross.
            int N = (int)(width * height * 0.015);//默认0.015*W*H
            // param[0] is read as a percentage of the pixel count; for example, 2 on a 100 x 100
            // image gives N = 200.
            if (param.Length != 0)
                N = (int)(width * height * param[0] / 100);//根据第一个数调整N
            N = Math.Min(N, (width * height - 1) / 2);


            int H;
            int S;
            int I;
            byte r;
            byte g;
            byte bt;

            int[] histogram = new int[256];

            #region AA
            using (PixelBuffer wr = new PixelBuffer(b))
            {
                //计算各个像素的亮度分量各自强度的个数
                for (int i = 0; i < height; i++)
                    for (int j = 0; j < width; j++)
                    {
                        wr.SelectPixel(j, i);
                        RgbToHsl(wr.Red, wr.Green, wr.Blue, out H, out S, out I);
                        histogram[I]++;
                    }
            }
            #endregion

            // V1 and V2 first hold running counts and are then reused to hold the level where each
            // count first exceeds N. For example, with N = 12000 and levels 0 to 19 holding 11000
            // pixels and level 20 holding 2000, V1 becomes 20.
            int V2 = 0;
            int V1 = 0;
            for (int i = 0; i < 256; i++)
            {
                V1 += histogram[i];
                if (V1 > N)
                {
                    V1 = i;
                    break;
                }
            }
            for (int i = 255; i >= 0; i--)
            {
                V2 += histogram[i];
                if (V2 > N)
                {
                    V2 = i;
                    break;
                }
            }
            // For example, with V1 = 20 and V2 = 219, fg = 200 and t = 1.275, so level 20 maps to
            // 0 and level 219 maps to about 254.
            double fg = (V2 - V1 + 1);
            double s = fg + L * (255 - fg);
            double t = s / fg;

            // The histogram array is reused as a level lookup table. Levels below V1 give negative
            // inputs and levels above V2 give inputs over 255; both are passed through
            // ClampToByte.
            for (int i = 0; i < 256; i++)
            {
                histogram[i] = ClampToByte(t * (i - V1));
            }

            #region 新的
            // Opens a second buffer on the same bitmap, which works only because the counting
            // buffer was disposed when its using block ended.
            using (PixelBuffer wr = new PixelBuffer(b))
            {
                for (int i = 0; i < height; i++)
                    for (int j = 0; j < width; j++)
                    {
                        wr.SelectPixel(j, i);
                        RgbToHsl(wr.Red, wr.Green, wr.Blue, out H, out S, out I);

                        I = histogram[I];

                        HslToRgb(H, S, I, out r, out g, out bt);
                        wr.Red = r;
                        wr.Green = g;
                        wr.Blue = bt;
                    }
            }
            #endregion

            return true;
        }

        /// <summary>
        /// 逐像素复制颜色通道
        /// </summary>
        /// <param name="b">处理的图像（图像的Format24bppRgb格式）</param>
        /// <returns>返回操作是否成功的bool值</returns>
        public static bool CopyPixelChannels(ref Bitmap b)
        {
            //图像格式检查
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
                return false;
            //图像长宽
            int width = b.Width;
            int height = b.Height;

            // Pixels are read from this clone and written into b, and the clone is disposed at the
            // end.
            Bitmap b1 = (Bitmap)b.Clone();

            #region AA
            int red;
            int blue;
            int green;
            int srcIndex;
            int dstIndex;
            using (PixelBuffer src = new PixelBuffer(b1), dst = new PixelBuffer(b))
            {
                for (int i1 = 0; i1 < height; i1++)
                    for (int j = 0; j < width; j++)
                    {
                        // Green and blue sit one and two bytes before the red index, which matches
                        // the blue-green-red byte order of Format24bppRgb pixels.
                        srcIndex = src.RedIndex(j, i1);

                        red = src[srcIndex];
                        green = src[srcIndex - 1];
                        blue = src[srcIndex - 2];

                        dstIndex = dst.RedIndex(j, i1);

                        // The channel values come from bytes in 0 to 255, so % 256d leaves them
                        // unchanged and each pixel is written back with the same values.
                        dst[dstIndex] = ClampToByte(red % 256d);
                        dst[dstIndex - 1] = ClampToByte(green % 256d);
                        dst[dstIndex - 2] = ClampToByte(blue % 256d);
                    }
            }
            #endregion
            b1.Dispose();

            return true;
        }
    }
}
