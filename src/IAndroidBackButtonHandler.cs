/// <summary>
/// Registered with AndroidBackButtonListener; only the most recently registered handler is told
/// about a back press.
/// </summary>
public interface IAndroidBackButtonHandler
{
    void HandleAndroidBackButton();
}
