/*
 * Plays a cry once the player has stayed inside this trigger for more than timeToCry seconds. A
 * once-per-second invoke counts the seconds; it starts on entry, and exit cancels it and resets
 * the count.
 */
using UnityEngine;

public class CryingTrigger : MonoBehaviour
{
    OSPAudioSource crySound;
    AudioSource crySource;
    int timer;
    public int timeToCry = 10;
    bool increment;

    // Use this for initialization
    void Start()
    {
        crySound = GetComponent<OSPAudioSource>();
        crySource = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        // The repeating Increment starts only when none is running, so timer rises by one per
        // second; with timeToCry 10 the cry can start on the eleventh tick.
        if (increment && !IsInvoking("Increment"))
        {
            InvokeRepeating("Increment", 1, 1);
        }
    }

    void Increment()
    {
        timer += 1;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            timer = 0;
            increment = true;
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (other.tag == "Player" && timer > timeToCry && !crySource.isPlaying)
        {
            crySound.Play();
            // Removing this component ends all later checks, so the cry plays at most once.
            Destroy(this);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            timer = 0;
            increment = false;
            CancelInvoke("Increment");
        }
    }
}
