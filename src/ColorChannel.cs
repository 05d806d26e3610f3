/// <summary>
/// Colour channel of a pixel. FA is another name for Alpha and R for Red. All selects every
/// channel at once (AddImages).
/// </summary>
public enum ColorChannel
{
    Red,
    Green,
    Blue,
    Alpha,
    All,
    FA = Alpha,
    R = Red
}
