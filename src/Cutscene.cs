using UnityEngine;
using System.Collections;

/// <summary>
/// Scripted ghost scene that fades in when triggered and fades out, resets position and reports
/// completion when stopped. CheckPlay must be polled every frame for the distance delay to
/// accumulate.
/// </summary>
public class Cutscene : MonoBehaviour
{
    public float duration;
    public float restartDelay = 5.0f;
    public bool distanceTrigger;
    public Vector3 distanceVector;
    public float distanceDelay;
    public bool hasMaxDistance;
    public Vector3 maxDistanceVector;
    public bool ghostMaterialSwap = true;
    public bool fadeOut;
    public bool attachToPlayer;
    public bool proximityTrigger;
    public bool randomTriggerMainRoom;
    public bool repeat;
    public float playResetTime = 240f; //How many seconds till we forget the number of times we played.
    public bool IsPlaying { get; set; }
    public bool IsStopping { get; set; }
    public int PlayCount { get; set; }
    public float LastPlayTime { get; set; }

    private bool shouldStop;
    private Material ghostMaterial;
    private float maxAlpha; //How transparent.
    private float maxShine;
    private float maxMetal;
    private float distMag;
    private float distanceDelayTimer;
    private Vector3 startPos;
    private Renderer[] renders; //renderers for a given object.

	void Awake ()
    {
        startPos = transform.position;
	}

    //This is called from cutsceneController.
    public void CheckPlay(GameObject player)
    {
        //If we havent been triggered for longer than the reset time then we are allowed to reset the play counter.
        if (Time.timeSinceLevelLoad - LastPlayTime > playResetTime)
        {
            PlayCount = 0;
        }

        if (distanceTrigger)
        {
            var shouldPlay = ShouldPlayDistance(player.transform.position);

            if (shouldPlay && !IsPlaying)
            {
                           //If the distanceDelay is set we wait before playing.
                if (distanceDelay > 0.0f)
                {
                    // Accumulates only on frames where the player is past the trigger, and keeps
                    // its value when the player steps back. With a 1.5 second delay at 60 fps,
                    // about 90 qualifying frames are needed.
                    distanceDelayTimer += Time.deltaTime;

                    if (distanceDelayTimer > distanceDelay)
                    {
                        Play();

                        distanceDelayTimer = 0.0f;
                    }
                }
                else
                {
                    Play();
                }
            }
            else if (!shouldPlay && IsPlaying && !IsStopping)
            {
                         //If we are playing the cutscene but we should no longer be playing, we dont have to wait for the duration to be over we can stop immediate.
                ShouldStop();
            }
        }
        else if (proximityTrigger && !IsPlaying)
        {
            var distancePlayerFromTrigger = (player.transform.position - gameObject.transform.position).sqrMagnitude;
                       //If the player is within a certain range, we can play the cutscene.
            if (distancePlayerFromTrigger < distanceVector.sqrMagnitude)
            {
                Play();
            }
        }
    }

    // Update is called once per frame
    void Update ()
    {
        if (shouldStop && !IsStopping)
        {
            // The stop coroutine runs on the parent controller because Stop deactivates this
            // object, and a coroutine started here would halt with it. This needs a
            // CutsceneController on the parent.
            transform.parent.GetComponent<CutsceneController>().StartCoroutine(Stop());
        }

        if (IsPlaying && attachToPlayer)
        {
            // Follows the active camera every frame while playing, so the figure stays with the
            // visitor.
            transform.position = OculusModeController.activeCamera.gameObject.transform.position;
        }
    }

    //Returns true if we should play this, false otherwise.
    public bool ShouldPlayDistance(Vector3 playerPos)
    {
        // Y is flattened so height differences never affect the trigger test.
        Vector3 distanceMag = playerPos - transform.position;
        distanceMag.y = 0;

        // Plays only once the player's offset projected on distanceVector passes its full length.
        // For a vector (0,0,3), the player must be more than 3 units along +z.
        if (Vector3.Dot(distanceMag, distanceVector) > distanceVector.sqrMagnitude)
        {
            // Past the max vector, projected the same way, the scene counts as out of range and
            // does not play.
            if (hasMaxDistance && Vector3.Dot(distanceMag, maxDistanceVector) > maxDistanceVector.sqrMagnitude)
            {
                return false;
            }

            return true;
        }

        return false;
    }

