/*
 * Drives a wind cycle that switches between blowing and calm phases, easing a WindZone's
 * turbulence and main force and the water's wave speed toward their high or low limits each frame.
 * Start launches two coroutines that restart themselves: one flips the static CurtainSetUp.blow
 * flag for random spans, the other gives every curtain new random target forces at random
 * intervals. Each frame the eased turbulence also picks the audio mixer snapshot and sets whether
 * curtain sounds play.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CurtainManager : MonoBehaviour {

    public Curtain[] curtains;
    public WindZone windSource;
    public float randomWind;
    public float turbulenceModifier;
    public float maxTurbulence;
    public float minTurbulence;

    public float maxMain;
    public float minMain;

    public float maxWaterSpeed;
    public float minWaterSpeed;

    //Blow script sets wind speed to high for variable time
    public float maxBlowTime;
    public float minBlowTime;

    //Sleep script sets wind speed to low for variable time
    public float maxSleepTime;
    public float minSleepTime;

    public float smooth;
    public float waterModifier;
    public WaterBasic water;

    public ParticleSystem windParticles;
    float volume;

    public AudioSource windSound;

    public UnityEngine.Audio.AudioMixer windMixer;
    public UnityEngine.Audio.AudioMixerSnapshot windBlowing;
    public UnityEngine.Audio.AudioMixerSnapshot windStop;

    /// <summary>
    /// Remembers which snapshot was last chosen, so each transition fires once per threshold
    /// crossing rather than every frame.
    /// </summary>
    bool windAudible;
	// Use this for initialization
    void Start()
    {
        StartCoroutine(OscillateTurbulance());
        StartCoroutine(OscillateWind());
    }
        

    void Update()
    {
        BlowWind();
        PlaySound();
        
    }

    void PlaySound() {
        
        // Turbulence above 1 starts the sound and at or below 0.3 stops it; between the two the
        // current state holds, so small changes near one value do not toggle snapshots.
        if (windSource.windTurbulence > 1 && !windAudible)
        {
            windBlowing.TransitionTo(0.7f);
            windAudible = true;
        }
        else if(windSource.windTurbulence <= 0.3f && windAudible)
        {
            windStop.TransitionTo(7);
            windAudible = false;
        }
        // The curtains' rings and loop sound while the wind can be heard.
        CurtainSound.soundPlaying = windAudible;

        // Algebraically this reduces to the current turbulence: with min 0.2, max 2 and turbulence
        // 1.1, it gives 0.2 + 1.8 * 0.5 = 1.1.
        float nValue = minTurbulence + ((maxTurbulence - minTurbulence) * ((windSource.windTurbulence - minTurbulence) / (maxTurbulence - minTurbulence)));
        volume = nValue * maxTurbulence;
    }
    void BlowWind()
    {
        // Lerp by smooth * deltaTime moves each value a fraction of its remaining distance per
        // frame, so it approaches the target quickly at first and then more slowly.
        if (CurtainSetUp.blow)
        {
            //Increase wind turbulence and main wind force.
            windSource.windTurbulence = Mathf.Lerp(windSource.windTurbulence, maxTurbulence, smooth * Time.deltaTime);
            windSource.windMain = Mathf.Lerp(windSource.windMain, maxMain, smooth * Time.deltaTime);

            //Increase waterspeed, which controls wave speed.
            water.speedFactor = Mathf.Lerp(water.speedFactor, maxWaterSpeed, (waterModifier * smooth) * Time.deltaTime);
        }

        else if (!CurtainSetUp.blow)
        {

            //Decrease wind turbulence and main wind force.
            windSource.windTurbulence = Mathf.Lerp(windSource.windTurbulence, minTurbulence, smooth * Time.deltaTime);
            windSource.windMain = Mathf.Lerp(windSource.windMain, minMain, smooth * Time.deltaTime);


            //Decrease waterspeed, which controls wave speed.
            water.speedFactor = Mathf.Lerp(water.speedFactor, minWaterSpeed, (waterModifier * smooth) * Time.deltaTime);
        }
    }

    void TurbulateWind()
    {
        foreach (Curtain curtain in curtains)
        {
            // Each axis draws separately from its own min–max range.
            curtain.curtainSetUp.targetAccel = new Vector3(UnityEngine.Random.Range(curtain.forceMin.x, curtain.forceMax.x), UnityEngine.Random.Range(curtain.forceMin.y, curtain.forceMax.y), UnityEngine.Random.Range(curtain.forceMin.z, curtain.forceMax.z));
            curtain.curtainSetUp.targetRand = new Vector3(UnityEngine.Random.Range(curtain.randMin.x, curtain.randMax.x), UnityEngine.Random.Range(curtain.randMin.y, curtain.randMax.y), UnityEngine.Random.Range(curtain.randMin.z, curtain.randMax.z));

        }

    }

    IEnumerator OscillateWind()
    {

        // The cycle begins with a blowing phase.
        CurtainSetUp.blow = true;
        yield return new WaitForSeconds(UnityEngine.Random.Range(minBlowTime, maxBlowTime));

        CurtainSetUp.blow = false;
        yield return new WaitForSeconds(UnityEngine.Random.Range(minSleepTime, maxSleepTime));

        // Starting a fresh copy after the sleep keeps the cycle repeating for the object's
        // lifetime.
        StartCoroutine(OscillateWind());
    }



    IEnumerator OscillateTurbulance()
    {
        TurbulateWind();
        // The delay scales with the turbulence limits: with min 0.2, max 2 and modifier 3, it is
        // between 0.6 and 6 seconds.
        yield return new WaitForSeconds(UnityEngine.Random.Range(minTurbulence * turbulenceModifier, maxTurbulence * turbulenceModifier));

        StartCoroutine(OscillateTurbulance());
    }
}
