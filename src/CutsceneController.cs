/*
 * Collects the cutscenes flagged for random main-room triggering, keeps a scene-wide instance, and
 * after a five-second start delay has Update poll every cutscene's CheckPlay with the player
 * object. PlayScene starts a scene only if it passes the daydream, busy and play-count checks,
 * while PlayRepeating skips them; StopScene requests a stop and clears repeat.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CutsceneController : MonoBehaviour {
    public static CutsceneController instance;

    public List<int> daydreamCutscenes; // cutscenes that can play in daydream mode and must finish before the next one can be played

    public List<Cutscene> cutscenes;
    public float minRandomTime = 10.0f;
    public float maxRandomTime = 30.0f;
    public Material ghostMaterial;

    List<Cutscene> randomCutscenes = new List<Cutscene>();
    private float randomTime;
    private float randomTimer;
    private Cutscene randomCurrentlyPlaying;
    private int currentRandomIndex;
    private bool hasPlayedSwordFight;

    GameObject player;

    bool ready = false;

    void Awake() {
        instance = this;
        foreach (Cutscene cutscene in cutscenes) {
            if (cutscene.randomTriggerMainRoom) {
                randomCutscenes.Add(cutscene);
            }
        }
        // The int overload of Random.Range excludes the upper bound, so with three random
        // cutscenes this yields 0, 1 or 2.
        currentRandomIndex = Random.Range(0, randomCutscenes.Count);
    }

    IEnumerator Start() {
        player = GameObject.FindGameObjectWithTag(Tags.Player);
        randomTime = UnityEngine.Random.Range(minRandomTime, maxRandomTime);
        // Until ready is set, Update returns early, so no cutscene is checked in the first five
        // seconds.
        yield return new WaitForSeconds(5.0f);
        ready = true;
    }

    public void CutsceneCompleted(Cutscene cutscene) {
        // The flag is set only when the completed cutscene is at index 3 of the list.
        if (cutscenes.Contains(cutscene) && cutscenes.IndexOf(cutscene) == 3) {
            hasPlayedSwordFight = true;
        }
    }


    void Update () {
        if (!ready) {
            return;
        }
        foreach (Cutscene cutscene in cutscenes) {
            cutscene.CheckPlay(player);
        }
    }

    void OnDestroy(){
        if (instance == this) {
            instance = null;
        }
    }

    public void PlayScene(int index, bool kill = false) {
        // An index equal to Count or larger returns without playing.
        if (index > cutscenes.Count - 1) {
            return;
        }

        if (OculusModeController.IsDaydreamActive()) {
            if (!daydreamCutscenes.Contains(index)) {
                return;
            }
            else {
                for (int i = 0; i < cutscenes.Count; i++) {
                    if (cutscenes[i].IsPlaying) {
                        return;
                    }
                }
            }
        }

        // This tracks the last scene started here, so a new request waits until it stops or begins
        // stopping.
        if (randomCurrentlyPlaying != null && randomCurrentlyPlaying.IsPlaying && !randomCurrentlyPlaying.IsStopping) {
            return;
        }

        // Each scene plays through this method at most twice, so a third request is ignored.
        if (cutscenes[index].PlayCount >= 2) {
            return;
        }
        cutscenes[index].Play();
        randomCurrentlyPlaying = cutscenes[index];
    }

    public void PlayRepeating(int index) {
        cutscenes[index].repeat = true;
        cutscenes[index].Play();
    }

    public void StopScene(int index) {
        if (cutscenes[index].IsPlaying && !cutscenes[index].IsStopping) {
            cutscenes[index].ShouldStop();
        }

        // Repeat is cleared even if no stop was requested, so a repeating scene will not start
        // again.
        cutscenes[index].repeat = false;
    }

}
