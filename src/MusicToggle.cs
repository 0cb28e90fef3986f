using UnityEngine;

public class MusicToggle : MonoBehaviour
{
    public AudioSource orch;
    public AudioSource violin;
    public AudioSource piano;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Key 1 does nothing while the orchestra plays; otherwise it stops the duet first.
        if (Input.GetKeyDown(KeyCode.Alpha1) && !orch.isPlaying)        //Playing the orchestra track is a one button push and will not play again while playing
        {
            violin.Stop();
            piano.Stop();                                               // (stop the other two tracks)
            orch.Play();
        }

        // Key 2 does nothing while either duet track is still sounding.
        if (Input.GetKeyDown(KeyCode.Alpha2) && !violin.isPlaying && !piano.isPlaying) // Violin Piano Duet will also play once until they've been turned off again
        {
            orch.Stop();                                                // make sure the other track is already stopped
            // Both tracks get the same scheduled time so piano and violin begin together.
            piano.PlayScheduled(AudioSettings.dspTime + 1f);            // and play piano and violin together 1 second into the future (this is to sync up the audio time for Google Cadboards async audio)
            violin.PlayScheduled(AudioSettings.dspTime + 1f);
        }
    }
}
