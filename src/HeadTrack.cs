/*
 * Turns a head toward the player by scrubbing an animation instead of rotating the transform. Each
 * frame it measures the flat angle between the head's facing and the player, signs it by the
 * player's side, and maps it into 0..1. It then pins the "180" animation state at that normalized
 * time. The player is looked up once by tag in Start.
 */
using UnityEngine;

public class HeadTrack : MonoBehaviour {
    public  Animator    headAnimator;
    public     bool        flip;
    public     bool        reverse;

    private  GameObject  player;

    void Start()
    {
        player = GameObject.FindGameObjectWithTag(Tags.Player);
    }

    void Update()
    {
        //get the planar representation of the vector head -> player
        Vector3 playerPosition = new Vector3(player.transform.position.x, 0, player.transform.position.z);
        Vector3 headPosition = new Vector3(transform.position.x, 0, transform.position.z);
        // Zeroing y makes height differences irrelevant to the angle.
        Vector3 dir = playerPosition - headPosition;
        //get the angle between head and dir
        float angle = reverse ? Vector3.Angle(transform.forward * -1, dir) : Vector3.Angle(transform.forward, dir);
        //if player is to the right of the head, animate to the right side of 360 degrees
        if (player.transform.position.z > transform.position.z)
            angle *= -1;


        // The side test uses world z, not the head's own axes. Flip inverts the result, and
        // reverse measures from the back direction with a second sign change on world x.
        if (flip)
            angle *= -1;


        // The signed angle is then shifted by 90, clamped to 0..180 and divided by 180. For
        // example, with forward along +x and both options off, a player straight ahead maps 0 to
        // 0.5. One at higher z maps -90 to 0, and one behind maps 180 to 270, clamped to 1.
        if(reverse)
        {
            if (player.transform.position.x > transform.position.x)
                angle *= -1;
        }

        //map (-90.90) -> (0, 180)
        angle = Mathf.Clamp(angle + 90, 0, 180);


        //the animation goes from 0 to 1
        float normalized = (angle / 180);

        //use that to jump to the correct normalized time in animation
        headAnimator.Play("180", 0, normalized);

    
    }
}
