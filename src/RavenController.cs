/*
 * Moves a raven between a fireplace and a conservatory by setting an animator flag, with a flap
 * sound on each move. At the fireplace it leaves once the player comes within scareDistance or its
 * random linger time runs out. In the conservatory it returns only when the linger time has passed
 * and the player is farther than scareDistance.
 */
using UnityEngine;

public class RavenController : MonoBehaviour
{
    public Animator ravenAnimator;
    public AudioSource flapSound;

    public float scareDistance;

    public float conservatoryLingerMinTime;
    public float conservatoryLingerMaxTime;

    public float fireplaceLingerMinTime;
    public float fireplaceLingerMaxTime;

    GameObject player;

    bool inConservatory;

    float timer;
    float shiftTime;

    // Use this for initialization
    void Start()
    {
        player = GameObject.FindGameObjectWithTag(Tags.Player);
        // The first linger time comes from the fireplace range because inConservatory starts
        // false.
        shiftTime = Random.Range(fireplaceLingerMinTime, fireplaceLingerMaxTime);
    }

    // Update is called once per frame
    void Update()
    {
        if (!inConservatory)
        {
            if (Vector3.Distance(transform.position, player.transform.position) < scareDistance)
            {
                MoveToConservatory();
            }
            else
            {
                timer += Time.deltaTime;
                if (timer > shiftTime)
                {
                    MoveToConservatory();
                }
            }
        }
        else
        {
            timer += Time.deltaTime;
            // Both conditions must hold, so a player who stays close keeps the raven in the
            // conservatory past its linger time while timer keeps counting.
            if (timer > shiftTime && Vector3.Distance(transform.position, player.transform.position) > scareDistance)
            {
                MoveToFireplace();
            }
        }
    }

    void MoveToConservatory()
    {
        ravenAnimator.SetBool("inConservatory", true);
        flapSound.Play();
        inConservatory = true;
        timer = 0;
        // Each move resets timer and draws a new linger time for the place just reached.
        shiftTime = Random.Range(conservatoryLingerMinTime, conservatoryLingerMaxTime);
    }

    void MoveToFireplace()
    {
        ravenAnimator.SetBool("inConservatory", false);
        flapSound.Play();
        inConservatory = false;
        timer = 0;
        shiftTime = Random.Range(fireplaceLingerMinTime, fireplaceLingerMaxTime);
    }
}
