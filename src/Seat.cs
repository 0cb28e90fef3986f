using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A place to sit, reached through the TeleportArea whose seat it is. It holds where a book opens
/// for the seated player and tells its targets (the table's CardGame, the chair) when the player
/// has sat down and when they have stood up.
/// </summary>
public class Seat : MonoBehaviour
{
    // Where the journal or menu book opens while the player sits here.
    public Transform bookTrans;

    // Objects with ISeatMessageTarget components to tell.
    public GameObject[] targets;

    public void NotifySit()
    {
        Notify((x, y) => x.OnSit());
    }

    public void NotifyStand()
    {
        Notify((x, y) => x.OnStand());
    }

    void Notify(ExecuteEvents.EventFunction<ISeatMessageTarget> call)
    {
        if (targets == null)
        {
            return;
        }

        foreach (GameObject target in targets)
        {
            if (target != null)
            {
                ExecuteEvents.Execute<ISeatMessageTarget>(target, null, call);
            }
        }
    }
}
