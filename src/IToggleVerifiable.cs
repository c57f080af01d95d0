/// <summary>
/// Lets a component veto the opening or closing of a panel, and be told when it did so.
/// </summary>
public interface IToggleVerifiable
{
    bool CanOpen();
    bool CanClose();
    void NotifyCantOpen();
    void NotifyCantClose();
}
