/// <summary>
/// Told by PersistentUIController when its pause button opens or closes the pause menu.
/// </summary>
public interface PersistentPauseDelegate
{
    void PauseMenuToggled(bool isOpen);
}