    public void Play()
    {
        if (IsPlaying)
        {
            return;
        }

        // The count is reset in CheckPlay once playResetTime passes without a play.
        PlayCount++;
        LastPlayTime = Time.timeSinceLevelLoad;

        if (ghostMaterialSwap && ghostMaterial == null)
        {
            // Each cutscene clones the shared ghost material, so fading one never changes the
            // others. The clone is made only once, and OnDestroy destroys it.
            ghostMaterial = new Material(CutsceneController.instance.ghostMaterial);
            //Get the renderer for this cutscene (needed for swapping the material)
            SkinnedMeshRenderer[] skinnedMeshRenders = GetComponentsInChildren<SkinnedMeshRenderer>(true);                   
            for (int i = 0; i < skinnedMeshRenders.Length; i++)
            {
                // Two-slot renderers get the ghost material in both slots. Any other renderer has
                // only its first material replaced.
                if (skinnedMeshRenders[i].materials.Length == 2)
                {
                    skinnedMeshRenders[i].materials = new Material[] { ghostMaterial, ghostMaterial };
                }
                else
                {
                    skinnedMeshRenders[i].material = ghostMaterial;
                }
            }
            //We tween the alpha between 0 and human readable alpha.
            maxAlpha = ghostMaterial.GetColor("_Color").a;
            // The material's starting values become the full-visibility levels that AdjustAlpha
            // scales from 0 to 1.
            maxShine = ghostMaterial.GetFloat("_Glossiness");
            maxMetal = ghostMaterial.GetFloat("_Metallic");
            

        }
        
        if (fadeOut)
        {
            if (renders == null || renders.Length == 0)
            {
                renders = GetComponentsInChildren<Renderer>(true);
            }
            // Sets these renderers fully opaque in case an earlier fade-out left them transparent.
            AdjustAlpha(1f);
        }

        if (attachToPlayer)
        {
            // Only yaw is copied, so the figure stays upright whatever the head pitch or roll.
            Vector3 newRot = OculusModeController.activeCamera.gameObject.transform.rotation.eulerAngles;
            newRot.x = 0;
            newRot.z = 0;
            transform.rotation = Quaternion.Euler(newRot);
        }

        if (ghostMaterialSwap)
        {
            // Starts from invisible so the two-second fade-in never flashes the full material
            // first.
            AdjustAlpha(0f);

            FadeIn(2f);
        }
        

        gameObject.SetActive(true);
        if (duration > 0)
        {
            // With a duration of 0 or less, the scene only stops through CheckPlay or ShouldStop.
            StartCoroutine(DelayedStop());   
        }

        IsPlaying = true;
        shouldStop = false;
    }

    private IEnumerator DelayedStop()
    {
        yield return new WaitForSeconds(duration);

        // Skipped if the scene already stopped or is stopping, so a stale timer cannot start a
        // second stop.
        if (IsPlaying && !IsStopping)
        {
            shouldStop = true;
        }
    }

    public void ShouldStop()
    {
        shouldStop = true;
    }

    public IEnumerator Stop()
    {
        if (IsStopping)
        {
            yield break;
        }

        shouldStop = false;
        IsStopping = true;

        if (ghostMaterialSwap)
        {
            FadeOut(2f);
        }
        else if (fadeOut)
        {
            FadeOut(2f);
        }

        // Matches the two-second fade before the object is hidden.
        yield return new WaitForSeconds(2f);

        //We defer after the fadeout. This is a user that you only see out of the corner.
        //Looking directly at them makes for a strange experience.

        gameObject.SetActive(false);
        if (ghostMaterialSwap)
        {
            // Restores full alpha while hidden, so a later Play or fade-in starts from known
            // values.
            AdjustAlpha(1);
        }

        transform.position = startPos;

        //If we are triggered or repeated we wait before completing.
        if (distanceTrigger || proximityTrigger || repeat)
        {
            // Keeps IsPlaying true through the delay, so triggers cannot restart the scene before
            // it ends.
            yield return new WaitForSeconds(restartDelay);
        }

        CutsceneController.instance.CutsceneCompleted(this);

        IsPlaying = false;
        IsStopping = false;
        shouldStop = false;

        if (repeat)
        {
            // Repeating scenes replay right away, after restartDelay has already run.
            Play();
        }
    }

    #region Opacity/ ghost manip functions.
    public void AlphaTween(float animationTime, float start, float end)
    {
        AdjustAlpha(start);
        // iTween reports values back by method name, so AdjustAlpha and FinishAlphaTween must keep
        // those names.
        iTween.ValueTo(gameObject, iTween.Hash("from", start, "to", end, "time", animationTime, "onupdatetarget", gameObject, "onupdate", "AdjustAlpha", "oncompletetarget", gameObject, "oncomplete", "FinishAlphaTween"));
    }

    public void FadeIn(float time)
    {
        AlphaTween(time, 0.0f, 1.0f);
    }

    public void FadeOut(float time)
    {
        AlphaTween(time, 1.0f, 0.0f);
    }

    public void FinishAlphaTween()
    {
    }

    /// <summary>
    /// newAlpha runs from 0 to 1. For the ghost material, alpha, metallic and gloss all scale
    /// together, so 0.5 with maxAlpha 0.4 gives alpha 0.2.
    /// </summary>
    public void AdjustAlpha(float newAlpha)
    {
        if (ghostMaterialSwap)
        {
            Color newColor = ghostMaterial.GetColor("_Color");
            newColor = new Color(newColor.r, newColor.g, newColor.b, newAlpha * maxAlpha);
            ghostMaterial.SetColor("_Color", newColor);
            ghostMaterial.SetFloat("_Metallic", maxMetal * newAlpha);
            ghostMaterial.SetFloat("_Glossiness", maxShine * newAlpha);
        }
        else if (fadeOut)
        {
            // Depends on Play having filled renders first.
            for (int i = 0; i < renders.Length; i++)
            {
                Color newColor = renders[i].material.color;
                newColor.a = newAlpha;
                renders[i].material.color = newColor;
            }
        }
    }
    #endregion

    void OnDestroy()
    {
        Destroy(ghostMaterial);
    }
}
