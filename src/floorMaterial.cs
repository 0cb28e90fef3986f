/*
 * Tells the Footsteps component on the object named "Footsteps" which surface the player is on. It
 * switches the footstep set when the player enters this trigger and, for rugs and rubble, again
 * when the player leaves it.
 */
using UnityEngine;

public class floorMaterial : MonoBehaviour
{
    Footsteps footstepScript;

    public enum FloorTypes                               // Let you switch the floor type on the object via this enum
    {
        Wood,
        Marble,
        Rug,
        Rubble
    };

    public FloorTypes floorType = FloorTypes.Wood;

    // Use this for initialization
    void Start()
    {
        footstepScript = GameObject.Find("Footsteps").GetComponent<Footsteps>();
    }

    /// <summary>
    /// Each floor type maps to one Make method; entering a Marble trigger, for example, calls
    /// MakeFootstepsMarble.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            switch (floorType)
            {
                case FloorTypes.Wood:
                    footstepScript.MakeFootstepsWood();
                    break;
                case FloorTypes.Marble:
                    footstepScript.MakeFootstepsMarble();
                    break;
                case FloorTypes.Rug:
                    footstepScript.MakeFootstepsRug();
                    break;
                case FloorTypes.Rubble:
                    footstepScript.MakeFootstepsRubble();
                    break;
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            // Only Rug and Rubble change the set on exit, Rug back to wood and Rubble to marble;
            // leaving a Wood or Marble trigger keeps the current footsteps.
            switch (floorType)
            {
                case FloorTypes.Rug:
                    footstepScript.MakeFootstepsWood();
                    break;
                case FloorTypes.Rubble:
                    footstepScript.MakeFootstepsMarble();
                    break;
            }
        }
    }
}
