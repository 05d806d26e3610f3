using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace ToBlog
{
    /// <summary>
    /// Locks a whole bitmap for reading and writing in the given format until Dispose.
    /// Coordinates are (x = column, y = row).
    /// </summary>
    public unsafe abstract class LockedBitmap : IDisposable
    {
        private readonly Bitmap bitmap;
        private BitmapData data;
        protected readonly byte* scan0;
        protected readonly int stride;

        protected LockedBitmap(Bitmap b, PixelFormat format)
        {
            bitmap = b;
            data = b.LockBits(new Rectangle(0, 0, b.Width, b.Height), ImageLockMode.ReadWrite, format);
            scan0 = (byte*)data.Scan0;
            stride = data.Stride;
        }

        public void Dispose()
        {
            if (data != null)
            {
                bitmap.UnlockBits(data);
                data = null;
            }
        }
    }

    /// <summary>
    /// 24 or 32 bits a pixel, in memory order B, G, R and A. The cursor is the pixel chosen last.
    /// </summary>
    public unsafe abstract class ChannelBitmap : LockedBitmap
    {
        private readonly int bytesPerPixel;
        private int cursor;

        protected ChannelBitmap(Bitmap b, PixelFormat format, int bytesPerPixel) : base(b, format)
        {
            this.bytesPerPixel = bytesPerPixel;
        }

        public byte this[int x, int y, ColorChannel c]
        {
            get { return scan0[y * stride + x * bytesPerPixel + Channel(c)]; }
            set { scan0[y * stride + x * bytesPerPixel + Channel(c)] = value; }
        }

        /// <summary>
        /// Channel c of the pixel at the cursor.
        /// </summary>
        protected byte this[ColorChannel c]
        {
            get { return scan0[cursor + Channel(c)]; }
            set { scan0[cursor + Channel(c)] = value; }
        }

        private static int Channel(ColorChannel c)
        {
            switch (c)
            {
                case ColorChannel.Red: return 2;
                case ColorChannel.Green: return 1;
                case ColorChannel.Blue: return 0;
                default: return 3;
            }
        }

        public void SelectPixel(int x, int y)
        {
            cursor = y * stride + x * bytesPerPixel;
        }

        public byte Red { get { return this[ColorChannel.Red]; } set { this[ColorChannel.Red] = value; } }
        public byte Green { get { return this[ColorChannel.Green]; } set { this[ColorChannel.Green] = value; } }
        public byte Blue { get { return this[ColorChannel.Blue]; } set { this[ColorChannel.Blue] = value; } }
    }

    /// <summary>
    /// Format24bppRgb pixels.
    /// </summary>
    public unsafe class PixelBuffer : ChannelBitmap
    {
        public PixelBuffer(Bitmap b) : base(b, PixelFormat.Format24bppRgb, 3) { }

        /// <summary>
        /// Index of the pixel's last byte, its R; G and B are the two before it.
        /// </summary>
        public int RedIndex(int x, int y)
        {
            return y * stride + 3 * x + 2;
        }

        public byte this[int i]
        {
            get { return scan0[i]; }
            set { scan0[i] = value; }
        }
    }

    /// <summary>
    /// Format32bppArgb pixels.
    /// </summary>
    public unsafe class ChannelPixelAccessor : ChannelBitmap
    {
        public ChannelPixelAccessor(Bitmap b) : base(b, PixelFormat.Format32bppArgb, 4) { }

        public byte Alpha { get { return this[ColorChannel.Alpha]; } set { this[ColorChannel.Alpha] = value; } }
    }

    /// <summary>
    /// Format8bppIndexed pixels: the raw palette index.
    /// </summary>
    public unsafe class GrayPixelReader : LockedBitmap
    {
        public GrayPixelReader(Bitmap b) : base(b, PixelFormat.Format8bppIndexed) { }

        public byte this[int x, int y]
        {
            get { return scan0[y * stride + x]; }
            set { scan0[y * stride + x] = value; }
        }
    }

    /// <summary>
    /// Format1bppIndexed pixels, most significant bit first; true is palette index 1.
    /// </summary>
    public unsafe class BitPixelWriter : LockedBitmap
    {
        public BitPixelWriter(Bitmap b) : base(b, PixelFormat.Format1bppIndexed) { }

        public bool this[int x, int y]
        {
            set
            {
                byte mask = (byte)(0x80 >> (x & 7));
                if (value)
                    scan0[y * stride + (x >> 3)] |= mask;
                else
                    scan0[y * stride + (x >> 3)] &= (byte)~mask;
            }
        }
    }

    /// <summary>
    /// Sums of R, G and B and a pixel count.
    /// </summary>
    public struct ChannelAccumulator
    {
        public int RedSum, GreenSum, BlueSum, Count;
    }
}
