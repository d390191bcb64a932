/// <summary>
/// Nine text anchor points in three rows of three columns.
/// </summary>
public enum TextfxTextAnchor
{
    UpperLeft,
    UpperCenter,
    UpperRight,
    MiddleLeft,
    MiddleCenter,
    MiddleRight,
    LowerLeft,
    LowerCenter,
    LowerRight
}
