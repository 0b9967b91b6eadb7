/// <summary>
/// Show fades and moves the text in; Scale scales it in.
/// </summary>
public enum UIGameEffectTextMode
{
    Show,
    Scale,
}
