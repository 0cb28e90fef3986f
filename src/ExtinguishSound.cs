/*
 * Plays the extinguish clip once on the assigned candle source each time BlowOut is called.
 */
using UnityEngine;

public class ExtinguishSound : MonoBehaviour
{
    public AudioSource candleSound;
    public AudioClip extinguish;
    // Use this for initialization
    void Start()
    {
    }

    public void BlowOut()
    {
        candleSound.PlayOneShot(extinguish);
    }
}
