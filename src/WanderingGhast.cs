using UnityEngine;

public class WanderingGhast : MonoBehaviour
{
    [Range(0, 30)]
    public int speed = 20;
    [Range(0, 30)]
    public int range = 10;
    Vector3 wayPoint;
    Vector3 startingPos;
    float restartIncTime;
    [Range(0, 20)]
    public float restartTime = 10;
	// Use this for initialization
	void Start ()
    {
        startingPos = transform.position;
        // Home is pinned to height 1, the same height every waypoint uses.
        startingPos = new Vector3(startingPos.x, 1, startingPos.z);
        Wander(false);
	}
	
	// Update is called once per frame
	void Update ()
    {
        AddTime();
        // Moves along its own forward axis at speed units per second; LookAt in Wander sets that
        // axis.
        transform.position += transform.TransformDirection(Vector3.forward) * speed * Time.deltaTime;
                                                                                                                    //Simple check to see if our wanderer is close to its way point (3 meters from it). If so, wander around some more.
        if ((transform.position - wayPoint).magnitude < 3)
        {
            // Coming within 3 units of the waypoint, home included, picks a new one.
            Wander(false);
        }
        CheckTimer();
    }

    private void CheckTimer()
    {
        //this function checks to see if we've been wandering around for a long while. If so the ghast goes back to his starting position.
        if (restartIncTime > restartTime)
        {
            // After restartTime seconds of wandering, e.g. 10, the ghast heads back home and the
            // clock starts over.
            restartIncTime = 0;
            Wander(true);
        }
    }

    private void AddTime()
    {
        // clock code, adding to our timeout for the ghast. Using a quick run clock here (simple function)
        restartIncTime = restartIncTime + Time.deltaTime;
    }

    private void Wander(bool backToStart = false)
    {
        //simple wander code. Choose points from the inspector of how far the ghast can travel. He'll choose points from that every few seconds to wander along untill he hits a wall.
        if (!backToStart)
        {
            // x and z are drawn within range of the current position, e.g. range 10 at x 5 gives
            // an x from -5 to 15.
            wayPoint = new Vector3(UnityEngine.Random.Range(transform.position.x - range, transform.position.x + range), 1, UnityEngine.Random.Range(transform.position.z - range, transform.position.z + range));
        }
        else
        {
            wayPoint = startingPos;
        }
        transform.LookAt(wayPoint);
    }

    /// <summary>
    /// Any trigger contact picks a new waypoint, not only walls.
    /// </summary>
    void OnTriggerEnter(Collider col)
    {
        //this function let's him collide with things and wander some more if he hits something. Gives the ghost some room to move around in.
        Wander(false);
    }
}
