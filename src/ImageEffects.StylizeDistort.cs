/*
 * A collection of static bitmap effects. Most of them reject anything but 24bpp RGB by returning
 * false before they touch the bitmap. The usual pattern is to clone or pad the source first, so
 * that every read comes from an unchanging copy while writes go into b through helper pixel
 * accessors, which are released together with DisposeAll at the end. ExpandCanvasWithShift,
 * ApplyHatchOverlay and SetOpacity instead build a new bitmap, dispose the old one and swap it
 * into the ref parameter. DitherToPalette returns its result through an out parameter. Some
 * effects reuse others: ApplyScatteredCards calls SetOpacity, ApplyHatchOverlay calls
 * CreateRotatedTextureBrush, and ApplyRelief calls CreateGradientBitmap.
 */
using System;
using System.Drawing;


namespace ToBlog
{
    public static partial class ImageEffects
    {
        #region 平移
        /// <summary>
        /// Draws ever smaller copies of the image, each scaled by Scale^n about the point (F0x,
        /// F0y), so that point stays fixed while the copies trail towards it. The method returns
        /// false and leaves b unchanged when the format is not 24bpp RGB, when the point lies
        /// outside the image, or when Scale is below 0 or reaches 1, since a scale of 1 never
        /// shrinks the copies.
        /// </summary>
        public static bool ApplyZoomTrail(ref Bitmap b, float Scale, float F0x, float F0y) {
            if (b.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb) {
                return false;
            }
            // Sizes are kept as float so the rectangle arithmetic below stays fractional. MinSize
            // decides when the copies have become too small to keep drawing.
            float Wide = b.Width;
            float Height = b.Height;
            float MinSize = Math.Min(Wide, Height);
            // The fixed point may lie on the right or bottom edge itself, because only values
            // strictly beyond Width or Height are rejected.
            if (F0x < 0 | F0x > Wide | F0y < 0 | F0y > Height) {
                return false;
            }
            if (Scale >= 1 | Scale < 0) {
                return false;
            }
            // Every copy is drawn from this untouched clone, so each layer shows the original
            // image rather than layers that were already drawn.
            Bitmap b0 = b.Clone() as Bitmap;
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(b);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            int N = 0;
            float Rk;
            float LengthR;
            System.Drawing.RectangleF dRectangleF = new RectangleF(0, 0, Wide, Height);
            do {
                N += 1;
                Rk = (float)Math.Pow(Scale, N);
                dRectangleF.Width = Wide * Rk;
                dRectangleF.Height = Height * Rk;
                // Placing the rectangle at F0*(1-Rk) keeps the fixed point in place, because its
                // offset inside the copy is F0*Rk and F0*(1-Rk)+F0*Rk=F0. For example, a 200x100
                // image with point (100,50) and Scale 0.8 gives a first copy of 160x80 at (20,10).
                dRectangleF.X = F0x * (1 - Rk);
                dRectangleF.Y = F0y * (1 - Rk);
                g.DrawImage(b0, dRectangleF);
                // The loop ends after drawing the first copy whose shorter side is 5 pixels or
                // less. For the 200x100 example this is N=14, since 100*0.8^13≈5.5 but
                // 100*0.8^14≈4.4. A Scale of 0 draws one empty copy and stops.
                LengthR = MinSize * Rk;
            } while (LengthR > 5);
            g.Dispose();
            b0.Dispose();
            return true;
        }
        #endregion 平移

        #region 平移 高质量
        /// <summary>
        /// Uses the same checks, placement and stopping rule as ApplyZoomTrail. The difference is
        /// that copy n is resized to Scale^n and then rotated by n*Angle, so the nested copies
        /// twist further as they shrink.
        /// </summary>
        public static bool ApplyNestedShrink(ref Bitmap b, float Scale, float Angle, float F0x, float F0y) {
            if (b.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb) {
                return false;
            }
            float Wide = b.Width;
            float Height = b.Height;
            float MinSize = Math.Min(Wide, Height);
            if (F0x < 0 | F0x > Wide | F0y < 0 | F0y > Height) {
                return false;
            }
            if (Scale >= 1 | Scale < 0) {
                return false;
            }
            Bitmap b0 = b.Clone() as Bitmap;
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(b);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            int n = 0;
            float rk, lengthR;
            Bitmap bs, bb;
            System.Drawing.RectangleF drf0 = new RectangleF(0, 0, Wide, Height);
            do {
                n++;
                rk = (float)Math.Pow(Scale, n);
                // Both bs and bb are created anew on every pass and released by DisposeAll further
                // down, so only b0 and g live across the loop.
                bs = Resize(b0, rk, System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic);
                bb = RotateWithBackground(bs, Angle * n, Color.Transparent);
                drf0.Width = bb.Width;
                drf0.Height = bb.Height;
                // The rotated bitmap bb can differ in size from bs. Shifting it by half the size
                // difference puts its centre where the centre of the unrotated copy would be, so
                // each copy turns about its own centre.
                drf0.X = F0x * (1 - rk) + (bs.Width - bb.Width) / 2.0F;
                drf0.Y = F0y * (1 - rk) + (bs.Height - bb.Height) / 2.0F;
                g.DrawImage(bb, drf0);
                DisposeAll(bs, bb);
                lengthR = MinSize * rk;
            } while (lengthR > 5);
            g.Dispose();
            b0.Dispose();
            return true;
        }
        #endregion 平移 高质量

