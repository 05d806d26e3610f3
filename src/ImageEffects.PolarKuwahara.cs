/*
 * Applies image effects to System.Drawing bitmaps through static methods that take the bitmap by
 * ref, check its pixel format and parameter ranges, and return false before touching it when a
 * check fails. The geometric warps (twirl, ring warp, mirror) work backwards: for every
 * destination pixel they compute a source position and pass it to SampleBicubic, reading from a
 * copy padded with a fill colour. The Kuwahara, mosaic and stripe effects read from a clone and
 * write into the original, so pixels already written do not feed later neighbourhoods.
 * ApplyPolarWarp, and ApplyEdgeMap when u1 is false, dispose the incoming bitmap and leave a new
 * one in b. CreateShadowBrush builds the repeating tile that TileShadowBrush paints.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;


namespace ToBlog
{

    public static partial class ImageEffects
    {
        /// <summary>
        /// Remaps pixels inside the circle of radius r around (x, y) radially: a pixel at distance
        /// d from the centre takes the colour at distance r − d in the same direction, so centre
        /// and rim swap. With r = 100, a pixel 30 px right of the centre samples the point 70 px
        /// right of it. Pixels outside the circle, and those whose sample point falls outside
        /// bounds, are not written and keep whatever b holds after the clear below.
        /// </summary>
        public static bool ApplyTwirl(ref Bitmap b, double x, double y, double r, Color c)
        {
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }

            int w = b.Width;
            int h = b.Height;
            int border = 2;
            int i, j;
            double distance, angle, y1, x1;
            // Both coordinates zero selects the image centre; for a 640 × 480 image that is (320,
            // 240).
            if (x == 0 & y == 0)
            {
                x = w / 2d;
                y = h / 2d;
            }

            // The source is copied into a frame padded by border pixels of colour c, so bicubic
            // neighbours around edge samples stay inside the buffer.
            Bitmap padded = new Bitmap(w + border * 2, h + border * 2, b.PixelFormat);
            Graphics g = Graphics.FromImage(padded);
            g.Clear(c);
            g.DrawImageUnscaled(b, border, border);
            g.Dispose();

            // Clearing the destination gives every unwritten pixel colour c; when c is
            // Color.Transparent the clear is skipped and those pixels keep the original image.
            g = Graphics.FromImage(b);
            if (c != Color.Transparent)
            {
                g.Clear(c);
            }
            g.Dispose();

            // This accepts sample points up to one pixel beyond the image. The border of 2 still
            // covers their bicubic neighbourhood.
            var bounds = new RectangleF(-1, -1, w + 1, h + 1);

            // Samples are read from the padded copy and written into b, so pixels already remapped
            // are not read back as sources.
            PixelBuffer src = new PixelBuffer(padded);
            PixelBuffer dst = new PixelBuffer(b);

            for (i = 0; i < h; i++)
            {
                for (j = 0; j < w; j++)
                {
                    // Only the distance from the centre decides whether a pixel is remapped; the
                    // test is inclusive, so a pixel exactly r away samples the centre itself.
                    distance = Math.Sqrt((j - x) * (j - x) + (i - y) * (i - y));
                    if (distance <= r)
                    {
                        distance = r - distance;
                        angle = Math.Atan2(i - y, j - x);
                        x1 = distance * Math.Cos(angle) + x;
                        y1 = distance * Math.Sin(angle) + y;
                        if (bounds.Contains(new PointF((float)x1, (float)y1)))
                        {
                            // The shift converts image coordinates into coordinates of the padded
                            // copy.
                            x1 = x1 + border;
                            y1 = y1 + border;
                            SampleBicubic(dst, src, j, i, x1, y1);
                        }
                    }
                }
            }
            // The two pixel buffers are disposed before the padded bitmap that src wraps; b stays
            // alive for the caller.
            src.Dispose();
            dst.Dispose();
            padded.Dispose();
            return true;
        }

        /// <summary>
        /// Builds a square texture whose repeats form a lattice of bars: gradient strips in colour
        /// c that are solid at both ends and clear in the middle, with solid c squares at the
        /// junctions. The caller owns the returned brush and must dispose it; sizes below 10 give
        /// null. With D = 20, s = 3 and s1 = 6, so the tile is 52 × 52.
        /// </summary>
        public static TextureBrush CreateShadowBrush(int D, Color c) 
        {
            if (D < 10)
            {
                return null;
            }

            // s is about 15 % of D, rounded to nearest: D = 20 gives (int)(3.5) = 3, D = 33 gives
            // (int)(5.45) = 5.
            int s = (int)(D * 0.15 + 0.5);
            int s1 = s * 2;
            int w1 = D * 2 + s1 * 2;
            // Blend factors give the share of the end colour, so factor 0 is pure c and 1 is
            // Transparent: each strip is solid c at its top and bottom, 90 % of the way to
            // transparent at 17 % and 83 % of its height, and fully clear from 40 % to 60 %.
            var factors = new[] {0.0f, 0.9f, 1.0f, 1.0f, 0.9f, 0.0f};
            var positions = new[] {0.0f, 0.17f, 0.4f, 0.6f, 0.83f, 1.0f};
            Blend blend = new Blend();
            blend.Factors = factors;
            blend.Positions = positions;
            // The strip is D wide and D + 2·s1 tall, 20 × 32 when D = 20.
            Rectangle rec = new Rectangle(0, 0, D, D + s1 * 2);
            LinearGradientBrush gradient = new LinearGradientBrush(rec, c, Color.Transparent, LinearGradientMode.Vertical);
            gradient.Blend = blend;
            Bitmap strip = new Bitmap(D, D + s1 * 2, PixelFormat.Format32bppArgb);
            Graphics g = Graphics.FromImage(strip);
            g.FillRectangle(gradient, rec);
            g.Dispose();
            gradient.Dispose();

            Bitmap tile = new Bitmap(w1, w1, PixelFormat.Format32bppArgb);
            g = Graphics.FromImage(tile);

            // Each strip is drawn twice at offsets exactly w1 apart (here y = −s and y = w1 − s),
            // so the part cut off at one tile edge reappears at the opposite edge and the texture
            // repeats without seams. The second column at x = D + s1 + s has its copies at −D − s1
            // − s and D + s, again w1 apart, and starts D + 2s = w1/2 lower than the first, half a
            // tile.
            g.DrawImageUnscaled(strip, s, -s);
            g.DrawImageUnscaled(strip, s, w1 - s);
            g.DrawImageUnscaled(strip, D + s1 + s, -D - s1 - s);
            g.DrawImageUnscaled(strip, D + s1 + s, D + s);
            // After a quarter turn the strip is D + 2·s1 wide and D tall, and the same four
            // placements transposed give the horizontal bars.
            strip.RotateFlip(RotateFlipType.Rotate90FlipNone);
            g.DrawImageUnscaled(strip, -D - s1 - s, s);
            g.DrawImageUnscaled(strip, D + s, s);
            g.DrawImageUnscaled(strip, -s, D + s1 + s);
            g.DrawImageUnscaled(strip, w1 - s, D + s1 + s);
            strip.Dispose();

            // Squares of side s1 are placed at offsets −s, D + s and w1 − s, which centres them on
            // 0, w1/2 and w1 along each axis; 0 and w1 coincide once the tile repeats, so the nine
            // fills cover four distinct junctions.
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

            // The tile bitmap is disposed as soon as the brush exists; the brush is the only
            // object returned.
            TextureBrush brush = new TextureBrush(tile);
            tile.Dispose();
            return brush;
        }

        /// <summary>
        /// Paints the bar lattice over the whole image, rotated by a degrees; the transparent parts
        /// of the strips let the image show through. D is checked here as well, so
        /// CreateShadowBrush does not return null on this path.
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

            TextureBrush brush = CreateShadowBrush(D, c);
            // RotateTransform turns the texture's own coordinate system, so the pattern rotates
            // while FillRectangle still covers exactly w × h.
            brush.RotateTransform(a);

            Graphics g = Graphics.FromImage(b);
            g.FillRectangle(brush, new Rectangle(0, 0, w, h));
            g.Dispose();
            brush.Dispose();
            return true;
        }

        /// <summary>
        /// Wraps the rectangular image into a ring with inner radius r1 and outer radius r: image
        /// columns become the angle around the centre and image rows the distance from it. The
        /// result is a new square bitmap of side 2r + 2 that replaces b, with b1 filling the hole
        /// and the corners. The ring must be at least 30 px wide.
        /// </summary>
        public static bool ApplyPolarWarp(ref Bitmap b, bool u, int r, int r1, Color b1)
        {
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }

            if (r - r1 < 30)
            {
                return false;
            }

            int w = b.Width;
            int h = b.Height;
            int ringWidth = r - r1;
            int border = 3;
            double srcX;

            Bitmap padded = new Bitmap(w + border * 2, h + border * 2, PixelFormat.Format24bppRgb);
            Graphics g = Graphics.FromImage(padded);
            g.Clear(b1);
            g.DrawImageUnscaled(b, border, border);
            g.Dispose();

            // With r = 80 and r1 = 20 the ring bitmap is 162 × 162 and its centre (x, y) is (81,
            // 81), one pixel in from the outer radius on each side.
            int side = (ringWidth + r1) * 2 + 2;


            Bitmap ring = new Bitmap(side, side, PixelFormat.Format24bppRgb);
            double x = ringWidth + r1 + 1;
            double y = ringWidth + r1 + 1;

            g = Graphics.FromImage(ring);
            // Cleared to b1, so ring pixels whose source position is rejected below show the fill
            // colour.
            g.Clear(b1);
            g.Dispose();

            // RectangleF.Contains is inclusive at left and top and exclusive at right and bottom,
            // so sample positions from −1 up to just below w (and h) are accepted; the 3-pixel
            // border keeps their bicubic neighbours inside padded.
            var bounds = new RectangleF(-1, -1, w + 1, h + 1);

            PixelBuffer src = new PixelBuffer(padded);
            PixelBuffer dst = new PixelBuffer(ring);

            int row, col;
            const double FullTurn = 2 * Math.PI;
            for (row = 0; row < side; row++)
            {
                for (col = 0; col < side; col++)
                {
                    double radius = Math.Sqrt((col - x) * (col - x) + (row - y) * (row - y));
                    double angle = Math.Atan2(row - y, col - x);
                    // radius now counts from the inner edge: negative inside the hole and above
                    // ringWidth beyond the outer edge, so points more than about one source row
                    // past either edge are rejected by bounds.
                    radius = radius - r1;

                    // Atan2 returns −π..π, so the column runs from 0 at angle −π through w − 1 at
                    // +π; with w = 361 a point straight right of the centre (angle 0) reads column
                    // 180. Both ends meet on the left of the centre, where the image's first and
                    // last columns touch.
                    srcX = (angle + Math.PI) / FullTurn * (w - 1);
                    double srcY;

                    if (u)
                    {
                        // The radius r1..r maps onto rows. For example, with r1 = 20 and r = 80 (ring
                        // width 60), a point 50 px from the centre lies 30 px into the ring, which is
                        // the middle row. With u set, the direction is reversed so the top row
                        // lands on the outer edge.
                        srcY = (1.0 - radius / ringWidth) * (h - 1);
                    }
                    else
                    {
                        srcY = radius / ringWidth * (h - 1);
                    }

                    if (bounds.Contains(new PointF((float)srcX, (float)srcY)))
                    {
                        srcX = srcX + border;
                        srcY = srcY + border;
                        SampleBicubic(dst, src, col, row, srcX, srcY);
                    }

                }
            }
            src.Dispose();
            dst.Dispose();
            padded.Dispose();
            // The caller's original bitmap is disposed here and b is pointed at the new one, so
            // any other reference to the old bitmap is no longer usable.
            b.Dispose();

            // A clone, since libgdiplus fails in RotateFlip on a 24bpp bitmap a Graphics drew on.
            b = (Bitmap)ring.Clone();
            ring.Dispose();
            // The final quarter-turn depends on u: Rotate270 when the rows were reversed, Rotate90
            // with a horizontal flip otherwise.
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
        /// Gray Kuwahara filter on an 8bpp indexed image: for each pixel, four (r + 1) × (r + 1)
        /// windows that share the pixel as a corner are scored by their gray range (max − min) in
        /// an unmodified clone, and the pixel gets the mean of the window with the smallest range.
        /// r is limited to 1..10.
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
            // Pixel count of one window, used as the divisor for the mean: r = 2 gives 3 × 3 = 9.
            int d = (r + 1) * (r + 1);
            var p = new int[4];
            var corners = new Point[4];

            // System.Drawing.Rectangle.Contains excludes the right and bottom edges, so this
            // accepts x in 0..w − 2 and y in 0..h − 2.
            var bounds = new Rectangle(0, 0, w - 1, h - 1);

            var x1 = new int[4];
            var x2 = new int[4];
            var y1 = new int[4];
            var y2 = new int[4];
            int c, c1, j, j1, j2, j3, k1, k2;
            double weight;

            // Ranges and means are read from this clone because pixels is overwritten as the scan
            // goes, and later windows would otherwise see filtered values.
            Bitmap copy = b.Clone() as Bitmap;
            GrayPixelReader copyPixels = new GrayPixelReader(copy);
            GrayPixelReader pixels = new GrayPixelReader(b);
            int i, j0;
            for (i = 0; i < h; i++)
            {
                for (j0 = 0; j0 < w; j0++)
                {
                    // Quadrants are numbered clockwise from the top-left: 0 spans up-left, 1
                    // up-right, 2 down-right and 3 down-left of (j0, i), each including the
                    // pixel's own row and column; corners[k] is the window's far corner and
                    // decides whether the window is measured.
                    corners[0].X = j0 - r;
                    corners[0].Y = i - r;
                    x1[0] = j0 - r;
                    x2[0] = j0;
                    y1[0] = i - r;
                    y2[0] = i;
                    corners[1].X = j0 + r;
                    corners[1].Y = i - r;
                    x1[1] = j0;
                    x2[1] = j0 + r;
                    y1[1] = i - r;
                    y2[1] = i;
                    corners[2].X = j0 + r;
                    corners[2].Y = i + r;
                    x1[2] = j0;
                    x2[2] = j0 + r;
                    y1[2] = i;
                    y2[2] = i + r;
                    corners[3].X = j0 - r;
                    corners[3].Y = i + r;
                    x1[3] = j0 - r;
                    x2[3] = j0;
                    y1[3] = i;
                    y2[3] = i + r;

                    for (k1 = 0; k1 <= 3; k1++)
                    {
                        // The sentinel 1000 is above any possible gray range of 255, so quadrants
                        // whose far corner lies outside bounds are never preferred over one that was
                        // measured.
                        p[k1] = 1000;
                        if (bounds.Contains(corners[k1]))
                        {
                            c = 0;
                            c1 = 255;
                            for (k2 = x1[k1]; k2 <= x2[k1]; k2++)
                            {
                                for (j = y1[k1]; j <= y2[k1]; j++)
                                {
                                    j1 = copyPixels[k2, j];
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
                    // Strict less-than keeps the first of equal ranges, so ties go to the lower
                    // quadrant number.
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
                    // izriševa v pixels na i,j pozicijo, in sicer povprečje iz copyPixels v nekem območju x1,y1,x2,y2
                    c1 = 0;
                    // Sum over the chosen window; c1 / d is integer division, so the mean is
                    // truncated: a sum of 100 over 9 pixels gives 11.
                    for (k1 = x1[j2]; k1 <= x2[j2]; k1++)
                    {
                        for (k2 = y1[j2]; k2 <= y2[j2]; k2++)
                        {
                            c1 = c1 + copyPixels[k1, k2];
                        }
                    }
                    // With u set, the mean is blended with the pixel's current value, which is
                    // still its original because this pixel has not been written yet. weight falls
                    // from 1 for a flat window to its floor of 0.5: a range of 51 gives (255 −
                    // 51)/255 = 0.8, so the result is 0.8·mean + 0.2·original.
                    if (u)
                    {
                        weight = Math.Max(0.5, (255 - p[j2]) / 255.0);
                        pixels[j0, i] = ClampToByte(weight * (c1 / d) + (1 - weight) * pixels[j0, i]);
                    }
                    else
                    {
                        pixels[j0, i] = ClampToByte(c1 / d);
                    }
                }
            }
            pixels.Dispose();
            copyPixels.Dispose();
            copy.Dispose();
            return true;
        }

        /// <summary>
        /// Builds an edge map: each pixel's value comes from the largest RGB colour difference to
        /// four neighbours (up-right, right, down-right and down), inverted so flat areas come out
        /// white and strong edges dark. The map is an 8bpp gray bitmap; u passes it through
        /// StretchGrayContrast, and u1 chooses between drawing it over b and replacing b with it.
        /// </summary>
        public static bool ApplyEdgeMap(ref Bitmap b, bool u, bool u1)
        {
            if (b.PixelFormat != PixelFormat.Format24bppRgb)
            {
                return false;
            }

            int w = b.Width;
            int h = b.Height;

            var bounds = new Rectangle(0, 0, w - 1, h - 1);


            var d = new double[4];

            var x = new int[4];
            var y = new int[4];


            double f;

            const double f1 = 1.732;

            byte r1, g1, b1;


            Bitmap map = new Bitmap(w, h, PixelFormat.Format8bppIndexed);
            // The palette is prepared before mapPixels writes any values.
            MakeGrayPalette(map);

            GrayPixelReader mapPixels = new GrayPixelReader(map);
            PixelBuffer pixels = new PixelBuffer(b);

            int m, n;


            for (m = 0; m < h; m++)
            {
                for (n = 0; n < w; n++)
                {
                    pixels.SelectPixel(n, m);

                    // The centre colour is saved before the loop below because SelectPixel moves
                    // the buffer's selection to each neighbour in turn.
                    r1 = pixels.Red;
                    g1 = pixels.Green;
                    b1 = pixels.Blue;

                    x[0] = n + 1;
                    y[0] = m - 1;
                    x[1] = n + 1;
                    y[1] = m;
                    x[2] = n + 1;
                    y[2] = m + 1;
                    x[3] = n;
                    y[3] = m + 1;

                    int n1;

                    // A neighbour outside bounds contributes 0 and so cannot raise the maximum;
                    // bounds excludes the last column and row, so neighbours there also count 0.
                    for (n1 = 0; n1 < 4; n1++)
                    {
                        if (bounds.Contains(x[n1], y[n1])) // Razlike v barvah
                        {
                            pixels.SelectPixel(x[n1], y[n1]);
                            d[n1] = (pixels.Red - r1) * (pixels.Red - r1) + (pixels.Green - g1) * (pixels.Green - g1) + (pixels.Blue - b1) * (pixels.Blue - b1);
                        }
                        else
                        {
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
                    // f is the largest squared distance; its root is at most √(3·255²) ≈ 441.7 for
                    // black against white, and dividing by 1.732 brings that to about 255, so the
                    // value runs from 255 for a uniform patch down to about 0. A difference of 100
                    // in one channel gives 255 − 100/1.732 ≈ 197.
                    mapPixels[n, m] = ClampToByte(255 - Math.Sqrt(f) / f1); // To posledica invertiranja.
                }
            }
            mapPixels.Dispose();
            pixels.Dispose();

            if (u)
            {
                StretchGrayContrast(ref map, new double[0]);
            }
            // With u1 the gray map is drawn onto the colour image and b keeps its 24bpp format;
            // otherwise b is disposed and replaced by the 8bpp indexed map, so the methods here
            // that require Format24bppRgb return false for it.
            if (u1)
            {
                Graphics g = Graphics.FromImage(b);
                g.DrawImageUnscaled(map, 0, 0);
                g.Dispose();
                map.Dispose();
            }
            else
            {
                b.Dispose();
                b = map;
            }
            return true;
        }

        /// <summary>
        /// Colour version of the Kuwahara filter for 24bpp images: each quadrant window is scored
        /// by the sum of its red, green and blue ranges, and each channel of the pixel becomes a
        /// blend of the chosen window's channel mean and the original, weighted by that channel's
        /// range. Unlike the gray version the blend is applied on every call, with a floor of 0.6
        /// on the weight.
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
            var corners = new Point[4];

            var bounds = new Rectangle(0, 0, w - 1, h - 1);

            var x1 = new int[4];
            var x2 = new int[4];
            var y1 = new int[4];
            var y2 = new int[4];

            var d1 = new int[4];
            var d2 = new int[4];
            var d3 = new int[4];


            int j, j1, j2, j3, k1, k2, k3, k4, k5, c1, c2, c3;
            double weight;
            Bitmap copy = b.Clone() as Bitmap;

            PixelBuffer copyPixels = new PixelBuffer(copy);
            PixelBuffer pixels = new PixelBuffer(b);

            int i, j0;
            for (i = 0; i < h; i++)
            {
                for (j0 = 0; j0 < w; j0++)
                {
                    corners[0].X = j0 - r;
                    corners[0].Y = i - r;
                    x1[0] = j0 - r;
                    x2[0] = j0;
                    y1[0] = i - r;
                    y2[0] = i;
                    corners[1].X = j0 + r;
                    corners[1].Y = i - r;
                    x1[1] = j0;
                    x2[1] = j0 + r;
                    y1[1] = i - r;
                    y2[1] = i;
                    corners[2].X = j0 + r;
                    corners[2].Y = i + r;
                    x1[2] = j0;
                    x2[2] = j0 + r;
                    y1[2] = i;
                    y2[2] = i + r;
                    corners[3].X = j0 - r;
                    corners[3].Y = i + r;
                    x1[3] = j0 - r;
                    x2[3] = j0;
                    y1[3] = i;
                    y2[3] = i + r;

                    // The sentinel 1000 still exceeds the largest possible score, 3 × 255 = 765.
                    for (k3 = 0; k3 <= 3; k3++)
                    {
                        p[k3] = 1000;
                        if (bounds.Contains(corners[k3]))
                        {
                            // k2, k4 and k5 track the red, green and blue maxima upward from 0,
                            // and k1, j1 and j2 the minima downward from 255; several of these
                            // names are reused below for other purposes.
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
                                    copyPixels.SelectPixel(j3, j);
                                    if (copyPixels.Red > k2)
                                    {
                                        k2 = copyPixels.Red;
                                    }
                                    if (copyPixels.Red < k1)
                                    {
                                        k1 = copyPixels.Red;
                                    }
                                    if (copyPixels.Green > k4)
                                    {
                                        k4 = copyPixels.Green;
                                    }
                                    if (copyPixels.Green < j1)
                                    {
                                        j1 = copyPixels.Green;
                                    }
                                    if (copyPixels.Blue > k5)
                                    {
                                        k5 = copyPixels.Blue;
                                    }
                                    if (copyPixels.Blue < j2)
                                    {
                                        j2 = copyPixels.Blue;
                                    }
                                }
                            }
                            d1[k3] = k2 - k1;
                            d2[k3] = k4 - j1;
                            d3[k3] = k5 - j2;
                            p[k3] = d1[k3] + d2[k3] + d3[k3];
                        }
                    }
                    // Here k4 and k2 are reused as the smallest score and its quadrant index; as
                    // before, the first of equal scores wins.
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
                    // k1 and j1 are reused again as loop counters for summing the chosen window in
                    // all three channels.
                    for (k1 = x1[k2]; k1 <= x2[k2]; k1++)
                    {
                        for (j1 = y1[k2]; j1 <= y2[k2]; j1++)
                        {
                            copyPixels.SelectPixel(k1, j1);
                            c1 = c1 + copyPixels.Red;
                            c2 = c2 + copyPixels.Green;
                            c3 = c3 + copyPixels.Blue;
                        }
                    }
                    pixels.SelectPixel(j0, i);

                    // Each channel's weight comes from its own range in the chosen window: a red
                    // range of 51 gives 0.8, and a range of 102 or more reaches the 0.6 floor. c1
                    // / d truncates as in the gray filter. The destination pixel has not been
                    // written yet, so pixels.Red is still the original.
                    weight = Math.Max(0.6, (255.0 - d1[k2]) / 255);
                    pixels.Red = ClampToByte(weight * (c1 / d) + (1 - weight) * pixels.Red);

                    weight = Math.Max(0.6, (255.0 - d2[k2]) / 255);
                    pixels.Green = ClampToByte(weight * (c2 / d) + (1 - weight) * pixels.Green);

                    weight = Math.Max(0.6, (255.0 - d3[k2]) / 255);
                    pixels.Blue = ClampToByte(weight * (c3 / d) + (1 - weight) * pixels.Blue);

                }
            }

            pixels.Dispose();
            copyPixels.Dispose();
            copy.Dispose();
            return true;
        }

        /// <summary>
        /// Runs the colour Kuwahara filter with radius B, then clears b to colour c and draws the
        /// filtered result back onto it through DrawWithOpacity with a. If the filter refuses its
        /// input, b is left unchanged and false is returned.
        /// </summary>
        public static bool ApplyKuwaharaOverlay(ref Bitmap b, int B, float a, Color c)
        {
            if (!ApplyColorKuwahara(ref b, B))
            {
                return false;
            }

            // The filtered image is cloned before the clear because the Graphics on b overwrites
            // it.
            Bitmap copy = b.Clone() as Bitmap;
            Graphics g = Graphics.FromImage(b);
            g.Clear(c);

            DrawWithOpacity(g, copy, a, 0, 0);

            g.Dispose();
            copy.Dispose();
            return true;
        }

        /// <summary>
        /// Reflects the image across the line through (x, y) at q degrees: pixels on one side are
        /// replaced by bicubic samples of their mirror points on the other side, and pixels whose
        /// mirror lands outside bounds get colour o. The other side is left as it was. q must lie
        /// in 0..360 and (x, y) inside the image.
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


            int border = 3;


            RectangleF bounds = new RectangleF(-1, -1, w + 1, h + 1);

            double radiansPerDegree = Math.PI / 180;

            double slope;

            // For near-vertical angles the tangent is replaced by a very large slope, so y =
            // slope·x + intercept still describes an almost vertical line.
            if (Math.Abs(Math.Cos(q * radiansPerDegree)) < 1E-20)
            {
                slope = 1E+20;
            }
            else
            {
                slope = Math.Sin(q * radiansPerDegree) / Math.Cos(q * radiansPerDegree);
            }

            double intercept, s, t;

            // flipSide picks which side is overwritten. With q = 0 (a horizontal line at row y) it
            // is false, the rows below y are replaced and row i reads row 2y − i; with q = 180 the
            // same line is used, but the rows above y are replaced, again from 2y − i.
            bool flipSide = 90 < q & q <= 270;

            // The line is y = slope·x + intercept in image coordinates, where rows grow downward.
            intercept = y - slope * x;

            if (flipSide)
            {
                // (t, s) is a unit normal to the line. Moving a pixel 2·distance along it lands on
                // its mirror image, with the sign depending on the side.
                s = Math.Sin((q - 90) * radiansPerDegree);
                t = Math.Cos((q - 90) * radiansPerDegree);
            }
            else
            {
                s = Math.Sin((q + 90) * radiansPerDegree);
                t = Math.Cos((q + 90) * radiansPerDegree);
            }
            Bitmap padded = new Bitmap(w + border * 2, h + border * 2, b.PixelFormat);
            Graphics g = Graphics.FromImage(padded);
            g.Clear(o);
            g.DrawImageUnscaled(b, border, border);
            g.Dispose();

            double srcX, srcY, distance;

            PixelBuffer src = new PixelBuffer(padded);
            PixelBuffer dst = new PixelBuffer(b);

            int i, j;

            for (i = 0; i < h; i++)
            {
                for (j = 0; j < w; j++)
                {
                    // Selects the side to overwrite: when flipSide is set, pixels above the line
                    // (smaller i), otherwise those below it; pixels exactly on the line satisfy
                    // neither strict test and are not written.
                    if ((flipSide & slope * j + intercept > i) | (!flipSide & slope * j + intercept < i))
                    {
                        // Perpendicular distance from (j, i) to the line; with slope 0 it reduces
                        // to |i − intercept|.
                        distance = Math.Abs(i - slope * j - intercept) / Math.Sqrt(1 + slope * slope);
                        // The sign of the step along (t, s) depends on the side, so the pixel
                        // moves across the line, by twice its distance, onto its mirror point.
                        if (i < slope * j + intercept)
                        {
                            srcX = j + 2 * distance * t;
                            srcY = i + 2 * distance * s;
                        }
                        else
                        {
                            srcX = j - 2 * distance * t;
                            srcY = i - 2 * distance * s;
                        }
                        if (bounds.Contains((float)srcX, (float)srcY))
                        {
                            srcX = srcX + border;
                            srcY = srcY + border;
                            SampleBicubic(dst, src, j, i, srcX, srcY);
                        }
                        else
                        {
                            // Mirror points outside bounds are filled with o directly rather than
                            // left as the original pixel.
                            dst[j, i, ColorChannel.Red] = o.R;
                            dst[j, i, ColorChannel.Green] = o.G;
                            dst[j, i, ColorChannel.Blue] = o.B;
                        }
                    }
                }
            }
            src.Dispose();
            dst.Dispose();
            padded.Dispose();

            return true;
        }

        /// <summary>
        /// Polar mosaic about (x, y), or about the image centre when both are 0: each pixel's
        /// distance is snapped to a multiple of r and its angle in degrees to a multiple of r1, and
        /// the snapped polar point is its cell's representative pixel. Three passes sum colours per
        /// representative, store each cell's mean at the representative in the clone, and paint
        /// every pixel with its representative's colour. r and r1 are integer divisors and must be
        /// non-zero.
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

            // One accumulator per pixel position, indexed [x, y]; only representative positions
            // get a non-zero Count.
            ChannelAccumulator[,] cells = new ChannelAccumulator[w, h];

            if (x == 0 & y == 0)
            {
                x = w / 2;
                y = h / 2;
            }

            const double degreesPerRadian = 180 / Math.PI;
            double radius, angle;
            int f, j;

            var bounds = new Rectangle(0, 0, w - 1, h - 1);

            Bitmap copy = b.Clone() as Bitmap;
            PixelBuffer copyPixels = new PixelBuffer(copy);
            PixelBuffer pixels = new PixelBuffer(b);

            int m, n;

            for (m = 0; m < h; m++)
            {
                for (n = 0; n < w; n++)
                {
                    radius = Math.Sqrt((n - x) * (n - x) + (m - y) * (m - y));
                    angle = Math.Atan2(m - y, n - x) * degreesPerRadian;
                    // Integer division snaps down after rounding: r = 10 turns a distance of 37.4
                    // into 37 and then 30.
                    radius = (int)(radius + 0.5) / r * r;
                    // Negative angles truncate toward zero, so they snap toward 0°: with r1 = 15,
                    // 52.3° becomes 45° and −52.3° becomes −45°. The snapped angle is converted
                    // back to radians for Cos and Sin.
                    angle = (int)(angle + 0.5) / r1 * r1 / degreesPerRadian;
                    f = (int)(radius * Math.Cos(angle) + x);
                    j = (int)(radius * Math.Sin(angle) + y);
                    // Pixels whose representative falls outside bounds add nothing here and are
                    // left unchanged in the third pass.
                    if (bounds.Contains(f, j))
                    {
                        copyPixels.SelectPixel(n, m);
                        cells[f, j].RedSum = cells[f, j].RedSum + copyPixels.Red;
                        cells[f, j].GreenSum = cells[f, j].GreenSum + copyPixels.Green;
                        cells[f, j].BlueSum = cells[f, j].BlueSum + copyPixels.Blue;
                        cells[f, j].Count = cells[f, j].Count + 1;
                    }
                }
            }

            int i, k;

            // Means are written into the clone in place; the third pass only reads representative
            // positions, and each of those was counted at least once because the first pass
            // computed it from the same pixel with identical arithmetic. The two mapping formulas
            // must stay identical for this to hold.
            for (i = 0; i < h; i++)
            {
                for (k = 0; k < w; k++)
                {
                    if (cells[k, i].Count != 0)
                    {
                        copyPixels.SelectPixel(k, i);
                        copyPixels.Red = (byte)(cells[k, i].RedSum / cells[k, i].Count);
                        copyPixels.Green = (byte)(cells[k, i].GreenSum / cells[k, i].Count);
                        copyPixels.Blue = (byte)(cells[k, i].BlueSum / cells[k, i].Count);
                    }
                }
            }

            int l, d;

            for (l = 0; l < h; l++)
            {
                for (d = 0; d < w; d++)
                {
                    radius = Math.Sqrt((d - x) * (d - x) + (l - y) * (l - y));
                    angle = Math.Atan2(l - y, d - x) * degreesPerRadian;
                    radius = (int)(radius + 0.5) / r * r;
                    angle = (int)(angle + 0.5) / r1 * r1 / degreesPerRadian;
                    f = (int)(radius * Math.Cos(angle) + x);
                    j = (int)(radius * Math.Sin(angle) + y);
                    if (bounds.Contains(f, j))
                    {
                        pixels.SelectPixel(d, l);
                        copyPixels.SelectPixel(f, j);
                        pixels.Red = copyPixels.Red;
                        pixels.Green = copyPixels.Green;
                        pixels.Blue = copyPixels.Blue;
                    }
                }
            }
            copyPixels.Dispose();
            pixels.Dispose();
            copy.Dispose();
            return true;
        }

        /// <summary>
        /// Redraws the image as vertical bands x pixels apart whose edges follow a periodic wave of
        /// q rows with shape t: for each band and block of q rows, the colours under the wavy span
        /// are averaged from a clone and repainted as antialiased horizontal lines in that mean
        /// colour. x must be 5..20 and q 5..60.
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
            // y is x as a double and serves as the wave's amplitude; a[k] holds the half-width for
            // row phase k and d[k] its rounded value. Any t outside the four cases leaves both
            // arrays zero.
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
                        // Square wave: with q = 10 and x = 8, phases 0–4 have half-width 8 and
                        // phases 5–9 have 0.
                        if (k < q2 / 2)
                        {
                            a[k] = y;
                        }
                        else
                        {
                            a[k] = 0;
                        }
                        d[k] = (int)(a[k] + 0.5);
                    }
                    break;
                case WaveShape.caKline:
                    // Trikotnik
                    for (k2 = 0; k2 < q; k2++)
                    {
                        if (k2 < q2 / 2)
                        {
                            // Triangle wave rising from 0 at phase 0 to x at phase q/2 and falling
                            // back; with q = 10 and x = 8, phase 2 gives 8·2·2/10 = 3.2, rounded
                            // to 3 in d.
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
                        if (j3 < q2 / 6)
                        {
                            // Trapezoid: it rises to x over the first sixth of the period, stays
                            // at x until the half, falls to 0 by two thirds and stays there. At
                            // phase q/2 the falling formula gives 4x − 3x = x, so the pieces join.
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
                            // Triangle with a sine term of amplitude x/8 subtracted on the rise
                            // and added on the fall; the term is zero at phases 0, q/4 and q/2, so
                            // the ends match the plain triangle.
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
            b1 = b.Clone() as Bitmap;
            g = Graphics.FromImage(b);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            p = new Pen(Color.Black, 1);
            b2 = new PixelBuffer(b1);

            // j is each band's centre column, stepping by x; the bound w − 1 + x lets a band
            // centre reach past the last column so the right edge is still covered. r flips per
            // band, alternating the profile used and the starting row.
            for (j = 0; j < w - 1 + x; j = j + x)
            {
                r = !r;
                if (r)
                {
                    j4 = 0;
                }
                else
                {
                    // Alternate bands start their row blocks q/2 rows earlier, so their block
                    // boundaries are offset by q/2 from those of the neighbouring bands; rows
                    // before 0 are skipped below.
                    j4 = -q / 2;
                }
                for (j1 = j4; j1 < h - 1; j1 = j1 + q)
                {
                    int r1 = 0;
                    c1 = r1;
                    c = r1;
                    c2 = r1;
                    c3 = r1;
                    // Sampling covers columns j − j5 through j + j5 of each row in the block,
                    // clipped to the image.
                    for (d1 = j1; d1 < j1 + q; d1++)
                    {
                        if (!(d1 > h - 1 | d1 < 0))
                        {
                            // The profile phase comes from the absolute row, not the position in
                            // the block, so the wave lines up across bands; d1 is non-negative
                            // here, so % does not go negative.
                            k2 = d1 % q;
                            if (r)
                            {
                                j5 = d[k2];
                                c4 = a[k2];
                            }
                            else
                            {
                                // Alternate bands use the complement x − d, so at any row the two
                                // kinds of band have half-widths summing to x.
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
                    // Blocks with no counted pixel are not drawn; otherwise one mean colour serves
                    // every row of the block.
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
                                // Each row of the block gets a line of length 2·c4 centred on
                                // column j; with SmoothingMode.AntiAlias the fractional profile a
                                // gives soft edges instead of the whole-pixel steps of d used for
                                // sampling.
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
