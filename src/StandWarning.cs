using UnityEngine;

/// <summary>
/// Warns a seated player whose head has moved too far from where the view was last centred, as
/// when they stand up or lean away. Recentring (OculusModeController.OnRecalibrate) calls Reset,
/// which takes the head's current place as its rest position.
/// </summary>
public class StandWarning : MonoBehaviour
{
    // The tracked head.
    public Transform head;

    // Shown while the head is out of place.
    public GameObject warning;

    // How far, in units, the head may move from its rest position before the warning shows.
    public float maxDistance = 0.4f;

    Vector3 restPosition;

    void Start()
    {
        Reset();
    }

    void Update()
    {
        if (head == null || warning == null)
        {
            return;
        }

        bool away = Vector3.Distance(head.localPosition, restPosition) > maxDistance;
        if (warning.activeSelf != away)
        {
            warning.SetActive(away);
        }
    }

    public void Reset()
    {
        restPosition = head.localPosition;

        if (warning != null)
        {
            warning.SetActive(false);
        }
    }
}
