using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

/// <summary>
/// Heartbeat that turns loud while gazed at and drops back after looking away.
/// </summary>
public class Heart : MonoBehaviour, IEventSystemHandler, IVisualMessageTarget 
{
    public AudioSource audioSource;
    public float maxVolume;

    private float startVolume;

    // Use this for initialization
    void Start () 
    {
        startVolume = audioSource.volume;
	}

    public void Select()
    {
    }

    public void LookOn()
    {
        StopAllCoroutines();
        audioSource.volume = maxVolume;
    }

    public void LookOff()
    {
        // Each look-off starts its own delayed reset; a look-on stops any reset still waiting.
        StartCoroutine(ChangeVolume(1.5f, startVolume));
    }

    IEnumerator ChangeVolume(float delay, float newVol)
    {
        yield return new WaitForSeconds(delay);
        audioSource.volume = newVol;
    }

    public void Deselect()
    {

    }
}