        #region 印象派(Pointillize)
        /// <summary>
        /// Builds a new two-colour 1bpp image and leaves b untouched. The input is copied to gray
        /// and optionally contrast-stretched. Each pixel is then thresholded against a tiled
        /// matrix, and its rounding error is spread to later neighbours. B02 stays null when the
        /// method returns false.
        /// </summary>
        public static bool DitherToPalette(System.Drawing.Bitmap b, DitherMatrixKind gridType, DiffusionKind difType, bool KnockOut, Color baseColor, Color foreColor, out Bitmap B02) {
            B02 = null;
            if (b.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb) {
                return false;
            }
            int W = b.Width;
            int H = b.Height;
            Bitmap b0 = (Bitmap)b.Clone();
            ConvertToIndexedGray(ref b0);
            if (KnockOut) {
                StretchGrayContrast(ref b0);
            }
            // Each threshold matrix is square, and the tiling below depends on that because it
            // uses one size w for both axes.
            byte[,] gridD = new byte[,] { { 51, 204 }, { 153, 102 } };
            byte[,] grid0Drum = new byte[,] { { 131, 182, 105 }, { 157, 236, 26 }, { 79, 210, 52 } };
            byte[,] grid0Floyd = new byte[,] { { 64, 128, 64 }, { 128, 196, 128 }, { 64, 128, 64 } };
            byte[,] gridBayer = new byte[,] { { 15, 195, 60, 240 }, { 135, 75, 180, 120 }, { 45, 225, 30, 210 }, { 165, 105, 150, 90 } };
            byte[,] gridLine = new byte[,] { { 51, 102, 204, 153 }, { 204, 153, 51, 102 }, { 153, 204, 102, 51 }, { 102, 51, 153, 204 } };
            byte[,] gridx = new byte[,] { { 51, 102, 204, 153 }, { 204, 153, 51, 102 }, { 102, 51, 153, 204 }, { 153, 204, 102, 51 } };
            // gridD is kept when gridType matches none of the cases. Likewise, DifStucki is kept
            // for an unmatched difType.
            byte[,] grid = gridD;
            switch (gridType) {
                case DitherMatrixKind.gridD: grid = gridD; break;
                case DitherMatrixKind.grid0Drum: grid = grid0Drum; break;
                case DitherMatrixKind.grid0Floyd: grid = grid0Floyd; break;
                case DitherMatrixKind.gridBayer: grid = gridBayer; break;
                case DitherMatrixKind.gridLine: grid = gridLine; break;
                case DitherMatrixKind.gridx: grid = gridx; break;
            }
            // The first row of each diffusion table is the current row, and its middle column is
            // the current pixel; later rows go downward. An entry of -1 marks a position that
            // receives no error, and every other entry is that neighbour's share of the error.
            double[,] DifSteinberg = new double[,] { { -1, -1, 7d / 16 }, { 3d / 16, 5d / 16, 1d / 16 } };
            double[,] DifStucki = new double[,] { { -1, -1, -1, 8d / 42, 4d / 42 }, { 2d / 42, 4d / 42, 8d / 42, 4d / 42, 2d / 42 }, { 1d / 42, 2d / 42, 4d / 42, 2d / 42, 1d / 42 } };
            double[,] DifJainis_Ninke = new double[,] { { -1, -1, -1, 7d / 48, 5d / 48 }, { 3d / 48, 5d / 48, 7d / 48, 5d / 48, 3d / 48 }, { 1d / 48, 3d / 48, 5d / 48, 3d / 48, 1d / 48 } };
            double[,] DifSierra = new double[,] { { -1, -1, -1, 5d / 32, 3d / 32 }, { 2d / 32, 4d / 32, 5d / 32, 4d / 32, 2d / 32 }, { -1, 2d / 32, 3d / 32, 2d / 32, -1 } };
            double[,] dif = DifStucki;
            switch (difType) {
                case DiffusionKind.DifSteinberg: dif = DifSteinberg; break;
                case DiffusionKind.DifStucki: dif = DifStucki; break;
                case DiffusionKind.DifJainis_Ninke: dif = DifJainis_Ninke; break;
                case DiffusionKind.DifSierra: dif = DifSierra; break;
            }
            int dH = dif.GetLength(0);//差分矩阵的行数
            int dW = dif.GetLength(1);//差分矩阵的列数
            // Every table has an odd width, so the middle column exists. A 5-wide table gives
            // shiftDif 2, covering x-2..x+2, and the 3-wide table gives 1.
            int shiftDif = (dW - 1) / 2;//差分矩阵的中间的位置
            B02 = new Bitmap(W, H, System.Drawing.Imaging.PixelFormat.Format1bppIndexed);
            int w = grid.GetLength(0);
            GrayPixelReader p0 = new GrayPixelReader(b0);
            BitPixelWriter r0 = new BitPixelWriter(B02);
            int i, j;
            byte Gray0;
            bool IsW;
            double Error;
            int x0, y0;
            for (j = 0; j < H; j++) {
                for (i = 0; i < W; i++) {
                    Gray0 = p0[i, j];
                    // The matrix is tiled by j % w and i % w. A pixel is set only when its gray
                    // value is strictly above the matrix entry, so a value equal to the entry
                    // stays unset.
                    IsW = Gray0 > grid[j % w, i % w];
                    r0[i, j] = IsW;
                    // Error is how far the chosen level missed the gray value. Gray 100 set to 255
                    // gives -155, which pushes neighbours darker. Gray 100 left at 0 gives +100,
                    // which pushes them lighter.
                    if (IsW) {
                        Error = Gray0 - 255;
                    } else {
                        Error = Gray0;
                    }
                    // With the 3-wide table, the row-0 entries for x-1 and x are -1, so only (x+1,
                    // y) gets its share there, e.g. -155*7/16≈-67.8. Row 1 spreads to x-1..x+1 on
                    // the next line. Because the -1 entries cover the current pixel and everything
                    // left of it in row 0, error only reaches pixels that are still ahead in
                    // row-major order.
                    for (y0 = 0; y0 < dH; y0++) {
                        for (x0 = -shiftDif; x0 <= shiftDif; x0++) {
                            int targetX = i + x0;
                            if (targetX < 0 | targetX > W - 1) { continue; }
                            int targetY = j + y0;
                            // No table reaches upward, so no check for targetY below 0 is needed.
                            if (targetY > H - 1) { continue; }
                            if (dif[y0, x0 + shiftDif] >= 0) {
                                // The adjusted value is clamped and written back into the gray
                                // copy, so it is what the threshold test reads when the scan
                                // reaches that pixel.
                                p0[targetX, targetY] = ClampToByte(p0[targetX, targetY] + (Error * dif[y0, x0 + shiftDif]));
                            }
                        }
                    }
                }
            }
            // The gray copy and both accessors are released here, while B02 itself is handed to
            // the caller.
            DisposeAll(r0, p0, b0);
            // The palette is read, edited and assigned back as a whole. Entry 0 becomes baseColor
            // and entry 1 becomes foreColor.
            System.Drawing.Imaging.ColorPalette p = B02.Palette;
            p.Entries[0] = baseColor;
            p.Entries[1] = foreColor;
            B02.Palette = p;
            return true;
        }
        #endregion 印象派(Pointillize)

