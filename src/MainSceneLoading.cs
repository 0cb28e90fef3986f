/*
 * Handles starting play directly in the main scene. If OculusModeController.StartInMainScene is
 * false, as Loading.Awake sets it, this component deletes itself and its own player in Awake.
 * Otherwise it blacks the screen, locks the player, moves it to a loading position and pre-renders
 * the journal pages through bookCamera. LoadNextScene, called by LoadingBook, then fades out,
 * places the player through levelController and fades into the scene before destroying itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainSceneLoading : MonoBehaviour
{
    public Texture2D blackTextureForSkybox;

    public LevelController levelController;
    public GameObject player;
    public Transform playerLoadingStart;
    public BookCamera bookCamera;

    private string targetScene;
    private bool hasBegunLoading = false;

    void Awake()
    {
        if (!OculusModeController.StartInMainScene)
        {
            player.SetActive(false);

            // Disabling keeps Start from running before the end of this frame, when Destroy takes
            // effect; the return skips the clue initialisation.
            enabled = false;
            Destroy(gameObject);
            Destroy(player);
            return;
        }

        // Started here, the clue list is read as the Loading scene reads it.
        ClueManager.Initialize();
    }

    private IEnumerator Start()
    {
        ScreenFade.SetToBlack();
        ScreenFade.DisableLightshafts();
        targetScene = "test";

        // lock movement
        player.GetComponent<PlayerController>().SetHaltUpdateMovement(true);
        player.GetComponent<PlayerController>().LockMovement = true;

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // set player position so we can get position for journal books 
        player.transform.position = playerLoadingStart.position;
        player.transform.rotation = playerLoadingStart.rotation;

        JournalBook jb = player.GetComponent<PlayerBookController>().journalBook;


        List<GameObject> cluePages = jb.GetPageGroup(JournalBook.PageCategory.Journal);
        jb.gameObject.SetActive(true);
        foreach (GameObject cluePage in cluePages)
        {
            jb.QuickRender(cluePage, bookCamera);
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
        }
        jb.gameObject.SetActive(false);
    }

    void Update()
    {
    }

    public void LoadNextScene()
    {
        StartCoroutine("StartTransition");
    }

    IEnumerator StartTransition()
    {
        ScreenFade.SetShortFade();
        ScreenFade.StartFadeOutAll();
        yield return new WaitForSeconds(ScreenFade.shortFadeTime + 0.25f);

        GameObject player = GameObject.FindGameObjectWithTag(Tags.Player);
        levelController.SetPlayerPosition(player);
        // Lightshafts were disabled in Start, and this flag is set before FadeIntoScene runs.
        ScreenFade.FadeLightshafts = true;
        levelController.FadeIntoScene();

        Destroy(gameObject);
    }
}
