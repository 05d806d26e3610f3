namespace ToBlog
{
    /// <summary>
    /// Interpolation used by RotateImage.
    /// </summary>
    public enum ResampleMode
    {
        Nearest3,
        Bilinear3,
        Bicubic3,
        Bicubic4,
        Bezier3,
        Spline3
    }

    /// <summary>
    /// Where ApplyLinearGradient puts the white end of the gradient.
    /// </summary>
    public enum GradientDirection
    {
        Horizontal_LeftWhite,
        Horizontal_RightWhite,
        Vertical_TopWhite,
        Vertical_BottomWhite,
        CrossDown_LeftTop,
        CrossDown_RightTop,
        CrossDown_RightBottom,
        CrossDown_LeftBottom
    }

    /// <summary>
    /// Wave profile: rectangle, triangle, trapezoid or sine. DrawWaveStripes names them Square,
    /// Sharply, Uneven and Sine, ApplyWaveStripes caNeostri, caKline, caRaci and caSinus.
    /// </summary>
    public enum WaveShape
    {
        Square,
        Sharply,
        Uneven,
        Sine,
        caNeostri = Square,
        caKline = Sharply,
        caRaci = Uneven,
        caSinus = Sine
    }

    /// <summary>
    /// Error diffusion kernel: Floyd-Steinberg (/16), Stucki (/42), Sierra (/32) or
    /// Jarvis-Judice-Ninke (/48). ErrorDiffusionDither names them Mat1 to Mat4.
    /// </summary>
    public enum DiffusionKind
    {
        Mat1,
        Mat2,
        Mat3,
        Mat4,
        DifSteinberg = Mat1,
        DifStucki = Mat2,
        DifSierra = Mat3,
        DifJainis_Ninke = Mat4
    }

    /// <summary>
    /// How CreateRotatedTiles turns the tiles.
    /// </summary>
    public enum TileOrientation
    {
        Balance,
        Clockwise,
        Reverse,
        Anticlockwise
    }

    /// <summary>
    /// Threshold grid of DitherToPalette.
    /// </summary>
    public enum DitherMatrixKind
    {
        gridD,
        grid0Drum,
        grid0Floyd,
        gridBayer,
        gridLine,
        gridx
    }

    /// <summary>
    /// Axis along which ExpandCanvasWithShift shifts.
    /// </summary>
    public enum ShiftDirection
    {
        Horizontal,
        Vertical
    }

    /// <summary>
    /// Wave formula of ApplyWave.
    /// </summary>
    public enum WaveAxis
    {
        SIN,
        XOR,
        XOY
    }

    /// <summary>
    /// Edge kernel of ApplyPencilSketch.
    /// </summary>
    public enum KernelKind
    {
        Edge_all,
        Edge_blur
    }

    /// <summary>
    /// Operation of ApplyMorphologicalFilter.
    /// </summary>
    public enum MorphologyMode
    {
        Dilate,
        Average,
        Erode
    }

    /// <summary>
    /// Axis of ApplyShiftDisplacement: horizontal (yoko), vertical (tate) or both (yotate).
    /// </summary>
    public enum ShiftAxis
    {
        yoko,
        tate,
        yotate
    }

    /// <summary>
    /// A glow spot of AddGlowSpots: centre column and row, and radius in pixels.
    /// </summary>
    public class GlowSpot
    {
        public double cx;
        public double cy;
        public double r;
    }

    /// <summary>
    /// A ring of DrawBorderFrames: width in pixels and opacity in percent (0 to 100).
    /// </summary>
    public class BorderLayer
    {
        public int Width;
        public int Opacity;
    }
}
