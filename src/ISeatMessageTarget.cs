using UnityEngine.EventSystems;

/// <summary>
/// Told by a Seat when the player has sat down there and when they have stood up again.
/// </summary>
public interface ISeatMessageTarget : IEventSystemHandler
{
    void OnSit();
    void OnStand();
}
