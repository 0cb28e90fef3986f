using UnityEngine.EventSystems;

/// <summary>
/// Something the player can point at: InputHandler sends LookOn and LookOff as the gaze or laser
/// moves over it, Select on a click and Deselect when the selection is dropped.
/// </summary>
public interface IVisualMessageTarget : IEventSystemHandler
{
    void Select();
    void Deselect();
    void LookOn();
    void LookOff();
}
