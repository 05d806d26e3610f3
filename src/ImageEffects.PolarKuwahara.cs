using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;


namespace ToBlog
{

    public static partial class ImageEffects
    {
        /// <summary>
        /// Inverts distance within radius r around (x, y): a pixel at distance t samples the source
        /// at distance r - t on the same ray. For example, with r = 100 a pixel 30 px from the
        /// centre takes its colour from 70 px out. Only 24bpp bitmaps are handled; any other format
        /// returns false untouched.
        /// </summary>
        public static bool ApplyTwirl(ref Bitmap b, double x, double y, double r, Color c)
        {
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }

            int w = b.Width;
            int h = b.Height;
            int d = 2;
            int i, j;
            double j1, a, y1, x1;
            // The centre falls back to the image middle only when both coordinates are zero; a
            // single zero coordinate is kept as given.
            if (x == 0 & y == 0)
            {
                x = w / 2d;
                y = h / 2d;
            }

            // The source is copied into a frame padded by d pixels of colour c, so bicubic
            // neighbours around edge samples stay inside the buffer.
            Bitmap c1 = new Bitmap(w + d * 2, h + d * 2, b.PixelFormat);
            Graphics e = Graphics.FromImage(c1);
            e.Clear(c);
            e.DrawImageUnscaled(b, d, d);
            e.Dispose();

            // Pixels outside radius r are never written in the loop, so after this clear they keep
            // colour c. With Color.Transparent they keep the original image instead.
            e = Graphics.FromImage(b);
            if (c != Color.Transparent)
            {
                e.Clear(c);
            }
            e.Dispose();

            // This accepts sample points up to one pixel beyond the image. The d = 2 padding still
            // covers their bicubic neighbourhood.
            var q = new RectangleF(-1, -1, w + 1, h + 1);

            PixelBuffer c2 = new PixelBuffer(c1);
            PixelBuffer b2 = new PixelBuffer(b);

            for (i = 0; i < h; i++)
            {
                for (j = 0; j < w; j++)
                {
                    j1 = Math.Sqrt((j - x) * (j - x) + (i - y) * (i - y));
                    if (j1 <= r)
                    {
                        j1 = r - j1;
                        a = Math.Atan2(i - y, j - x);
                        x1 = j1 * Math.Cos(a) + x;
                        y1 = j1 * Math.Sin(a) + y;
                        if (q.Contains(new PointF((float)x1, (float)y1)))
                        {
                            // The shift converts image coordinates into coordinates of the padded
                            // copy c1.
                            x1 = x1 + d;
                            y1 = y1 + d;
                            SampleBicubic(b2, c2, j, i, x1, y1);
                        }
                    }
                }
            }
            c2.Dispose();
            b2.Dispose();
            c1.Dispose();
            return true;
        }

        /// <summary>
        /// Builds a square tile of soft gradient strips and corner squares. For example, D = 20
        /// gives s = 3, s1 = 6 and tile side w1 = 52. Below D = 10 it returns null, so callers must
        /// check.
        /// </summary>
        public static TextureBrush CreateShadowBrush(int D, Color c) 
        {
            if (D < 10)
            {
                return null;
            }

            int s = (int)(D * 0.15 + 0.5);
            int s1 = s * 2;
            int w1 = D * 2 + s1 * 2;
            // The factors rise to full colour in the middle band and fade to transparent at both
            // ends, giving each strip a soft edge on both sides.
            var p1 = new[] {0.0f, 0.9f, 1.0f, 1.0f, 0.9f, 0.0f};
            var p2 = new[] {0.0f, 0.17f, 0.4f, 0.6f, 0.83f, 1.0f};
            Blend b2 = new Blend();
            b2.Factors = p1;
            b2.Positions = p2;
            Rectangle rec = new Rectangle(0, 0, D, D + s1 * 2);
            LinearGradientBrush b1 = new LinearGradientBrush(rec, c, Color.Transparent, LinearGradientMode.Vertical);
            b1.Blend = b2;
            Bitmap b = new Bitmap(D, D + s1 * 2, PixelFormat.Format32bppArgb);
            Graphics g = Graphics.FromImage(b);
            g.FillRectangle(b1, rec);
            g.Dispose();
            b1.Dispose();

            Bitmap b3 = new Bitmap(w1, w1, PixelFormat.Format32bppArgb);
            g = Graphics.FromImage(b3);

            // The first four draws place the vertical strips, partly outside the tile at the top
            // and bottom edges. After the rotation, the same strip is drawn as horizontal bars.
            g.DrawImageUnscaled(b, s, -s);
            g.DrawImageUnscaled(b, s, w1 - s);
            g.DrawImageUnscaled(b, D + s1 + s, -D - s1 - s);
            g.DrawImageUnscaled(b, D + s1 + s, D + s);
            b.RotateFlip(RotateFlipType.Rotate90FlipNone);
            g.DrawImageUnscaled(b, -D - s1 - s, s);
            g.DrawImageUnscaled(b, D + s, s);
            g.DrawImageUnscaled(b, -s, D + s1 + s);
            g.DrawImageUnscaled(b, w1 - s, D + s1 + s);
            b.Dispose();

            // Corner squares of side s1 fill the crossings of the strips at every multiple of the
            // grid, including positions cut by the tile border.
            Rectangle re = new Rectangle(-s, -s, s1, s1);
            SolidBrush br = new SolidBrush(c);
            g.FillRectangle(br, re);
            re.X = D + s;
            g.FillRectangle(br, re);
            re.X = w1 - s;
            g.FillRectangle(br, re);
            re.X = -s;
            re.Y = D + s;
            g.FillRectangle(br, re);
            re.X = D + s;
            g.FillRectangle(br, re);
            re.X = w1 - s;
            g.FillRectangle(br, re);
            re.X = -s;
            re.Y = w1 - s;
            g.FillRectangle(br, re);
            re.X = D + s;
            g.FillRectangle(br, re);
            re.X = w1 - s;
            g.FillRectangle(br, re);

            br.Dispose();
            g.Dispose();

            TextureBrush b02 = new TextureBrush(b3);
            b3.Dispose();
            return b02;
        }

