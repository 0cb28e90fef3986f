using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Something the d-pad can move a highlight onto, such as a card stack or a book option.
/// </summary>
public interface IDPADTarget : IEventSystemHandler
{
    void OnHighlight();
    void OnRemoveHighlight();
    void OnSelect();

    // Links source as the neighbour reached by going back the opposite way of direction.
    void SetReturnDirection(CardGame.Direction direction, GameObject source);
}
