using UnityEngine;
using System.Collections;

public class MusicSync : MonoBehaviour
{
    public AudioSource master;                                              //set the master and slave tracks in the inspector
    public AudioSource slave;
    int dif;

    // Use this for initialization
    void Start()
    {
        StartCoroutine("StartMusicTogether");
    }

    // Update is called once per frame
    void LateUpdate()
    {
        dif = Mathf.Abs(slave.timeSamples - master.timeSamples);
        // 10000 samples is the drift allowed before the slave snaps to the master, about 0.23 s at
        // 44.1 kHz.
        if (dif > 10000) slave.timeSamples = master.timeSamples;            //if the sound doesnt start on the same time sample keep the slave track synced up
    }

    IEnumerator StartMusicTogether()
    {
        // Waiting for the end of the frame lets both tracks start in the same frame.
        yield return new WaitForEndOfFrame();                               //at the start of our experience. play them once per frame
        master.Play();
        slave.Play();
    }
}