        /// <summary>
        /// D is checked here before calling CreateShadowBrush, because that method returns null for
        /// D &lt; 10 and the brush is used without a null check.
        /// </summary>
        public static bool TileShadowBrush(ref Bitmap b, int D, float a, Color c)
        {
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }

            if (D < 10)
            {
                return false;
            }

            int w = b.Width;
            int h = b.Height;

            TextureBrush b3 = CreateShadowBrush(D, c);
            // Rotating the brush turns the whole tiled pattern by a degrees. The fill still covers
            // exactly the bitmap rectangle.
            b3.RotateTransform(a);

            Graphics g = Graphics.FromImage(b);
            g.FillRectangle(b3, new Rectangle(0, 0, w, h));
            g.Dispose();
            b3.Dispose();
            return true;
        }

        /// <summary>
        /// Maps the rectangular image onto a ring with inner radius r1 and outer radius r. Image
        /// columns follow the angle and rows follow the radius. When it succeeds, the caller's
        /// bitmap is disposed and replaced by a new square of side 2r + 2.
        /// </summary>
        public static bool ApplyPolarWarp(ref Bitmap b, bool u, int r, int r1, Color b1)
        {
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }

            // A ring narrower than 30 px is rejected.
            if (r - r1 < 30)
            {
                return false;
            }

            int w = b.Width;
            int h = b.Height;
            int d = r - r1;
            int b0 = 3;
            double k1;

            Bitmap b2 = new Bitmap(w + b0 * 2, h + b0 * 2, PixelFormat.Format24bppRgb);
            Graphics g = Graphics.FromImage(b2);
            g.Clear(b1);
            g.DrawImageUnscaled(b, b0, b0);
            g.Dispose();

            // The output side is (r + 2) * 2 with the centre at r + 1. For example, r = 100 gives
            // a 204 px square centred at 101.
            int j1 = (d + r1) * 2 + 2;


            Bitmap b3 = new Bitmap(j1, j1, PixelFormat.Format24bppRgb);
            double x = d + r1 + 1;
            double y = d + r1 + 1;

            g = Graphics.FromImage(b3);
            g.Clear(b1);
            g.Dispose();

            var q = new RectangleF(-1, -1, w + 1, h + 1);

            PixelBuffer b7 = new PixelBuffer(b2);
            PixelBuffer b6 = new PixelBuffer(b3);

            int j2, j3;
            const double K0 = 2 * Math.PI;
            for (j2 = 0; j2 < j1; j2++)
            {
                for (j3 = 0; j3 < j1; j3++)
                {
                    double j4 = Math.Sqrt((j3 - x) * (j3 - x) + (j2 - y) * (j2 - y));
                    double j5 = Math.Atan2(j2 - y, j3 - x);
                    j4 = j4 - r1;

                    // Atan2 ranges over -π..π, so the angle maps linearly onto columns 0..w-1.
                    k1 = (j5 + Math.PI) / K0 * (w - 1);
                    double q1;

                    if (u)
                    {
                        // The radius r1..r maps onto rows. For example, with r1 = 20 and r = 80 (d
                        // = 60), a point 50 px from the centre lies 30 px into the ring, which is
                        // the middle row. With u set, the direction is reversed so the top row
                        // lands on the outer edge.
                        q1 = (1.0 - j4 / d) * (h - 1);
                    }
                    else
                    {
                        q1 = j4 / d * (h - 1);
                    }

                    if (q.Contains(new PointF((float)k1, (float)q1)))
                    {
                        k1 = k1 + b0;
                        q1 = q1 + b0;
                        SampleBicubic(b6, b7, j3, j2, k1, q1);
                    }

                }
            }
            b7.Dispose();
            b6.Dispose();
            b2.Dispose();
            // This disposes the incoming bitmap, so no other reference to it may be used after the
            // call.
            b.Dispose();

            // A clone, since libgdiplus fails in RotateFlip on a 24bpp bitmap a Graphics drew on.
            b = (Bitmap)b3.Clone();
            b3.Dispose();
            // The final rotation orients the ring differently for each direction u.
            if (u)
            {
                b.RotateFlip(RotateFlipType.Rotate270FlipNone);
            }
            else
            {
                b.RotateFlip(RotateFlipType.Rotate90FlipX);
            }
            return true;
        }

        /// <summary>
        /// Kuwahara smoothing on an 8bpp gray image. For each pixel, four (r+1)×(r+1) quadrants
        /// that share the pixel are compared, and the one with the smallest max-min range is
        /// averaged. r must be 1..10.
        /// </summary>
        public static bool ApplyKuwaharaFilter(ref Bitmap b, int r, bool u)
        {
            if (b.PixelFormat != PixelFormat.Format8bppIndexed)
            {
                return false;
            }
            if (r < 1 | r > 10)
            {
                return false;
            }

            int w = b.Width;
            int h = b.Height;
            // d is the pixel count of one quadrant. For example, r = 2 gives 9. The sum divided by
            // d below is an integer mean.
            int d = (r + 1) * (r + 1);
            var p = new int[4];
            var cc = new Point[4];

            var rr = new Rectangle(0, 0, w - 1, h - 1);

            var x1 = new int[4];
            var x2 = new int[4];
            var y1 = new int[4];
            var y2 = new int[4];
            int c, c1, j, j1, j2, j3, k1, k2;
            double q2;

            // All reads go through the clone, so values already written to b do not affect later
            // neighbourhoods.
            Bitmap b1 = b.Clone() as Bitmap;
            GrayPixelReader b2 = new GrayPixelReader(b1);
            GrayPixelReader b3 = new GrayPixelReader(b);
            int i, j0;
            for (i = 0; i < h; i++)
            {
                for (j0 = 0; j0 < w; j0++)
                {
                    cc[0].X = j0 - r;
                    cc[0].Y = i - r;
                    x1[0] = j0 - r;
                    x2[0] = j0;
                    y1[0] = i - r;
                    y2[0] = i;
                    cc[1].X = j0 + r;
                    cc[1].Y = i - r;
                    x1[1] = j0;
                    x2[1] = j0 + r;
                    y1[1] = i - r;
                    y2[1] = i;
                    cc[2].X = j0 + r;
                    cc[2].Y = i + r;
                    x1[2] = j0;
                    x2[2] = j0 + r;
                    y1[2] = i;
                    y2[2] = i + r;
                    cc[3].X = j0 - r;
                    cc[3].Y = i + r;
                    x1[3] = j0 - r;
                    x2[3] = j0;
                    y1[3] = i;
                    y2[3] = i + r;

                    for (k1 = 0; k1 <= 3; k1++)
                    {
                        // The sentinel 1000 is above any possible gray range of 255, so quadrants
                        // whose far corner lies outside rr are never preferred over one that was
                        // measured.
                        p[k1] = 1000;
                        if (rr.Contains(cc[k1]))
                        {
                            c = 0;
                            c1 = 255;
                            for (k2 = x1[k1]; k2 <= x2[k1]; k2++)
                            {
                                for (j = y1[k1]; j <= y2[k1]; j++)
                                {
                                    j1 = b2[k2, j];
                                    if (j1 > c)
                                    {
                                        c = j1;
                                    }
                                    if (j1 < c1)
                                    {
                                        c1 = j1;
                                    }
                                }
                            }
                            p[k1] = c - c1;
                        }
                    }
                    c = 1000;
                    j2 = 0;
                    for (j3 = 0; j3 <= 3; j3++)
                    {
                        if (p[j3] < c)
                        {
                            c = p[j3];
                            j2 = j3;
                        }
                    }
                    // izriševa v b3 na i,j pozicijo, in sicer povprečje iz b2 v nekem območju x1,y1,x2,y2
                    c1 = 0;
                    for (k1 = x1[j2]; k1 <= x2[j2]; k1++)
                    {
                        for (k2 = y1[j2]; k2 <= y2[j2]; k2++)
                        {
                            c1 = c1 + b2[k1, k2];
                        }
                    }
                    if (u)
                    {
                        // With u set, the mean is blended with the current pixel. The weight is 1
                        // for a flat quadrant and drops to a floor of 0.5 as the range grows, so
                        // edges keep at least half of the original.
                        q2 = Math.Max(0.5, (255 - p[j2]) / 255.0);
                        b3[j0, i] = ClampToByte(q2 * (c1 / d) + (1 - q2) * b3[j0, i]);
                    }
                    else
                    {
                        b3[j0, i] = ClampToByte(c1 / d);
                    }
                }
            }
            b3.Dispose();
            b2.Dispose();
            b1.Dispose();
            return true;
        }

        /// <summary>
        /// Builds an inverted edge map: each pixel takes the largest RGB distance to its right-up,
        /// right, right-down and lower neighbours, so strong edges come out dark.
        /// </summary>
        public static bool ApplyEdgeMap(ref Bitmap b, bool u, bool u1)
        {
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }

            int w = b.Width;
            int h = b.Height;

            var r = new Rectangle(0, 0, w - 1, h - 1);


            var d = new double[4];

            var x = new int[4];
            var y = new int[4];


            double f;

            // The maximum colour distance is 255·√3 ≈ 441.7. Dividing by 1.732 scales it to about
            // 255, which keeps 255 minus it within the byte range.
            const double f1 = 1.732;

            byte r1, g1, b1;


            Bitmap b2 = new Bitmap(w, h, PixelFormat.Format8bppIndexed);
            MakeGrayPalette(b2);

            GrayPixelReader A1 = new GrayPixelReader(b2);
            PixelBuffer C1 = new PixelBuffer(b);

            int m, n;


            for (m = 0; m < h; m++)
            {
                for (n = 0; n < w; n++)
                {
                    C1.SelectPixel(n, m);

                    r1 = C1.Red;
                    g1 = C1.Green;
                    b1 = C1.Blue;

                    x[0] = n + 1;
                    y[0] = m - 1;
                    x[1] = n + 1;
                    y[1] = m;
                    x[2] = n + 1;
                    y[2] = m + 1;
                    x[3] = n;
                    y[3] = m + 1;

                    int n1;

                    for (n1 = 0; n1 < 4; n1++)
                    {
                        if (r.Contains(x[n1], y[n1])) // Razlike v barvah
                        {
                            C1.SelectPixel(x[n1], y[n1]);
                            d[n1] = (C1.Red - r1) * (C1.Red - r1) + (C1.Green - g1) * (C1.Green - g1) + (C1.Blue - b1) * (C1.Blue - b1);
                        }
                        else
                        {
                            // Neighbours outside the image count as zero difference, so the last
                            // row and column get edge values only from the neighbours that exist.
                            d[n1] = 0;
                        }
                    }

                    f = 0; // iskanje maximuma

                    int i;

                    for (i = 0; i < 4; i++)
                    {
                        if (d[i] > f)
                        {
                            f = d[i];
                        }
                    }
                    A1[n, m] = ClampToByte(255 - Math.Sqrt(f) / f1); // To posledica invertiranja.
                }
            }
            A1.Dispose();
            C1.Dispose();

            // Setting u stretches the contrast of the gray map. Setting u1 draws the map back over
            // the colour bitmap. Otherwise the colour bitmap is disposed and replaced by the 8bpp
            // map.
            if (u)
            {
                StretchGrayContrast(ref b2, new double[0]);
            }
            if (u1)
            {
                Graphics g = Graphics.FromImage(b);
                g.DrawImageUnscaled(b2, 0, 0);
                g.Dispose();
                b2.Dispose();
            }
            else
            {
                b.Dispose();
                b = b2;
            }
            return true;
        }

        /// <summary>
        /// Colour variant of the Kuwahara filter for 24bpp images with r in 1..10. The quadrant is
        /// chosen by the sum of its three channel ranges, at most 765, so the sentinel 1000 still
        /// excludes unmeasured quadrants.
        /// </summary>
        public static bool ApplyColorKuwahara(ref Bitmap b, int r)
        {
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }
            if (r < 1 | r > 10)
            {
                return false;
            }

            int w = b.Width;
            int h = b.Height;
            int d = (r + 1) * (r + 1);
            var p = new int[4];
            var cc = new Point[4];

            var rr = new Rectangle(0, 0, w - 1, h - 1);

            var x1 = new int[4];
            var x2 = new int[4];
            var y1 = new int[4];
            var y2 = new int[4];

            var d1 = new int[4];
            var d2 = new int[4];
            var d3 = new int[4];


            int j, j1, j2, j3, k1, k2, k3, k4, k5, c1, c2, c3;
            double b1;
            Bitmap b2 = b.Clone() as Bitmap;

            PixelBuffer b3 = new PixelBuffer(b2);
            PixelBuffer b4 = new PixelBuffer(b);

            int i, j0;
            for (i = 0; i < h; i++)
            {
                for (j0 = 0; j0 < w; j0++)
                {
                    cc[0].X = j0 - r;
                    cc[0].Y = i - r;
                    x1[0] = j0 - r;
                    x2[0] = j0;
                    y1[0] = i - r;
                    y2[0] = i;
                    cc[1].X = j0 + r;
                    cc[1].Y = i - r;
                    x1[1] = j0;
                    x2[1] = j0 + r;
                    y1[1] = i - r;
                    y2[1] = i;
                    cc[2].X = j0 + r;
                    cc[2].Y = i + r;
                    x1[2] = j0;
                    x2[2] = j0 + r;
                    y1[2] = i;
                    y2[2] = i + r;
                    cc[3].X = j0 - r;
                    cc[3].Y = i + r;
                    x1[3] = j0 - r;
                    x2[3] = j0;
                    y1[3] = i;
                    y2[3] = i + r;

                    for (k3 = 0; k3 <= 3; k3++)
                    {
                        p[k3] = 1000;
                        if (rr.Contains(cc[k3]))
                        {
                            int r1 = 0;
                            k5 = r1;
                            k4 = r1;
                            k2 = r1;
                            int r2 = 255;
                            j2 = r2;
                            j1 = r2;
                            k1 = r2; //baza analize je 0, spust je 255
                            for (j3 = x1[k3]; j3 <= x2[k3]; j3++)
                            {
                                for (j = y1[k3]; j <= y2[k3]; j++)
                                {
                                    b3.SelectPixel(j3, j);
                                    if (b3.Red > k2)
                                    {
                                        k2 = b3.Red;
                                    }
                                    if (b3.Red < k1)
                                    {
                                        k1 = b3.Red;
                                    }
                                    if (b3.Green > k4)
                                    {
                                        k4 = b3.Green;
                                    }
                                    if (b3.Green < j1)
                                    {
                                        j1 = b3.Green;
                                    }
                                    if (b3.Blue > k5)
                                    {
                                        k5 = b3.Blue;
                                    }
                                    if (b3.Blue < j2)
                                    {
                                        j2 = b3.Blue;
                                    }
                                }
                            }
                            d1[k3] = k2 - k1;
                            d2[k3] = k4 - j1;
                            d3[k3] = k5 - j2;
                            p[k3] = d1[k3] + d2[k3] + d3[k3];
                        }
                    }
                    k4 = 1000;
                    k2 = 0;
                    for (k5 = 0; k5 <= 3; k5++)
                    {
                        if (p[k5] < k4)
                        {
                            k4 = p[k5];
                            k2 = k5;
                        }
                    }
                    int r3 = 0;
                    c3 = r3;
                    c2 = r3;
                    c1 = r3;
                    for (k1 = x1[k2]; k1 <= x2[k2]; k1++)
                    {
                        for (j1 = y1[k2]; j1 <= y2[k2]; j1++)
                        {
                            b3.SelectPixel(k1, j1);
                            c1 = c1 + b3.Red;
                            c2 = c2 + b3.Green;
                            c3 = c3 + b3.Blue;
                        }
                    }
                    b4.SelectPixel(j0, i);

                    // Each channel is blended separately using that channel's own range in the
                    // chosen quadrant. Its weight never drops below 0.6.
                    b1 = Math.Max(0.6, (255.0 - d1[k2]) / 255);
                    b4.Red = ClampToByte(b1 * (c1 / d) + (1 - b1) * b4.Red);

                    b1 = Math.Max(0.6, (255.0 - d2[k2]) / 255);
                    b4.Green = ClampToByte(b1 * (c2 / d) + (1 - b1) * b4.Green);

                    b1 = Math.Max(0.6, (255.0 - d3[k2]) / 255);
                    b4.Blue = ClampToByte(b1 * (c3 / d) + (1 - b1) * b4.Blue);

                }
            }

            b4.Dispose();
            b3.Dispose();
            b2.Dispose();
            return true;
        }

        /// <summary>
        /// Smooths the image, then redraws it with opacity a over a fill of colour c. If smoothing
        /// rejects the input, the method stops before any drawing.
        /// </summary>
        public static bool ApplyKuwaharaOverlay(ref Bitmap b, int B, float a, Color c)
        {
            if (!ApplyColorKuwahara(ref b, B))
            {
                return false;
            }

            Bitmap b1 = b.Clone() as Bitmap;
            Graphics g = Graphics.FromImage(b);
            g.Clear(c);

            DrawWithOpacity(g, b1, a, 0, 0);

            g.Dispose();
            b1.Dispose();
            return true;
        }

        /// <summary>
        /// Mirrors one side of the line through (x, y) at angle q degrees onto the other side.
        /// Pixels on the kept side are untouched. q must be within 0..360 and the point inside the
        /// image.
        /// </summary>
        public static bool MirrorAcrossLine(ref Bitmap b, double x, double y, double q, Color o)
        {
            //q je v stopinjah

            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }

            if (q < 0 | q > 360)
            {
                return false;
            }

            int w = b.Width;
            int h = b.Height;
            if (x < 0 | x > w - 1 | y < 0 | y > h - 1)
            {
                return false;
            }


            int m = 3;


            RectangleF rr = new RectangleF(-1, -1, w + 1, h + 1);

            double y1 = 0.017453292519943295; //Math.PI / 180

            double a;

            // For near-vertical angles the tangent is replaced by a very large slope, so y = a·x +
            // b1 still describes an almost vertical line.
            if (Math.Abs(Math.Cos(q * y1)) < 1E-20)
            {
                a = 1E+20;
            }
            else
            {
                a = Math.Sin(q * y1) / Math.Cos(q * y1);
            }

            double b1, s, t;

            // This selects which half-plane is overwritten. Angles in (90, 270] flip the chosen
            // side, so the same line direction mirrors consistently.
            bool y2 = 90 < q & q <= 270;

            b1 = y - a * x;

            if (y2)
            {
                // (t, s) is a unit normal to the line. Moving a pixel 2·d1 along it lands on its
                // mirror image, with the sign depending on the side.
                s = Math.Sin((q - 90) * y1);
                t = Math.Cos((q - 90) * y1);
            }
            else
            {
                s = Math.Sin((q + 90) * y1);
                t = Math.Cos((q + 90) * y1);
            }
            // The 3 px padding of colour o keeps bicubic sampling near the edges inside the
            // buffer.
            Bitmap c = new Bitmap(w + m * 2, h + m * 2, b.PixelFormat);
            Graphics g = Graphics.FromImage(c);
            g.Clear(o);
            g.DrawImageUnscaled(b, m, m);
            g.Dispose();

            double d, f, d1;

            PixelBuffer e = new PixelBuffer(c);
            PixelBuffer e1 = new PixelBuffer(b);

            int i, j;

            for (i = 0; i < h; i++)
            {
                for (j = 0; j < w; j++)
                {
                    if ((y2 & a * j + b1 > i) | (!y2 & a * j + b1 < i))
                    {
                        d1 = Math.Abs(i - a * j - b1) / Math.Sqrt(1 + a * a);
                        if (i < a * j + b1)
                        {
                            d = j + 2 * d1 * t;
                            f = i + 2 * d1 * s;
                        }
                        else
                        {
                            d = j - 2 * d1 * t;
                            f = i - 2 * d1 * s;
                        }
                        if (rr.Contains((float)d, (float)f))
                        {
                            d = d + m;
                            f = f + m;
                            SampleBicubic(e1, e, j, i, d, f);
                        }
                        else
                        {
                            e1[j, i, ColorChannel.Red] = o.R;
                            e1[j, i, ColorChannel.Green] = o.G;
                            e1[j, i, ColorChannel.Blue] = o.B;
                        }
                    }
                }
            }
            e.Dispose();
            e1.Dispose();
            c.Dispose();

            return true;
        }

        /// <summary>
        /// Quantizes each pixel's polar position around (x, y): the radius is rounded to a multiple
        /// of r and the angle in degrees to a multiple of r1. Both must be nonzero, because the
        /// integer division throws otherwise. For example, with r = 10 a radius of 47 becomes 40.
        /// </summary>
        public static bool ApplyPolarMosaic(ref Bitmap b, int r, int r1, int x, int y)
        {
            // transformacija na osnovi kvantizacije

            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }

            int w = b.Width;
            int h = b.Height;

            ChannelAccumulator[,] C3 = new ChannelAccumulator[w, h];

            if (x == 0 & y == 0)
            {
                x = w / 2;
                y = h / 2;
            }

            const double d1 = 57.29577951308232; // 180 / PI
            double r2, b1;
            int f, j;

            var r3 = new Rectangle(0, 0, w - 1, h - 1);

            Bitmap c = b.Clone() as Bitmap;
            PixelBuffer A1 = new PixelBuffer(c);
            PixelBuffer f1 = new PixelBuffer(b);

            int m, n;

            for (m = 0; m < h; m++)
            {
                for (n = 0; n < w; n++)
                {
                    r2 = Math.Sqrt((n - x) * (n - x) + (m - y) * (m - y));
                    b1 = Math.Atan2(m - y, n - x) * d1;
                    r2 = (int)(r2 + 0.5) / r * r;
                    // Integer division truncates toward zero, so negative angles (lower half of
                    // Atan2) snap toward 0° rather than downward.
                    b1 = (int)(b1 + 0.5) / r1 * r1 / d1;
                    f = (int)(r2 * Math.Cos(b1) + x);
                    j = (int)(r2 * Math.Sin(b1) + y);
                    // First pass: every pixel adds its colour to the accumulator at its
                    // representative pixel, so each cell gathers the sum and count of its members.
                    if (r3.Contains(f, j))
                    {
                        A1.SelectPixel(n, m);
                        C3[f, j].RedSum = C3[f, j].RedSum + A1.Red;
                        C3[f, j].GreenSum = C3[f, j].GreenSum + A1.Green;
                        C3[f, j].BlueSum = C3[f, j].BlueSum + A1.Blue;
                        C3[f, j].Count = C3[f, j].Count + 1;
                    }
                }
            }

            int i, k;

            for (i = 0; i < h; i++)
            {
                for (k = 0; k < w; k++)
                {
                    // Second pass: the cell average is written into the clone at the
                    // representative pixel only. Pixels that no cell maps to keep their original
                    // colour.
                    if (C3[k, i].Count != 0)
                    {
                        A1.SelectPixel(k, i);
                        A1.Red = (byte)(C3[k, i].RedSum / C3[k, i].Count);
                        A1.Green = (byte)(C3[k, i].GreenSum / C3[k, i].Count);
                        A1.Blue = (byte)(C3[k, i].BlueSum / C3[k, i].Count);
                    }
                }
            }

            int l, d;

            // Third pass: recomputes each pixel's representative and copies the averaged colour
            // into b, so all members of a cell share one colour.
            for (l = 0; l < h; l++)
            {
                for (d = 0; d < w; d++)
                {
                    r2 = Math.Sqrt((d - x) * (d - x) + (l - y) * (l - y));
                    b1 = Math.Atan2(l - y, d - x) * d1;
                    r2 = (int)(r2 + 0.5) / r * r;
                    b1 = (int)(b1 + 0.5) / r1 * r1 / d1;
                    f = (int)(r2 * Math.Cos(b1) + x);
                    j = (int)(r2 * Math.Sin(b1) + y);
                    if (r3.Contains(f, j))
                    {
                        f1.SelectPixel(d, l);
                        A1.SelectPixel(f, j);
                        f1.Red = A1.Red;
                        f1.Green = A1.Green;
                        f1.Blue = A1.Blue;
                    }
                }
            }
            A1.Dispose();
            f1.Dispose();
            c.Dispose();
            return true;
        }

        /// <summary>
        /// Paints vertical stripes x px apart (5..20) whose width follows a wave profile repeating
        /// every q rows (5..60). Each cell is filled with the mean colour of the source pixels it
        /// covers.
        /// </summary>
        public static bool ApplyWaveStripes(ref Bitmap b, WaveShape t, int x, int q)
        {
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }
            if (x < 5 | x > 20)
            {
                return false;
            }

            if (q < 5 | q > 60)
            {
                return false;
            }


            int w = b.Width;
            int h = b.Height;
            double y = x;
            double q2 = q;
            var a = new double[q];
            var d = new int[q];
            int k, k2, j3, l, j, j1, d1, j5;
            bool r;
            int c, c1, c2, j4;
            double c3, c4;
            Bitmap b1;
            Graphics g;

            Pen p;
            PixelBuffer b2;
            switch (t)
            {
                case WaveShape.caNeostri:
                    // Pravokotnik
                    for (k = 0; k < q; k++)
                    {
                        if (k < q2 / 2)
                        {
                            a[k] = y;
                        }
                        else
                        {
                            a[k] = 0;
                        }
                        // d holds the half-widths of the profile rounded to whole pixels, while a
                        // keeps the fractional values used for drawing. For example, a rectangle
                        // with q = 10 and x = 8 gives half-width 8 on rows 0..4 and 0 on rows
                        // 5..9.
                        d[k] = (int)(a[k] + 0.5);
                    }
                    break;
                case WaveShape.caKline:
                    // Trikotnik
                    for (k2 = 0; k2 < q; k2++)
                    {
                        if (k2 < q2 / 2)
                        {
                            a[k2] = y * k2 * 2 / q2;
                        }
                        else
                        {
                            a[k2] = y * 2 - y * k2 * 2 / q2;
                        }
                        d[k2] = (int)(a[k2] + 0.5);
                    }
                    break;
                case WaveShape.caRaci:
                    // Trapez
                    for (j3 = 0; j3 < q; j3++)
                    {
                        // The trapezoid rises over the first sixth of the period, holds until the
                        // middle, falls until two thirds, and then stays at zero.
                        if (j3 < q2 / 6)
                        {
                            a[j3] = y * j3 * 6 / q2;
                        }
                        else if (j3 < q2 / 2)
                        {
                            a[j3] = y;
                        }
                        else if (j3 < q2 * 2 / 3)
                        {
                            a[j3] = y * 4 - y * j3 * 6 / q2;
                        }
                        else
                        {
                            a[j3] = 0;
                        }
                        d[j3] = (int)(a[j3] + 0.5);
                    }
                    break;
                case WaveShape.caSinus:
                    // Sinusoida
                    for (l = 0; l < q; l++)
                    {
                        if (l < q2 / 2)
                        {
                            // A small sine term of amplitude y/8 bends the triangle ramps into a
                            // smoother wave.
                            a[l] = y * l * 2 / q2 - y / 8 * Math.Sin(l * 4 / q2 * Math.PI);
                        }
                        else
                        {
                            a[l] = y * 2 - y * l * 2 / q2 + y / 8 * Math.Sin((l - q2 / 2) * 4 / q2 * Math.PI);
                        }
                        d[l] = (int)(a[l] + 0.5);
                    }
                    break;
            }

            r = false;
            // Averages are read from a clone, so lines already drawn never feed into later cell
            // colours.
            b1 = b.Clone() as Bitmap;
            g = Graphics.FromImage(b);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            p = new Pen(Color.Black, 1);
            b2 = new PixelBuffer(b1);

            for (j = 0; j < w - 1 + x; j = j + x)
            {
                // Every other stripe is shifted by half a period and uses the complementary width
                // x - d, so neighbouring stripes interlock.
                r = !r;
                if (r)
                {
                    j4 = 0;
                }
                else
                {
                    j4 = -q / 2;
                }
                for (j1 = j4; j1 < h - 1; j1 = j1 + q)
                {
                    int r1 = 0;
                    c1 = r1;
                    c = r1;
                    c2 = r1;
                    c3 = r1;
                    for (d1 = j1; d1 < j1 + q; d1++)
                    {
                        if (!(d1 > h - 1 | d1 < 0))
                        {
                            // The profile index comes from the absolute row modulo q, so the wave
                            // stays aligned to the image rows whatever the start offset.
                            k2 = d1 % q;
                            if (r)
                            {
                                j5 = d[k2];
                                c4 = a[k2];
                            }
                            else
                            {
                                j5 = x - d[k2];
                                c4 = y - a[k2];
                            }
                            for (j3 = j - j5; j3 <= j + j5; j3++)
                            {
                                if (!(j3 < 0 | j3 > w - 1))
                                {
                                    b2.SelectPixel(j3, d1);
                                    c3 = c3 + b2.Red;
                                    c2 = c2 + b2.Green;
                                    c = c + b2.Blue;
                                    c1 = c1 + 1;
                                }
                            }
                        }
                    }
                    // Cells lying entirely outside the image collect no pixels and are skipped.
                    if (c1 != 0)
                    {
                        c3 = c3 / c1;
                        c2 = c2 / c1;
                        c = c / c1;
                        p.Color = Color.FromArgb((int)c3, (int)c2, (int)c);
                        for (l = j1; l < j1 + q; l++)
                        {
                            if (!(l > h - 1 | l < 0))
                            {
                                k2 = l % q;
                                if (r)
                                {
                                    j5 = d[k2];
                                    c4 = a[k2];
                                }
                                else
                                {
                                    j5 = x - d[k2];
                                    c4 = x - a[k2];
                                }
                                g.DrawLine(p, (float)(j - c4), (float)l, (float)(j + c4), (float)l);
                            }
                        }
                    }

                }
            }

            b2.Dispose();
            g.Dispose();
            b1.Dispose();
            p.Dispose();
            return true;
        }
    }

}