        #region 改变大小
        /// <summary>
        /// Skews the image into a wider or taller canvas. Scale is the shift in pixels, and its
        /// sign picks which edge moves. The pixel format is not checked here.
        /// </summary>
        public static bool ExpandCanvasWithShift(ref Bitmap b, float Scale, ShiftDirection sk, Color foreColor) {
            if (Scale == 0) {
                return false;
            }
            int wide = b.Width;
            int height = b.Height;
            // The three points are the destinations of the source's upper-left, upper-right and
            // lower-left corners. DrawImage with such a triple maps the image onto the
            // parallelogram they define.
            PointF p1 = new PointF(0, 0);
            PointF p2 = new PointF(wide, 0);
            PointF p3 = new PointF(0, height);
            PointF[] p = null;
            Bitmap b0 = null;
            switch (sk) {
                case ShiftDirection.Horizontal: {
                        if (foreColor == Color.Transparent) {
                            // A Transparent foreColor selects an ARGB canvas that is never
                            // cleared, so the uncovered corners stay transparent. Any other colour
                            // gives a 24bpp canvas filled with that colour. The +0.5 rounds a
                            // fractional shift, so width 100 with Scale 20.6 gives 121.
                            b0 = new Bitmap((int)(wide + Math.Abs(Scale) + 0.5), height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        } else {
                            b0 = new Bitmap((int)(wide + Math.Abs(Scale) + 0.5), height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                        }
                        // With width 100 and Scale 20, the canvas is 120 wide, the top edge runs
                        // from 20 to 120 and the bottom edge from 0 to 100. A Scale of -20 moves
                        // only the lower-left corner to 20 instead, so the bottom leans right.
                        if (Scale > 0) {
                            p1.X += Scale; p2.X += Scale;
                        } else {
                            p3.X -= Scale;
                        }
                        break;
                    }
                case ShiftDirection.Vertical: {
                        if (foreColor == Color.Transparent) {
                            b0 = new Bitmap(wide, (int)(height + Math.Abs(Scale) + 0.5), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        } else {
                            b0 = new Bitmap(wide, (int)(height + Math.Abs(Scale) + 0.5), System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                        }
                        // A positive Scale lowers the upper-right corner, so the right edge drops.
                        // A negative Scale lowers p1 and p3, so the left edge drops instead.
                        if (Scale > 0) {
                            p2.Y += Scale;
                        } else {
                            p1.Y -= Scale; p3.Y -= Scale;
                        }
                        break;
                    }
            }
            p = new PointF[] { p1, p2, p3 };
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(b0);
            if (foreColor != Color.Transparent) {
                g.Clear(foreColor);
            }
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.DrawImage(b, p);
            g.Dispose();
            // b is disposed and then replaced, so any other reference the caller kept to the old
            // bitmap points at a disposed object.
            b.Dispose();
            b = b0;
            return true;
        }
        #endregion 改变大小

        #region 蝴蝶效应
        /// <summary>
        /// Pixels at or beyond radius from the centre are resampled from the circle of that radius,
        /// along their line to the centre. Pixels inside the circle keep their values.
        /// </summary>
        public static bool ApplySwirl(ref Bitmap b, double Cx, double Cy, double radius) {
            if (b.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb) {
                return false;
            }
            int wide = b.Width;
            int height = b.Height;
            // When both coordinates are 0, the image centre is used instead, so the corner (0,0)
            // cannot be chosen as the centre.
            if (Cx == 0 & Cy == 0) {
                Cx = wide / 2.0;
                Cy = height / 2.0;
            }
            Bitmap b0 = b.Clone() as Bitmap;
            // RectangleF.Contains excludes the right and bottom edges, so accepted sample points
            // lie in [0, wide-1) × [0, height-1). This leaves room for a neighbour at +1.
            System.Drawing.RectangleF dRectangleF = new RectangleF(0, 0, wide - 1, height - 1);
            double distance;
            double angle;
            double shiftX;
            double shiftY;
            PixelBuffer p0 = new PixelBuffer(b0);
            PixelBuffer p1 = new PixelBuffer(b);
            for (int j = 0; j < height; j++) {
                for (int i = 0; i < wide; i++) {
                    distance = Math.Sqrt((i - Cx) * (i - Cx) + (j - Cy) * (j - Cy));
                    // With centre (50,50) and radius 30, pixel (100,50) is 50 away. Its distance
                    // is clamped to 30 at angle 0, so it samples (80,50). Every pixel on one ray
                    // beyond the rim samples the same rim point, which produces radial streaks.
                    if (distance >= radius) {
                        distance = radius;
                        angle = Math.Atan2(j - Cy, i - Cx);
                        shiftX = distance * Math.Cos(angle) + Cx;
                        shiftY = distance * Math.Sin(angle) + Cy;
                        if (dRectangleF.Contains(new PointF((float)shiftX, (float)shiftY))) {
                            // Reads come from p0 over the clone and writes go to p1 over b, so no
                            // written pixel feeds a later sample.
                            SampleBilinear(p1, p0, i, j, shiftX, shiftY);
                        }
                    }
                }
            }
            DisposeAll(p1, p0, b0);
            return true;
        }
        #endregion 蝴蝶效应

        #region 局部对比度增幅(提高清晰度)
        /// <summary>
        /// Sharpens the image by adding back each pixel's difference from a blurred copy, scaled by
        /// alpha percent.
        /// </summary>
        public static bool ApplyErrorDiffusionBlend(ref Bitmap b, int TreeN, int alpha) {
            if (b.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb) {
                return false;
            }
            // TreeN is the blur setting handed to GaussianBlur and is accepted only from 0 to 15.
            if (TreeN < 0 | TreeN > 15) {
                return false;
            }
            if (alpha < 0) {
                return false;
            }
            int wide = b.Width;
            int height = b.Height;
            // alpha is a percentage: 50 gives 0.5 and 200 gives 2.0. There is no upper limit.
            double alphaD = alpha * 1.0 / 100.0;
            Bitmap b0 = b.Clone() as Bitmap;
            GaussianBlur(ref b0, TreeN);
            PixelBuffer pp0 = new PixelBuffer(b0);
            PixelBuffer p = new PixelBuffer(b);
            // The loops stop one short of the width and the height, so the last column and the
            // last row keep their original values.
            for (int j = 0; j < height - 1; j++) {
                for (int i = 0; i < wide - 1; i++) {
                    pp0.SelectPixel(i, j);//均值
                    p.SelectPixel(i, j);//原始
                    //Unsharp Mask
                    p.Blue = ClampToByte(p.Blue + alphaD * (p.Blue - pp0.Blue));
                    p.Green = ClampToByte(p.Green + alphaD * (p.Green - pp0.Green));
                    p.Red = ClampToByte(p.Red + alphaD * (p.Red - pp0.Red));
                }
            }
            DisposeAll(p, pp0, b0);
            return true;
        }
        #endregion 局部对比度增幅

        #region 贴图
        public static TextureBrush CreateRotatedTextureBrush(Bitmap b, float Angle) {
            // Returns a brush that tiles b, rotated by Angle degrees. The caller owns the brush
            // and must dispose it.
            TextureBrush tb = new TextureBrush(b);
            tb.RotateTransform(Angle);
            return tb;
        }

        /// <summary>
        /// 用旋转的斜线纹理按灰度分层覆盖底色,生成网纹效果
        /// </summary>
        /// <param name="DoLargeSquare">True为大方块格子,False为小方块格子</param>
        /// <param name="bgColor">格子的颜色</param>
        /// <param name="baseColor">底色</param>
        public static bool ApplyHatchOverlay(ref Bitmap b, bool DoLargeSquare, Color bgColor, Color baseColor) {
            if (b.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb) {
                return false;
            }
            int wide = b.Width;
            int height = b.Height;
            // b itself is converted to gray and stretched in place, and those gray values decide
            // how strongly each hatch layer shows.
            ConvertToIndexedGray(ref b);
            StretchGrayContrast(ref b);
            Graphics g;
            // Each of the four small tiles holds one line drawn in bgColor on white. The brushes
            // alternate between the two angles through i % 2.
            Bitmap[] b0 = new Bitmap[4];//构造底片
            TextureBrush[] tb = new TextureBrush[4];
            if (DoLargeSquare) {
                Pen pen = new Pen(bgColor, 1.8f);//笔的粗细
                pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Center;
                PointF[] p0 = new PointF[] { new PointF(0, 0.5f), new PointF(0.5f, 0), new PointF(0, 2.5f), new PointF(2.5f, 0) };//线段开始坐标(左方)
                PointF[] p1 = new PointF[] { new PointF(4, 0.5f), new PointF(0.5f, 4), new PointF(4, 2.5f), new PointF(2.5f, 4) };//线段结束坐标(右方)
                float[] ag = new float[] { -37, -53 };//角度
                for (int i = 0; i < 4; i++) {
                    b0[i] = new Bitmap(4, 4, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    g = System.Drawing.Graphics.FromImage(b0[i]);
                    g.Clear(Color.White);
                    g.DrawLine(pen, p0[i], p1[i]);
                    g.Dispose();
                    tb[i] = CreateRotatedTextureBrush(b0[i], ag[i % 2]);
                }
                pen.Dispose();
            } else {
                Pen pen = new Pen(bgColor, 2.2f);//笔的粗细
                pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Center;
                Point[] p0 = new Point[] { new Point(0, 1), new Point(1, 0), new Point(0, 4), new Point(4, 0) };//线段开始坐标(左方)
                // The line end coordinates run to 9, past the 6x6 tile, so each line is clipped
                // and spans the whole tile.
                Point[] p1 = new Point[] { new Point(9, 1), new Point(1, 9), new Point(9, 4), new Point(4, 9) };//线段结束坐标(右方)
                float[] ag = new float[] { -30, -60 };//角度
                for (int i = 0; i < 4; i++) {
                    b0[i] = new Bitmap(6, 6, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    g = System.Drawing.Graphics.FromImage(b0[i]);
                    g.Clear(Color.White);
                    g.DrawLine(pen, p0[i], p1[i]);
                    g.Dispose();
                    tb[i] = CreateRotatedTextureBrush(b0[i], ag[i % 2]);
                }
                pen.Dispose();
            }
            // b1 starts filled with baseColor and receives the four layers in order.
            Bitmap b1 = new Bitmap(wide, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);//成品
            Graphics gb1 = System.Drawing.Graphics.FromImage(b1);
            gb1.Clear(baseColor);
            // Layer i shows only where the gray value is strictly below th[i], so darker pixels
            // collect more layers. Gray 200 gets only layer 0, while gray 30 gets all four.
            byte[] th = new byte[] { 255, 191, 128, 64 };//灰度阈值
            GrayPixelReader p = new GrayPixelReader(b);
            for (int i = 0; i < 4; i++) {
                Bitmap b3 = new Bitmap(wide, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                g = System.Drawing.Graphics.FromImage(b3);
                g.FillRectangle(tb[i], 0, 0, wide, height);
                g.Dispose();
                tb[i].Dispose();
                b0[i].Dispose();
                ChannelPixelAccessor p1 = new ChannelPixelAccessor(b3);
                for (int j = 0; j < height; j++) {
                    for (int k = 0; k < wide; k++) {
                        if (p[k, j] < th[i]) {
                            // Alpha is how far the tile's red channel lies below 255, multiplied
                            // by how far the gray value lies below the threshold. The white tile
                            // background therefore stays transparent, and a bgColor whose red is
                            // 255 shows no line at all. For a black line at gray 64 on layer 0,
                            // alpha is 255*(1-64/255)≈191.
                            p1[k, j, ColorChannel.Alpha] = ClampToByte((255 - p1[k, j, ColorChannel.Red]) * ((1 - p[k, j] / (double)th[i])));
                        } else {
                            p1[k, j, ColorChannel.Alpha] = 0;
                        }
                    }
                }
                p1.Dispose();
                // The partly transparent layer is composited over b1, which holds the colour of
                // the earlier layers.
                gb1.DrawImageUnscaled(b3, 0, 0);
                b3.Dispose();
            }
            p.Dispose();
            b.Dispose();
            gb1.Dispose();
            // The gray b is disposed, and the caller receives b1 instead.
            b = b1;
            return true;
        }
        #endregion 贴图

        #region 湍流
        /// <summary>
        /// 湍流
        /// </summary>
        /// <param name="wave">波形方式</param>
        /// <param name="Amount">最大幅度X</param>
        /// <param name="freq">频率Y</param>
        public static bool ApplyWave(ref Bitmap b, WaveAxis wave, double Amount, double freq) {
            if (b.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb) {
                return false;
            }
            int wide = b.Width;
            int height = b.Height;
            int border = 1;
            // Amount is the displacement in pixels, and freq is degrees of phase per pixel. With
            // Amount 5 and freq 10 in SIN mode, column 9 gives sin(90°)=1, so row j samples row
            // j+5, and column 18 is unshifted.
            double xmaxd = Amount;
            double ymaxd = freq;
            double radiansPerDegree = Math.PI / 180.0;
            double xx, yy;
            System.Drawing.RectangleF dRectangleF = new RectangleF(0, 0, wide - 1, height - 1);
            // A padded copy with a gray border, so that samples near the edge still have
            // neighbours. Every sample coordinate is shifted by border to match.
            Bitmap b0 = new Bitmap(wide + border * 2, height + border * 2, b.PixelFormat);//填充以后的底版
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(b0);
            g.Clear(Color.Gray);
            g.DrawImageUnscaled(b, border, border);
            g.Dispose();
            PixelBuffer p1 = new PixelBuffer(b0);
            PixelBuffer p = new PixelBuffer(b);
            for (int j = 0; j < height; j++) {
                for (int i = 0; i < wide; i++) {
                    xx = i;
                    yy = j;
                    // SIN shifts vertically by column, XOR shifts horizontally by row, and XOY
                    // does both with the same amplitude and frequency. Any other value leaves xx
                    // and yy unchanged, so the pixel is copied as it is.
                    switch (wave) {
                        case WaveAxis.SIN: {
                                yy = j + xmaxd * Math.Sin(ymaxd * radiansPerDegree * i);
                                break;
                            }
                        case WaveAxis.XOR: {
                                xx = i + xmaxd * Math.Sin(ymaxd * radiansPerDegree * j);
                                break;
                            }
                        case WaveAxis.XOY: {
                                xx = i + xmaxd * Math.Sin(ymaxd * radiansPerDegree * j);
                                yy = j + xmaxd * Math.Sin(ymaxd * radiansPerDegree * i);
                                break;
                            }
                    }
                    if (dRectangleF.Contains(new System.Drawing.PointF((float)xx, (float)yy))) {
                        xx += border; yy += border;
                        SampleBilinear(p, p1, i, j, xx, yy);
                    } else {
                        // Points outside the image are clamped to the nearest edge before
                        // sampling, so the edges stretch rather than showing the gray border.
                        if (xx < 0) { xx = 0; }
                        if (xx > wide - 1) { xx = wide - 1; }
                        if (yy < 0) { yy = 0; }
                        if (yy > height - 1) { yy = height - 1; }
                        xx += border; yy += border;
                        SampleBilinear(p, p1, i, j, xx, yy);
                    }
                }
            }
            DisposeAll(p, p1, b0);
            return true;
        }
        #endregion 湍流

        #region 扭曲        
        /// <summary>
        /// 扭曲
        /// </summary>
        /// <param name="Amount">最大偏移量(像素),0为不变形</param>
        public static bool ApplyRandomJitter(ref Bitmap b, double Amount) {
            if (b.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb) {
                return false;
            }
            int wide = b.Width;
            int height = b.Height;
            // The copy is padded with a 2-pixel gray border, and every sample coordinate is
            // shifted by that border below.
            int border = 2;
            Bitmap b0 = new Bitmap(wide + border * 2, height + border * 2, b.PixelFormat);//填充以后的底版
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(b0);
            g.Clear(Color.Gray);
            g.DrawImageUnscaled(b, border, border);
            g.Dispose();
            System.Drawing.RectangleF dRectangleF = new RectangleF(0, 0, wide - 1, height - 1);
            double xx, yy;
            System.Random _Random = new Random();
            PixelBuffer p1 = new PixelBuffer(b0);
            PixelBuffer p = new PixelBuffer(b);
            for (int j = 0; j < height; j++) {
                for (int i = 0; i < wide; i++) {
                    // Next(201) yields 0..200, so the factor runs from -1.00 to +1.00 in steps of
                    // 0.01. Each axis is therefore offset by at most Amount pixels; Amount 3 moves
                    // a sample up to 3 pixels each way.
                    xx = i + Amount * ((_Random.Next(201) - 100) * 0.01);
                    yy = j + Amount * ((_Random.Next(201) - 100) * 0.01);
                    // A sample that lands outside the image leaves that pixel unchanged, unlike
                    // ApplyWave, which clamps the point to the edge.
                    if (dRectangleF.Contains(new System.Drawing.PointF((float)xx, (float)yy))) {
                        xx += border; yy += border;
                        SampleBilinear(p, p1, i, j, xx, yy);
                    }
                }
            }
            DisposeAll(p, p1, b0);
            return true;
        }
        #endregion 扭曲

        #region 淡化
        /// <summary>
        /// Replaces b with a 32bpp copy whose alpha is Amount percent of 255 everywhere. The pixel
        /// format is not checked, and the old b is disposed.
        /// </summary>
        public static bool SetOpacity(ref Bitmap b, int Amount) {
            int wide = b.Width;
            int height = b.Height;
            Bitmap b0 = new Bitmap(wide, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Graphics g = System.Drawing.Graphics.FromImage(b0);
            // The colours are copied first, and then every alpha is overwritten, so any alpha the
            // source had is discarded.
            g.DrawImageUnscaled(b, 0, 0);
            g.Dispose();
            // Integer arithmetic: Amount 40 gives 10200/100=102. Values outside 0..100 are not
            // clamped, and the cast keeps only the low 8 bits, so 110 gives 280, which becomes 24.
            byte alpha = (byte)(255 * Amount / 100);
            ChannelPixelAccessor p = new ChannelPixelAccessor(b0);
            for (int j = 0; j < height; j++) {
                for (int i = 0; i < wide; i++) {
                    p[i, j, ColorChannel.Alpha] = alpha;
                }
            }
            p.Dispose();
            b.Dispose();
            b = b0;
            return true;
        }
        #endregion 淡化

        #region 风格化
        /// <summary>
        /// 风格化
        /// </summary>
        /// <param name="Density">矩形宽度</param>
        /// <param name="n">矩形高度</param>
        /// <param name="m">矩形数量</param>
        public static bool ApplyScatteredCards(ref Bitmap b, int Density, int n, int m) {
            if (b.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb) {
                return false;
            }
            int wide = b.Width;
            int height = b.Height;
            // r is half the shorter card side. Centres are drawn from [r, size-r), which keeps
            // each centre at least r pixels from every edge.
            int r = (int)Math.Min(Density * 0.5F, n * 0.5F);
            Bitmap b0 = b.Clone() as Bitmap;
            // The texture is a copy faded to alpha 102, so each card is translucent and
            // overlapping cards build up.
            SetOpacity(ref b0, 40);
            float x1, y1;
            System.Drawing.RectangleF drf0 = new RectangleF(0, 0, (float)Density, (float)n);
            System.Drawing.Drawing2D.GraphicsPath gp;
            float angle;
            System.Drawing.Drawing2D.Matrix mx;
            // The brush has no transform of its own, so a filled card shows b0 at the same
            // coordinates. Each card therefore reveals the part of the image beneath it, even when
            // the card is rotated.
            TextureBrush tb = new TextureBrush(b0);
            System.Random r0 = new Random();
            Graphics g = System.Drawing.Graphics.FromImage(b);
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // b is cleared before the cards are drawn, so the original pixels survive only where
            // cards cover them.
            g.Clear(Color.FromArgb(244, 244, 244));
            for (int i = 0; i < m; i++) {
                //求点坐标                
                x1 = r0.Next(r, wide - r);
                y1 = r0.Next(r, height - r);
                // Angles are multiples of 18 from 0 to 162 degrees.
                angle = r0.Next(10) * 18;
                //创建矩形
                drf0.X = x1 - Density / 2; drf0.Y = y1 - n / 2;
                gp = new System.Drawing.Drawing2D.GraphicsPath();
                gp.AddRectangle(drf0);
                mx = new System.Drawing.Drawing2D.Matrix();
                mx.RotateAt(angle, new PointF(x1, y1));//绕矩形中心旋转                     
                gp.Transform(mx);
                g.FillPath(tb, gp);
                DisposeAll(mx, gp);
            }
            DisposeAll(g, tb, b0);
            return true;
        }
        #endregion 风格化

        #region 方向模糊
        public static bool ApplyDirectionalBlur(ref Bitmap b, int TreeN, double Angle) {
            if (b.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb) {
                return false;
            }
            // TreeN is the number of extra samples taken along the direction. Values below 2 are
            // rejected.
            if (TreeN < 2) {
                return false;
            }
            int W = b.Width;
            int H = b.Height;
            // Adding 180 reverses the direction, so samples are taken opposite to Angle. With
            // Angle 0, cos is -1 and sin is about 0, so the offsets are (-1,0), (-2,0) and so on:
            // each pixel is averaged with the TreeN pixels to its left.
            Angle += 180;
            double sinx = Math.Sin(Angle * Math.PI / 180.0);
            double cosx = Math.Cos(Angle * Math.PI / 180.0);
            int[] x0 = new int[TreeN];
            int[] y0 = new int[TreeN];
            for (int i = 0; i < TreeN; i++) {
                // Floor(v+0.5) rounds to the nearest integer, so the tiny nonzero sine of 180°
                // becomes 0.
                x0[i] = (int)Math.Floor(cosx * (i + 1) + 0.5);
                y0[i] = (int)Math.Floor(sinx * (i + 1) + 0.5);
            }
            Bitmap b0 = b.Clone() as Bitmap;
            PixelBuffer p0 = new PixelBuffer(b0);
            PixelBuffer p = new PixelBuffer(b);
            int xx, yy, x1;
            for (yy = 0; yy < H; yy++) {
                for (xx = 0; xx < W; xx++) {
                    p0.SelectPixel(xx, yy);
                    int B0 = p0.Blue, G0 = p0.Green, R0 = p0.Red;
                    x1 = 1;
                    for (int i = 1; i <= TreeN; i++) {
                        int x11 = xx + x0[i - 1], y11 = yy + y0[i - 1];
                        // Samples outside the image are skipped. x1 starts at 1 for the pixel
                        // itself and counts only the samples actually added, so with TreeN 4 and
                        // angle 0, column 1 is divided by 2.
                        if (x11 < 0 | x11 > W - 1 | y11 < 0 | y11 > H - 1) {
                            continue;
                        }
                        p0.SelectPixel(x11, y11);
                        B0 += p0.Blue;
                        G0 += p0.Green;
                        R0 += p0.Red;
                        x1++;
                    }
                    p.SelectPixel(xx, yy);
                    // The integer division truncates the average.
                    p.Blue = (byte)(B0 / x1);
                    p.Green = (byte)(G0 / x1);
                    p.Red = (byte)(R0 / x1);
                }
            }
            DisposeAll(p, p0, b0);
            return true;
        }
        #endregion 方向模糊

        #region 球化
        /// <summary>
        /// 绘制渐变球
        /// </summary>
        public static Bitmap CreateGradientBitmap(int wide, int height, int bia, float Angle) {
            Bitmap b = new Bitmap(wide, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            // The gradient runs from black at y=0 to white at y=bia. SetSigmaBellShape(0.5) puts
            // the white peak in the middle of that span, with black at both ends. The whole
            // pattern is turned by Angle, and the brush repeats it beyond that span to fill the
            // rectangle. The caller owns the returned bitmap.
            System.Drawing.Drawing2D.LinearGradientBrush gb = new System.Drawing.Drawing2D.LinearGradientBrush(
                                        new System.Drawing.Point(0, 0),
                                        new System.Drawing.Point(0, bia),
                                        Color.Black, Color.White);
            gb.SetSigmaBellShape(0.5F);
            gb.RotateTransform(Angle);
            Graphics g = System.Drawing.Graphics.FromImage(b);
            g.FillRectangle(gb, new Rectangle(0, 0, wide, height));
            g.Dispose();
            gb.Dispose();
            return b;
        }

        /// <summary>
        /// 球化
        /// </summary>
        /// <param name="Amount">偏移值</param>
        /// <param name="Angle">角度</param>
        /// <param name="Radius">偏移倍数</param>
        public static bool ApplyRelief(ref Bitmap b, int Amount, float Angle, float Radius, Color sa, Color ba) {
            if (b.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb) {
                return false;
            }
            int wide = b.Width;
            int height = b.Height;
            // c is the largest offset in pixels: Amount 10 and Radius 1.5 give 15, and the cast
            // truncates any fraction.
            int c = (int)(Amount * Radius);
            double x2, y2, n2;
            // The gradient axis starts at 90° and is turned by Angle, so adding 90 makes every
            // offset run along that axis.
            double ad = Angle + 90;
            double sinx = Math.Sin(ad * Math.PI / 180);
            double cosx = Math.Cos(ad * Math.PI / 180);
            Bitmap b0 = b.Clone() as Bitmap;
            ConvertToIndexedGray(ref b0);
            StretchGrayContrast(ref b0);
            // The gradient bitmap is padded by c+1 on each side. Adding c+1 to a coordinate that
            // can move by ±c keeps every sample at 1 or more and inside the bitmap.
            Bitmap b1 = CreateGradientBitmap(wide + c * 2 + 2, height + c * 2 + 2, Amount, Angle);//绘制临时图片                    
            GrayPixelReader p0 = new GrayPixelReader(b0);
            PixelBuffer p2 = new PixelBuffer(b1);
            PixelBuffer p = new PixelBuffer(b);
            for (int j = 0; j < height; j++) {
                for (int i = 0; i < wide; i++) {
                    // Darker pixels shift furthest: gray 0 gives c and gray 255 gives 0. With
                    // c=15, gray 51 gives 15*204/255=12.
                    n2 = c * (255d - p0[i, j]) / 255d;//球体层次当前点的偏移量
                    x2 = i + n2 * cosx;
                    y2 = j + n2 * sinx;
                    // Every pixel of b is replaced by a value sampled from the gradient, so the
                    // input colours affect the result only through the gray offsets.
                    SampleBilinear(p, p2, i, j, x2 + c + 1, y2 + c + 1);
                }
            }
            DisposeAll(p, p2, p0, b1, b0);
            // The sampled result is converted to gray, and then ApplyGradientPalette is applied
            // with sa and ba.
            ConvertToIndexedGray(ref b);
            ApplyGradientPalette(b, sa, ba);
            return true;
        }
        #endregion 球化

        #region 马赛克        
        /// <summary>
        /// 马赛克,分块中混淆原像素
        /// </summary>
        /// <param name="maxN">分块边长(2-30)</param>
        public static bool ShuffleTiles(ref Bitmap b, int maxN) {
            if (b.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb) {
                return false;
            }
            if (maxN < 2 | maxN > 30) {
                return false;
            }
            int wide = b.Width;
            int height = b.Height;
            // These buffers are sized for one full tile and are reused for every tile.
            int leng = maxN * maxN;
            byte[] b1 = new byte[leng];
            byte[] g1 = new byte[leng];
            byte[] r1 = new byte[leng];
            int[] index = new int[leng];//从0开始
            int x0;
            System.Random r0 = new Random();
            int y0, y1;
            PixelBuffer p = new PixelBuffer(b);
            // Tiles start at multiples of maxN. Tiles at the right and bottom edges may be
            // partial.
            for (int y = 0; y < height; y += maxN) {
                for (int x = 0; x < wide; x += maxN) {
                    //取出当前区域
                    x0 = 0;
                    for (int yy = y; yy < y + maxN; yy++) {
                        for (int xx = x; xx < x + maxN; xx++) {
                            // Pixels past the image are skipped, and x0 counts the pixels kept. On
                            // a 10-wide image with maxN 4, the last tile column holds only 2
                            // columns, giving 8 pixels.
                            if (xx > wide - 1 | yy > height - 1) {
                                continue;
                            }
                            p.SelectPixel(xx, yy);
                            b1[x0] = p.Blue;
                            g1[x0] = p.Green;
                            r1[x0] = p.Red;
                            x0++;
                        }
                    }
                    for (int xx = 0; xx < x0; xx++) {
                        index[xx] = xx;
                    }
                    //随机打乱x0个序号
                    for (int xx = 0; xx < x0 - 1; xx++) {
                        y0 = r0.Next(xx, x0);
                        y1 = index[xx];
                        index[xx] = index[y0];
                        index[y0] = y1;
                    }
                    x0 = 0;
                    //写回当前区域，使用混淆关系
                    for (int yy = y; yy < y + maxN; yy++) {
                        for (int xx = x; xx < x + maxN; xx++) {
                            if (xx > wide - 1 | yy > height - 1) {
                                continue;
                            }
                            p.SelectPixel(xx, yy);
                            p.Blue = b1[index[x0]];
                            p.Green = g1[index[x0]];
                            p.Red = r1[index[x0]];
                            x0++;
                        }
                    }
                }
            }
            p.Dispose();
            return true;
        }
        #endregion 马赛克

    }
}
