using UnityEngine;

/// <summary>
/// Plays the AudioSource on this object when the player walks into its trigger. Trigger messages
/// also reach disabled behaviours, so a disabled SoundTrigger checks and stays silent; PianoControl
/// disables it while the piano is already playing.
/// </summary>
public class SoundTrigger : MonoBehaviour
{
    AudioSource source;

    void Awake()
    {
        source = GetComponent<AudioSource>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (!enabled || source == null)
        {
            return;
        }

        if (other.tag == Tags.Player && !source.isPlaying)
        {
            source.Play();
        }
    }
}
