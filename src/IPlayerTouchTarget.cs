using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Told when the player walks into it; player is the object tagged Player.
/// </summary>
public interface IPlayerTouchTarget : IEventSystemHandler
{
    void PlayerTouch(GameObject player);
}
