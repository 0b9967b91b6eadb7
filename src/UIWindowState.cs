/// <summary>
/// Three window states; None, being zero, is the default value.
/// </summary>
public enum UIWindowState
{
    None,
    Show,
    Hide,
}
