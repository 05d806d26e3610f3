using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace ToBlog
{
	public static partial class ImageEffects
	{
		/// <summary>
		/// Bicubic interpolation sample code (Source: Wikipedia)
		/// </summary>
		public static void SampleBicubic2(PixelBuffer dest, PixelBuffer src, int destX, int destY, double x, double y)
		{
			// Samples the 4x4 neighbourhood from floor(x)-1 to floor(x)+2 on each axis, so src is
			// read up to one pixel before and two pixels after (x, y); callers pad the source for
			// this reach.
			int x1 = (int)Math.Floor(x);
			int y1 = (int)Math.Floor(y);
			double r2 = 0;
			double g2 = r2;
			double b2 = r2;
			for (int j = y1 - 1; j < y1 + 3; j++)
			{
				for (int i = x1 - 1; i < x1 + 3; i++)
				{
					// w and h are distances in pixels from the sample point to tap (i, j), between
					// 0 and 3 for the taps visited.
					double w = Math.Abs(x - i);
					double h = Math.Abs(y - j);

					double ww;
					double wh;

					// B-Spline
					//Wiki: http://en.wikipedia.org/wiki/Image_scaling
					if (w < 1)
						ww = (7 * w * w * w) / 6 - 2 * w * w + (double)8 / 9;
					else
						ww = 2 * w * w - (double)10 / 3 * w - (double)7 / 18 * w * w * w + (double)16 / 9;

					if (h < 1)
						wh = (7 * h * h * h) / 6 - 2 * h * h + (double)8 / 9;
					else
						wh = 2 * h * h - (double)10 / 3 * h - (double)7 / 18 * h * h * h + (double)16 / 9;

					// The weight of a tap is the product of its horizontal and vertical kernel
					// values; the sum is not divided by the total weight, so results can leave
					// 0..255 and are clamped below.
					b2 += src[i, j, ColorChannel.Blue] * wh * ww;
					g2 += src[i, j, ColorChannel.Green] * wh * ww;
					r2 += src[i, j, ColorChannel.Red] * wh * ww;

				}
			}

			// Only blue, green and red are written, so any alpha channel of dest is left as it
			// was.
			dest[destX, destY, ColorChannel.Blue] = ClampToByte(b2);
			dest[destX, destY, ColorChannel.Green] = ClampToByte(g2);
			dest[destX, destY, ColorChannel.Red] = ClampToByte(r2);

		}

		/// <summary>
		/// Lanczos interpolation sample code (Source: Wikipedia)
		/// </summary>
		public static void SampleLanczos(PixelBuffer dest, PixelBuffer src, int destX, int destY, double x, double y)
		{
			// Same 4x4 tap layout as the bicubic sampler: one pixel before floor(x) and two after
			// on each axis.
			int xx = (int)Math.Floor(x);
			int yy = (int)Math.Floor(y);
			double b2, g2, r2;
			double pi = Math.PI;


			r2 = g2 = b2 = 0;

			for (int j = yy - 1; j < yy + 3; j++)
			{
				for (int i = xx - 1; i < xx + 3; i++)
				{
					double w = Math.Abs(x - i);
					double h = Math.Abs(y - j);

					double ww;
					double wh;

					// At distance 0 the kernel formula is 0/0, so the limit value 1 is used
					// instead; for example w = 0.5 gives sin(pi/2)*sin(pi/4)/(0.5*pi*pi*0.25),
					// about 0.573.
					if (w == 0)
					{
						ww = 1;
					}
					else
					{
						// The product sin(pi w)*sin(pi w/2)/(pi^2 w^2/2) is sinc(w)*sinc(w/2), a
						// Lanczos window with a = 2.
						ww = Math.Sin(pi * w) * Math.Sin(0.5 * pi * w) / (0.5 * pi * pi * w * w);
					}
					if (h == 0)
					{
						wh = 1;
					}
					else
					{
						wh = Math.Sin(pi * h) * Math.Sin(0.5 * pi * h) / (0.5 * pi * pi * h * h);
					}

					b2 += src[i, j, ColorChannel.Blue] * wh * ww;
					g2 += src[i, j, ColorChannel.Green] * wh * ww;
					r2 += src[i, j, ColorChannel.Red] * wh * ww;
				}
			}

			dest[destX, destY, ColorChannel.Blue] = ClampToByte(b2);
			dest[destX, destY, ColorChannel.Green] = ClampToByte(g2);
			dest[destX, destY, ColorChannel.Red] = ClampToByte(r2);
		}

		/// <summary>
		/// Applies a swirl effect around (x, y); the rotation grows with the distance from the center.
		/// The image must be 24bppRgb. If x and y are both 0, x and y are set to half the width and height of the image.
		/// </summary>
		public static bool ApplySwirl(ref Bitmap b, double kakudo, int x, int y, Color fillColor)
		{
			// 24bppRgb check
			if (b.PixelFormat != PixelFormat.Format24bppRgb)
				return false;

			int width = b.Width;
			int height = b.Height;

			// Padding in pixels around the copied source, so sampler taps near the edge read
			// fillColor rather than falling outside the buffer.
			int routeWidth = 2;
			double angle = kakudo;

			// If x and y are both 0, use the image center
			if (x == 0 & y == 0)
			{
				// Because of this rule the pixel (0, 0) itself cannot be chosen as the center.
				x = width / 2;
				y = height / 2;
			}

			// Image Expansion
			Bitmap newImage = new Bitmap(width + routeWidth * 2, height + routeWidth * 2, b.PixelFormat);
			Graphics g = Graphics.FromImage(newImage);
			g.Clear(fillColor);
			g.DrawImageUnscaled(b, routeWidth, routeWidth);
			g.Dispose();

			// Original image canvas
			g = Graphics.FromImage(b);
			g.Clear(fillColor);
			g.Dispose();

			// Source points from -1 up to width and height are accepted; the padding of 2 keeps
			// the sampler's reach inside newImage.
			RectangleF rf = new RectangleF(-1, -1, width + 1, height + 1);
			double rad;
			double kyori;
			double centerR;
			double centerF;
			double afterX;
			double afterY;
			PixelBuffer ob = new PixelBuffer(newImage);
			PixelBuffer ob2 = new PixelBuffer(b);

			for (int y0 = 0; y0 < height; y0++)
			{
				for (int x0 = 0; x0 < width; x0++)
				{
					kyori = Math.Sqrt((x0 - x) * (x0 - x) + (y0 - y) * (y0 - y));
					rad = Math.Atan2(y0 - y, x0 - x);
					// The rotation added grows linearly with the distance from the center; for
					// example angle = 0.01 turns a pixel 50 pixels away by 0.5 radians.
					rad += angle * kyori;
					centerR = kyori * Math.Cos(rad);
					centerF = kyori * Math.Sin(rad);
					afterX = centerR + x;
					afterY = centerF + y;
					if (rf.Contains(new PointF((float)afterX, (float)afterY)))
					{
						// Shifts the source coordinate into newImage, whose origin is offset by
						// routeWidth.
						afterX += routeWidth;
						afterY += routeWidth;
						SampleBilinear(ob2, ob, x0, y0, afterX, afterY);
					}
				}
			}

			ob2.Dispose();
			ob.Dispose();
			newImage.Dispose();

			return true;
		}

		/// <summary>
		/// Blurs a part of the image. The image must be 24bppRgb.
		/// b: Image
		/// mosaicSize: effect size (1 to 30)
		/// r: effect area
		/// </summary>
		public static bool BlurRegion(ref Bitmap b, int mosaicSize, Rectangle r)
		{
			// 24bppRgb check
			if (b.PixelFormat != PixelFormat.Format24bppRgb)
				return false;
			// Size check
			if (mosaicSize < 1 | mosaicSize > 30)
				return false;

			// Copies only rectangle r into its own bitmap so the blur does not draw in pixels
			// outside r.
			Bitmap b2 = new Bitmap(r.Width, r.Height, PixelFormat.Format24bppRgb);
			Graphics g2 = Graphics.FromImage(b2);
			g2.DrawImage(b, 0, 0, r, GraphicsUnit.Pixel);
			g2.Dispose();

			GaussianBlur(ref b2, mosaicSize);

			g2 = Graphics.FromImage(b);
			g2.DrawImageUnscaled(b2, r.Left, r.Top);
			g2.Dispose();
			b2.Dispose();

			return true;
		}

		/// <summary>
		/// Display image with alpha
		/// g: Graphics
		/// a: Image to be mixed
		/// mix: Alpha value (0 min, 1 max)
		///px: Image placement X coordinate
		///py: Image placement Y coordinate
		///r: area of a
		/// </summary>
		public static void DrawWithOpacity(Graphics g, Bitmap a, float mix, int px, int py, Rectangle r)
		{
			// width and height
			int w = r.Width;
			int h = r.Height;

			// Color matrix
			ColorMatrix matrix = new ColorMatrix();
			// Matrix33 scales the alpha component, so mix = 0.5 draws a at half opacity.
			matrix.Matrix33 = mix; // alpha

			// Alpha blend
			ImageAttributes attr = new ImageAttributes();
			attr.SetColorMatrix(matrix);

			// Display image
			g.DrawImage(a, new Rectangle(px, py, w, h), r.Left, r.Top, w, h, GraphicsUnit.Pixel, attr);

			attr.Dispose();
		}

		/// <summary>
		/// Display image with alpha
		/// g: Graphics
		/// a: Image to be mixed
		/// mix: Alpha value (0 min, 1 max)
		///px: Image placement X coordinate
		///py: Image placement Y coordinate
		/// </summary>
		public static void DrawWithOpacity(Graphics g, Bitmap a, float mix, int px, int py)
		{
			Rectangle r = new Rectangle(0, 0, a.Width, a.Height);

			DrawWithOpacity(g, a, mix, px, py, r);
		}

		/// <summary>
		/// Fades the image toward transparent at its edges. The result is a 32bppArgb image.
		/// </summary>
		public static bool ApplyVignette(ref Bitmap b)
		{
			// Image format check
			if (b.PixelFormat != PixelFormat.Format24bppRgb)
				return false;

			int width = b.Width;
			int height = b.Height;

			// Copy to a 32bpp image that has an alpha channel
			Bitmap b2 = new Bitmap(width, height, PixelFormat.Format32bppArgb);

			Graphics g = Graphics.FromImage(b2);
			g.DrawImageUnscaled(b, 0, 0);
			g.Dispose();


			double pi = Math.PI;
			double alpha;

			ChannelPixelAccessor wb = new ChannelPixelAccessor(b2);

			for (int Y = 0; Y < height; Y++)
			{
				for (int X = 0; X < width; X++)
				{
					// Alpha is the product of two half sine waves: 0 along every border and 1 at
					// the center, for example 0.5 at a quarter of the way along one axis while at
					// the center of the other.
					alpha = Math.Sin(pi * Y / height) * Math.Sin(pi * X / width);
					wb[X, Y, ColorChannel.Alpha] = (byte)(255 * alpha);
				}
			}

			wb.Dispose();
			// The 24bpp input is disposed and the caller's reference is replaced by the new
			// 32bppArgb bitmap.
			b.Dispose();

			b = b2;

			return true;
		}

		/// <summary>
		/// Image overlay process (with transparency around the fringe). The synthesizing image b2 is applied to the specified position (width px height py) of the image b.
		/// </summary>
		public static bool BlendWithSineWeights(Bitmap b, Bitmap b2, int px, int py)
		{
			// Image format check
			if (b.PixelFormat != PixelFormat.Format24bppRgb)
				return false;
			if (b2.PixelFormat != PixelFormat.Format24bppRgb)
				return false;

			int bw = b.Width;
			int bh = b.Height;
			int bw2 = b2.Width;
			int bh2 = b2.Height;

			double pi = Math.PI;
			double alpha;

			PixelBuffer ob = new PixelBuffer(b);
			PixelBuffer ob2 = new PixelBuffer(b2);

			for (int y = 0; y < bh2; y++)
			{
				// Rows and columns of b2 that fall outside b after offsetting by (px, py) are
				// skipped, so b2 may hang over the edges.
				if (y + py < 0 | y + py > bh - 1)
					continue;

				for (int x = 0; x < bw2; x++)
				{
					if (x + px < 0 | x + px > bw - 1)
						continue;

					// The weight is 0 at the top and left edges of b2 and peaks at its center, so
					// the overlay blends softly into b.
					alpha = Math.Sin(pi * y / bh2) * Math.Sin(pi * x / bw2);

					// New pixel
					ob.SelectPixel(x + px, y + py);
					ob2.SelectPixel(x, y);

					// This is a synthesizing image (ob2) and a specified image overlay
					ob.Red = (byte)((1 - alpha) * ob.Red + alpha * ob2.Red);
					ob.Green = (byte)((1 - alpha) * ob.Green + alpha * ob2.Green);
					ob.Blue = (byte)((1 - alpha) * ob.Blue + alpha * ob2.Blue);
				}
			}

			ob.Dispose();
			ob2.Dispose();

			return true;
		}

		/// <summary>
		/// Sets the whole image to the alpha value alfa and makes soft opaque spots at the given circles. The result is a 32bppArgb image.
		/// </summary>
		public static bool AddGlowSpots(ref Bitmap b, byte alfa, params GlowSpot[] fr)
		{
			// Image format check
			if (b.PixelFormat != PixelFormat.Format24bppRgb)
				return false;

			// Spot specified check
			if (fr.Length == 0)
				return false;

			// Image placement area
			int width = b.Width;
			int height = b.Height;

			// Create a 32bppArgb image
			Bitmap b2 = new Bitmap(width, height, PixelFormat.Format32bppArgb);
			Graphics g = Graphics.FromImage(b2);
			g.DrawImageUnscaled(b, 0, 0);
			g.Dispose();

			double r, px, py, rr, wr;

			ChannelPixelAccessor wb = new ChannelPixelAccessor(b2);

			// First, create an image with alfa

			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					wb[x, y, ColorChannel.Alpha] = alfa;
				}
			}


			// Create the spots

			for (int k = 0; k < fr.Length; k++)
			{
				// Work
				px = fr[k].cx;
				py = fr[k].cy;
				r = fr[k].r;
				// Radius squared, so the distance test below needs no square root.
				r *= r;


				for (int y = 0; y < height; y++)
				{
					for (int x = 0; x < width; x++)
					{
						// Radius search
						rr = (x - px) * (x - px) + (y - py) * (y - py);
						// The weight is 1.2 at the center, and is clamped to 1 while rr/r is at
						// most 1/6, that is inside about 41% of the radius; it reaches 0 at the
						// circle edge.
						wr = 1.2 * (1 - rr / r);

						if (wr > 1)
							wr = 1;

						if (wr > 0)
						{
							// Alpha synthesis
							// Priority is made from the value with the high concentration of alpha
							wb[x, y, ColorChannel.Alpha] = Math.Max(wb[x, y, ColorChannel.Alpha], ClampToByte(255 * wr));
						}

					}
				}
			}

			wb.Dispose();
			b.Dispose();

			b = b2;

			return true;
		}

		/// <summary>
		/// Creates the spots (alpha value, circles) and draws the result over the background color c.
		/// </summary>
		public static bool AddGlowSpotsOnColor(ref Bitmap b, Color c, byte alfa, params GlowSpot[] fr)
		{
			// On success b has been replaced by the 32bppArgb result, which is then flattened over
			// color c into a 24bpp image.
			if (!AddGlowSpots(ref b, alfa, fr))
				return false;

			Bitmap b2 = new Bitmap(b.Width, b.Height, PixelFormat.Format24bppRgb);
			Graphics g = Graphics.FromImage(b2);
			g.Clear(c);
			g.DrawImageUnscaled(b, 0, 0);
			g.Dispose();

			b.Dispose();

			b = b2;
			return true;
		}

		/// <summary>
		/// Sets the whole image to the alpha value alfa and makes soft opaque areas in the rectangles r. The result is a 32bppArgb image.
		/// </summary>
		public static bool AddRectangleGlow(ref Bitmap b, byte alfa, params Rectangle[] r)
		{
			// Image format check
			if (b.PixelFormat != PixelFormat.Format24bppRgb)
				return false;

			// Frame specified check
			if (r.Length == 0)
				return false;

			// Image placement area
			int width = b.Width;
			int height = b.Height;

			// Create a 32bppArgb image
			Bitmap b2 = new Bitmap(width, height, PixelFormat.Format32bppArgb);
			Graphics g = Graphics.FromImage(b2);
			g.DrawImageUnscaled(b, 0, 0);
			g.Dispose();

			double pi = Math.PI;
			double alpha;

			ChannelPixelAccessor wb = new ChannelPixelAccessor(b2);

			// First create an image with alpha
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					wb[x, y, ColorChannel.Alpha] = alfa;
				}
			}

			// Create a frame edge

			for (int i = 0; i < r.Length; i++)
			{
				// Area scan
				for (int y = r[i].Y; y < r[i].Y + r[i].Height; y++)
				{
					for (int x = r[i].X; x < r[i].X + r[i].Width; x++)
					{
						// Image range check
						if (x < 0 | x > width - 1 | y < 0 | y > height - 1)
							continue;

						// Create alpha synthesis values
						alpha = 1.2 * Math.Sin((x - r[i].X) * pi / r[i].Width) * Math.Sin((y - r[i].Y) * pi / r[i].Height);
						if (alpha > 1)
							alpha = 1;

						// Alpha combining
						// Priority is made from the value with the high concentration of alpha
						wb[x, y, ColorChannel.Alpha] = Math.Max(wb[x, y, ColorChannel.Alpha], (byte)(alpha * 255));
					}
				}
			}

			wb.Dispose();
			b.Dispose();

			b = b2;

			return true;
		}

		/// <summary>
		/// Creates the soft rectangles (alpha value, rectangles r) and draws the result over the background color c.
		/// </summary>
		public static bool AddRectangleGlowOnColor(ref Bitmap b, Color c, byte alfa, params Rectangle[] r)
		{
			if (!AddRectangleGlow(ref b, alfa, r))
				return false;

			Bitmap b2 = new Bitmap(b.Width, b.Height, PixelFormat.Format24bppRgb);
			Graphics g = Graphics.FromImage(b2);
			g.Clear(c);
			g.DrawImageUnscaled(b, 0, 0);
			g.Dispose();

			b.Dispose();

			b = b2;
			return true;
		}

		/// <summary>
		/// Gradient blend process (with transparency). The image subject to the effect must be 24bppRGB. The result is a 32bppArgb image.
		/// </summary>
		public static bool ApplyLinearGradient(ref Bitmap b, float[] fs, float[] ps, GradientDirection bd)
		{
			// Image format check
			if (b.PixelFormat != PixelFormat.Format24bppRgb)
				return false;

			int width = b.Width;
			int height = b.Height;

			// Copy to a 32bpp image that has an alpha channel
			Bitmap b2 = new Bitmap(width, height, PixelFormat.Format32bppArgb);

			Graphics g = Graphics.FromImage(b2);
			g.DrawImageUnscaled(b, 0, 0);
			g.Dispose();

			// Gradient colors
			Color color1 = Color.White;
			Color color2 = Color.Black;

			// Gradient direction
			Point point1 = new Point(-1, 0);
			Point point2 = new Point(0, 0);

			switch (bd)
			{
				case GradientDirection.Horizontal_LeftWhite:
					point2.X = width;
					break;

				case GradientDirection.Horizontal_RightWhite:
					point1.X = width;
					break;

				case GradientDirection.Vertical_TopWhite:
					point2.Y = height;
					break;

				case GradientDirection.Vertical_BottomWhite:
					point1.Y = height;
					break;

				case GradientDirection.CrossDown_LeftTop:
					point2.X = width;
					point2.Y = height;
					break;

				case GradientDirection.CrossDown_RightTop:
					point1.X = width;
					point2.Y = height;
					break;

				case GradientDirection.CrossDown_LeftBottom:
					point1.Y = height;
					point2.X = width;
					break;

				case GradientDirection.CrossDown_RightBottom:
					point1.X = width;
					point1.Y = height;
					break;
			}

			// Gradient specification
			Blend bend = new Blend();
			bend.Factors = fs;
			bend.Positions = ps;

			LinearGradientBrush brush = new LinearGradientBrush(point1, point2, color1, color2);
			brush.Blend = bend;

			// Apply gradient
			Rectangle r = new Rectangle(0, 0, width, height);
			// The gradient is painted over the 24bpp input, which serves as a scratch grayscale
			// mask; its content is no longer needed because b2 already holds a copy.
			g = Graphics.FromImage(b); // 24bppRgb Image
			g.FillRectangle(brush, r);
			g.Dispose();
			brush.Dispose();

			PixelBuffer ob2 = new PixelBuffer(b);

			// Copy the gradient to the alpha channel.
			ChannelPixelAccessor wb = new ChannelPixelAccessor(b2);
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					// With a white-to-black gradient all three channels are equal, so blue alone
					// gives the mask value stored as alpha.
					wb[x, y, ColorChannel.Alpha] = ob2[x, y, ColorChannel.Blue];
				}
			}

			wb.Dispose();
			ob2.Dispose();

			b.Dispose();

			// Based image
			b = b2;

			return true;
		}

		/// <summary>
		/// Gradient blend processing. The image subject to the effect must be 24bppRGB.
		/// </summary>
		public static bool ApplyLinearGradientInPlace(ref Bitmap b, float[] fs, float[] ps, GradientDirection bd)
		{

			// The clone is faded; b itself is turned gray and the faded colour copy is drawn over
			// it.
			Bitmap b2 = b.Clone() as Bitmap;

			if (!ApplyLinearGradient(ref b2, fs, ps, bd))
			{
				b2.Dispose();
				return false;
			}

			// The base image is made gray, then the faded copy is drawn over it.

			Grayscale(ref b);

			Graphics g = Graphics.FromImage(b);
			g.DrawImageUnscaled(b2, 0, 0);
			g.Dispose();

			b2.Dispose();

			return true;
		}

		/// <summary>
		/// Halftone process (drawing dots). q is the dot cell size (3 to 15). The result is returned in b2.
		/// </summary>
		public static bool ApplyHalftone(Bitmap b, int q, Color c1, Color c2, out Bitmap b2)
		{
			b2 = null;

			if (b.PixelFormat != PixelFormat.Format24bppRgb)
				return false;

			// Spot size check
			if (q < 3 | q > 15)
				return false;

			Bitmap b3 = b.Clone() as Bitmap;
			ConvertToIndexedGray(ref b3);

			// Acquisition image size
			int width = b.Width;
			int height = b.Height;

			// Reduction control value
			double fac = q / 28.5;

			// Blank image
			b2 = new Bitmap(width, height, PixelFormat.Format24bppRgb);
			Graphics g = Graphics.FromImage(b2);
			g.Clear(Color.White);
			g.SmoothingMode = SmoothingMode.AntiAlias;
			SolidBrush b4 = new SolidBrush(Color.Black);


			int num;
			double sa;
			float x, y, xx, yy, w, h;
			GrayPixelReader wb3 = new GrayPixelReader(b3);

			// Cells start below width-1 and height-1; cells cut off by the right or bottom edge
			// count only their pixels inside the image, so num stays above 0.
			for (int y0 = 0; y0 < height - 1; y0 += q)
			{
				for (int x0 = 0; x0 < width - 1; x0 += q)
				{
					num = 0;
					sa = 0;

					// Sum the darkness of the cell
					for (int y1 = y0; y1 < y0 + q; y1++)
					{
						for (int x1 = x0; x1 < x0 + q; x1++)
						{
							if (y1 > height - 1 | x1 > width - 1)
								continue;

							num++;
							sa += 255 - wb3[x1, y1];
						}
					}

					// Radius setting
					// The darker the cell, the larger the radius.
					sa = Math.Sqrt(sa / num) * fac;

					// Draw point
					x = x0 + q / 2f;
					y = y0 + q / 2f;
					xx = (float)(x - sa);
					yy = (float)(y - sa);
					w = (float)(sa * 2);
					h = (float)(sa * 2);

					g.FillEllipse(b4, xx, yy, w, h);
				}
			}

			wb3.Dispose();
			b3.Dispose();
			b4.Dispose();
			g.Dispose();

			// The dot image is turned to indexed gray so that its palette can be remapped to run
			// from c1 to c2.
			ConvertToIndexedGray(ref b2);

			ApplyGradientPalette(b2, c1, c2);

			return true;
		}

		/// <summary>
		/// Remapping in polar coordinates around (x, y).
		/// ang: Remapping factor. Must not be negative.
		/// </summary>
		public static bool ApplyBulge(ref Bitmap b, double ang, int x, int y, Color fillColor)
		{
			// 24bppRgb check
			if (b.PixelFormat != PixelFormat.Format24bppRgb)
				return false;

			if (ang < 0)
				return false;

			int width = b.Width;
			int height = b.Height;
			int routeWidth = 2;

			// If x and y are both 0, use the image center
			if (x == 0 & y == 0)
			{
				x = width / 2;
				y = height / 2;
			}

			// Image Expansion
			Bitmap newImage = new Bitmap(width + routeWidth * 2, height + routeWidth * 2, b.PixelFormat);
			Graphics g = Graphics.FromImage(newImage);

			// Fill with fillColor, then draw
			g.Clear(fillColor);
			g.DrawImageUnscaled(b, routeWidth, routeWidth);
			g.Dispose();

			// Current image
			g = Graphics.FromImage(b);
			g.Clear(fillColor);
			g.Dispose();


			double kyori;			// Distance in Cartesian coordinate system
			double rad;				// polar angle.
			double afterX, afterY;	// Coordinates after the move in polar coordinates

			RectangleF rf = new RectangleF(-1, -1, width + 1, height + 1);

			PixelBuffer ob = new PixelBuffer(newImage);
			PixelBuffer ob2 = new PixelBuffer(b);

			for (int y0 = 0; y0 < height; y0++)
			{
				for (int x0 = 0; x0 < width; x0++)
				{
					kyori = Math.Sqrt((x0 - x) * (x0 - x) + (y0 - y) * (y0 - y));
					rad = Math.Atan2(y0 - y, x0 - x);
					// Radius is mapped to sqrt(distance * ang); for ang = 100 a pixel 25 pixels
					// away samples from 50 pixels out, and the two meet at distance ang.
					afterX = Math.Sqrt(kyori * ang) * Math.Cos(rad) + x;
					afterY = Math.Sqrt(kyori * ang) * Math.Sin(rad) + y;

					if (rf.Contains(new PointF((float)afterX, (float)afterY)))
					{
						// Display
						afterX += routeWidth;
						afterY += routeWidth;
						SampleBicubic(ob2, ob, x0, y0, afterX, afterY);
					}
				}
			}

			ob.Dispose();
			ob2.Dispose();
			newImage.Dispose();

			return true;
		}

		/// <summary>
		/// Curve remap process
		/// </summary>
		public static bool ApplyPinch(ref Bitmap b, double kai, int x, int y, Color fillColor)
		{
			// 24bppRgb check
			if (b.PixelFormat != PixelFormat.Format24bppRgb)
				return false;

			if (kai < 0)
				return false;

			int width = b.Width;
			int height = b.Height;
			int routeWidth = 2;

			// If x and y are both 0, use the image center
			if (x == 0 & y == 0)
			{
				x = width / 2;
				y = height / 2;
			}

			// Image Expansion
			Bitmap newImage = new Bitmap(width + routeWidth * 2, height + routeWidth * 2, b.PixelFormat);
			Graphics g = Graphics.FromImage(newImage);

			// Fill with fillColor, then draw
			g.Clear(fillColor);
			g.DrawImageUnscaled(b, routeWidth, routeWidth);
			g.Dispose();

			// Current image
			g = Graphics.FromImage(b);
			g.Clear(fillColor);
			g.Dispose();



			double rad;				// angle in polar coordinates
			double afterX, afterY;	// In the polar coordinate system-after the movement in the coordinates
			double r;
			// The source radius is factor * r with r the squared distance; for kai = 1, a pixel 10
			// pixels out samples from 1 pixel out and one 100 pixels out samples from 100.
			double factor = kai / 100;

			RectangleF rf = new RectangleF(-1, -1, width + 1, height + 1);

			PixelBuffer ob = new PixelBuffer(newImage);
			PixelBuffer ob2 = new PixelBuffer(b);

			// Copy pixel
			for (int y0 = 0; y0 < height; y0++)
			{
				for (int x0 = 0; x0 < width; x0++)
				{
					r = (x0 - x) * (x0 - x) + (y0 - y) * (y0 - y);
					rad = Math.Atan2(y0 - y, x0 - x);
					afterX = (factor * r) * Math.Cos(rad) + x;
					afterY = (factor * r) * Math.Sin(rad) + y;


					if (rf.Contains(new PointF((float)afterX, (float)afterY)))
					{
						// Display
						afterX += routeWidth;
						afterY += routeWidth;
						SampleBicubic(ob2, ob, x0, y0, afterX, afterY);
					}
				}
			}

			ob.Dispose();
			ob2.Dispose();
			newImage.Dispose();

			return true;
		}

		/// <summary>
		/// Blur along the radius toward (x, y)
		/// </summary>
		public static bool ApplyZoomBlur(ref Bitmap b, double kai, int x, int y)
		{
			// 24bppRgb check
			if (b.PixelFormat != PixelFormat.Format24bppRgb)
				return false;

			int width = b.Width;
			int height = b.Height;

			double kyori;			// Distance in Cartesian coordinate system
			double rad;				// polar angle.
			double rad2;			// Remapping angle in polar coordinate system (considering the remapping value, new rad)
			double afterX;			// Remapping x value in Cartesian coordinate system
			double afterY;			// Remapping y value in Cartesian coordinate system
			int r;					// Color acquisition scan range

			// Samples are read from an unaltered clone so that pixels already blurred in this pass
			// do not feed into later ones.
			Bitmap b2 = b.Clone() as Bitmap;

			PixelBuffer ob = new PixelBuffer(b2);
			PixelBuffer ob2 = new PixelBuffer(b);

			for (int yy = 0; yy < height; yy++)
			{
				for (int xx = 0; xx < width; xx++)
				{
					kyori = Math.Sqrt((xx - x) * (xx - x) + (yy - y) * (yy - y));
					rad = Math.Atan2(yy - y, xx - x);
					// The trail length is one tenth of kai times the distance; for kai = 1 a pixel
					// 50 pixels away averages 6 samples taken along the line toward the center.
					r = (int)(kai * kyori * 0.1);

					if (r >= 1)
					{
						int red = 0;
						int green = 0;
						int blue = 0;
						int ave = 0;

						for (int Y = -r; Y <= 0; Y++)
						{
							double kyori2 = kyori + Y;

							rad2 = rad;

							afterX = (int)(kyori2 * Math.Cos(rad2) + x);
							afterY = (int)(kyori2 * Math.Sin(rad2) + y);
							if (afterX < 0 | afterX > width - 1)
								continue;
							if (afterY < 0 | afterY > height - 1)
								continue;


							ob.SelectPixel((int)afterX, (int)afterY);
							red += ob.Red;
							green += ob.Green;
							blue += ob.Blue;
							ave++;

						}

						ob2.SelectPixel(xx, yy);

						ob2.Red = (byte)(red / ave);
						ob2.Green = (byte)(green / ave);
						ob2.Blue = (byte)(blue / ave);
					}
				}
			}

			ob2.Dispose();
			ob.Dispose();
			b2.Dispose();

			return true;
		}

		/// <summary>
		/// Blur along the circle around (x, y)
		/// </summary>
		public static bool ApplySpinBlur(ref Bitmap b, double kai, int x, int y)
		{
			// 24bppRgb check
			if (b.PixelFormat != PixelFormat.Format24bppRgb)
				return false;

			int width = b.Width;
			int height = b.Height;

			// If x and y are both 0, use the image center
			if (x == 0 & y == 0)
			{
				x = width / 2;
				y = height / 2;
			}

			double kyori;			// Distance in Cartesian coordinate system
			double rad;				// Polar angle in polar coordinate system
			double rad2;			// Remapping angle in polar coordinate system (considering the remapping value, new rad)
			double afterX;			// Remapping x value in Cartesian coordinate system
			double afterY;			// Remapping y value in Cartesian coordinate system
			int r;					// Color acquisition scan range

			Bitmap b2 = b.Clone() as Bitmap;

			PixelBuffer ob = new PixelBuffer(b2);
			PixelBuffer ob2 = new PixelBuffer(b);

			for (int yy = 0; yy < height; yy++)
			{
				for (int xx = 0; xx < width; xx++)
				{
					kyori = Math.Sqrt((xx - x) * (xx - x) + (yy - y) * (yy - y));
					rad = Math.Atan2(yy - y, xx - x);
					// The arc length grows with the square root of the distance; each step adds
					// 0.007 radians, so r = 20 covers about 0.14 radians.
					r = (int)(Math.Sqrt(kyori) * kai);

					if (r >= 1)
					{
						int red = 0;
						int green = 0;
						int blue = 0;
						int ave = 0;

						for (int Y = 0; Y <= r; Y++)
						{
							double rad3 = rad + 0.007 * Y;		// Shift the angle

							rad2 = rad3;

							afterX = (int)(kyori * Math.Cos(rad2) + x);
							afterY = (int)(kyori * Math.Sin(rad2) + y);
							if (afterX < 0 | afterX > width - 1)
								continue;
							if (afterY < 0 | afterY > height - 1)
								continue;


							ob.SelectPixel((int)afterX, (int)afterY);
							red += ob.Red;
							green += ob.Green;
							blue += ob.Blue;
							ave++;

						}

						ob2.SelectPixel(xx, yy);

						ob2.Red = (byte)(red / ave);
						ob2.Green = (byte)(green / ave);
						ob2.Blue = (byte)(blue / ave);
					}
				}
			}

			ob2.Dispose();
			ob.Dispose();
			b2.Dispose();

			return true;
		}

		/// <summary>
		/// Square part remap process
		/// </summary>
		public static bool ApplyPolarWrap(ref Bitmap b, Color bc)
		{
			if (b.PixelFormat != PixelFormat.Format24bppRgb)
				return false;

			int width = b.Width;
			int height = b.Height;
			int hh2 = 3;					// x and y shift of the expanded image

			// Creation of re-generation frame
			int v = Math.Max(width, height);
			RectangleF rf = new RectangleF(-1, -1, v + 1, v + 1);

			// Back to the center
			Bitmap b2 = new Bitmap(v + hh2 * 2, v + hh2 * 2, PixelFormat.Format24bppRgb);
			Graphics g = Graphics.FromImage(b2);
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;
			g.Clear(bc);
			g.DrawImage(b, hh2, hh2, v, v);
			g.Dispose();

			// Save image
			Bitmap b3 = new Bitmap(v, v, PixelFormat.Format24bppRgb);
			g = Graphics.FromImage(b3);
			g.Clear(bc);
			g.Dispose();

			// Image rendering
			double afterX;			// Remapping x value in Cartesian coordinate system
			double afterY;			// Remapping y value in Cartesian coordinate system
			double ww = v / 2.0;
			double y2;

			PixelBuffer ob = new PixelBuffer(b2);
			PixelBuffer ob2 = new PixelBuffer(b3);

			// Copy pixel
			for (int y = 1; y < v; y++)
			{
				for (int x = 0; x < v; x++)
				{
					y2 = Math.Sqrt(2.0 * ww * y - y * y);
					if (y2 == 0)
						afterX = 0;
					else
						afterX = ww * (x - ww) / y2 + ww;

					afterY = y;

					if (rf.Contains(new PointF((float)afterX, (float)afterY)))
					{
						// Display
						afterX += hh2;
						afterY += hh2;
						SampleBicubic(ob2, ob, x, y, afterX, afterY);
					}
				}
			}

			ob.Dispose();
			ob2.Dispose();
			b2.Dispose();

			// Graphics based image
			g = Graphics.FromImage(b);
			g.Clear(bc);
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;
			// The square result is scaled back to the original width and height.
			g.DrawImage(b3, 0, 0, width, height);


			g.Dispose();
			b3.Dispose();

			return true;
		}
	}
}
