/// <summary>
/// Three toast offset kinds; Up, being zero, is the default value.
/// </summary>
public enum ToastOffsetType
{
    Up,
    Down,
    FixUp,
}
