/// <summary>
/// Marks a window script; UIWindow reaches its SetWindowData through SendMessage.
/// </summary>
public interface IWindowBehaviour
{
}
