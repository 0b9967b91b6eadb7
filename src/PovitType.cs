/// <summary>
/// None keeps the label's pivot; every other name is one of UIWidget.Pivot's.
/// </summary>
public enum PovitType
{
    None = 0,
    TopLeft,
    Top,
    TopRight,
    Left,
    Center,
    Right,
    BottomLeft,
    Bottom,
    BottomRight,
}
