/*
 * Keeps a static list of teleport spots so they can be shown, hidden, activated or deactivated
 * together, and sends a selected spot to the player's controller. LookOn and LookOff switch the
 * particle emitter and the animator's "highlighted" flag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class TeleportArea : MonoBehaviour, IEventSystemHandler, IVisualMessageTarget
{
    public Animator teleportAnim;

    public Transform teleportDest;

    public bool standingOnly;

    public Seat seat;

    public ParticleEmitter pe;
    public float range = 7.0f;

    public GameObject lightbeam;
    public GameObject model;

    bool showing = false;

    private PlayerController player;
    private Material material;

    private float leavesRadius;

    /// <summary>
    /// A spot leaves the list when it is destroyed.
    /// </summary>
    public static List<TeleportArea> Teleports = new List<TeleportArea>();

    /// <summary>
    /// Hide and Deactivate both end in SetActive(false), and Show and Activate both in
    /// SetActive(true); only the Activate and Deactivate pair goes through the instance methods.
    /// </summary>
    public static void HideTeleports()
    {
        foreach (TeleportArea teleport in TeleportArea.Teleports)
        {
            teleport.gameObject.SetActive(false);
        }
    }

    public static void ShowTeleports()
    {
        foreach (TeleportArea teleport in TeleportArea.Teleports)
        {
            teleport.gameObject.SetActive(true);
        }
    }

    public static void ActivateTeleports()
    {
        foreach (TeleportArea teleport in TeleportArea.Teleports)
        {
            teleport.ActivateTeleport();
        }
    }

    public static void DeactivateTeleports()
    {
        foreach (TeleportArea teleport in TeleportArea.Teleports)
        {
            teleport.DeactivateTeleport();
        }
    }

    void Awake()
    {
        showing = false;
        pe.emit = false;

        // The spot is added to the list before it deactivates itself, so inactive spots remain
        // listed and can be reactivated through the static methods.
        Teleports.Add(this);

        // Because Awake deactivates the object, Start and its player lookup run only after the
        // spot is first activated.
        DeactivateTeleport();
    }

    // Use this for initialization
    void Start()
    {
        player = GameObject.FindGameObjectWithTag(Tags.Player).GetComponent<PlayerController>();
    }

    void OnDestroy()
    {
        Teleports.Remove(this);
    }

    public void ActivateTeleport()
    {

        gameObject.SetActive(true);
    }

    public void DeactivateTeleport()
    {
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Select()
    {
        // The player's standing state is read at the moment of selection and passed along with
        // this spot.
        player.TeleportTo(this, player.IsStanding());
    }

    public void LookOn()
    {
        if (pe != null)
        {
            pe.emit = true;
        }
        teleportAnim.SetBool("highlighted", true);
    }

    public void LookOff()
    {
        if (pe != null)
        {
            pe.emit = false;
        }
        teleportAnim.SetBool("highlighted", false);
    }

    public void Deselect()
    {
    }
}
