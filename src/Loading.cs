/*
 * Drives the loading scene. On entry it marks that play did not start in the main scene, blacks
 * the screen, freezes the player and begins a held-back async load of the target scene.
 * LoadNextScene later fades out, pre-renders the journal pages and blacks out a SteamVR compositor
 * if one is present. It then lets the loaded scene activate. Without a SteamVR device the load
 * starts in Start; with one it waits for StartLoadDelayed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Loading : MonoBehaviour {

	public Texture2D blackTextureForSkybox;

	private string targetScene;

	AsyncOperation _async;
	bool hasBegunLoading = false;

	void Awake()
	{
		// MainSceneLoading reads this flag in its Awake and removes itself and its player when it
		// is false.
		OculusModeController.StartInMainScene = false;

		// The clue list is read by the journal, the book cameras and the tables from here on.
		ClueManager.Initialize();
	}

	void Start () 
	{
		ScreenFade.SetToBlack();

		targetScene = "Scenes/Solitaire_Daydream";
	
		// please don't move me!
		GameObject player = GameObject.FindGameObjectWithTag(Tags.Player);
		player.GetComponent<PlayerController>().SetHaltUpdateMovement(true);
		player.GetComponent<PlayerController>().LockMovement = true;

		// load the next scene in advance
		StartLoad();
	}
	
	void Update () {
	}

	public void LoadNextScene()
	{
		StartCoroutine( "StartTransition" );
	}

	IEnumerator StartTransition()
	{
		// fade screen....
		ScreenFade.SetShortFade();
		ScreenFade.StartFadeOutAll();

		// wait till the screen is fully black
		yield return new WaitForSeconds( ScreenFade.shortFadeTime + 1f );

		GameObject player = GameObject.FindGameObjectWithTag(Tags.Player);
		JournalBook jb = player.GetComponent<PlayerBookController>().journalBook;
		List<GameObject> cluePages = jb.GetPageGroup(JournalBook.PageCategory.Journal);
		jb.gameObject.SetActive(true);
		// Each journal page is rendered once, one page per frame, while the book is briefly
		// active, so the pages are ready before the switch.
		foreach( GameObject cluePage in cluePages )
		{
			jb.QuickRender( cluePage, null );
			yield return new WaitForEndOfFrame();
		}
		jb.gameObject.SetActive(false);

		if(OculusModeController.HasSteamVRDevice())
		{
		    float superQuickFade = 0.1f;
		    Valve.VR.CVRCompositor compositor = Valve.VR.OpenVR.Compositor;
			// The black skybox and the compositor fade cover the headset for the 0.1 s fade plus a
			// 0.1 s margin before rendering is paused.
			SteamVR_Skybox.SetOverride(blackTextureForSkybox, blackTextureForSkybox, blackTextureForSkybox, blackTextureForSkybox, blackTextureForSkybox, blackTextureForSkybox);
		    compositor.FadeToColor(superQuickFade, 0f, 0f, 0f, 1f, false);
			yield return new WaitForSeconds(superQuickFade+0.1f);
		    compositor.FadeGrid(superQuickFade, true);
			SteamVR_Render.pauseRendering = true;
		}
		ReadyToShowLevel();
	}



	public void StartLoadDelayed()
	{
        if (OculusModeController.HasSteamVRDevice())
        {
			Application.backgroundLoadingPriority = ThreadPriority.Low;
			_async = Application.LoadLevelAsync(targetScene);
			_async.allowSceneActivation = false;
        }
	}

	void StartLoad()
	{
        if (!OculusModeController.HasSteamVRDevice())
        {
			Application.backgroundLoadingPriority = ThreadPriority.Low;
			_async = Application.LoadLevelAsync(targetScene);
			// Activation is held back so the scene loads in the background and only replaces this
			// one when ReadyToShowLevel runs.
			_async.allowSceneActivation = false;
        }
	}

	void ReadyToShowLevel()
	{
		// _async stays null if no load was begun, and then this does nothing.
		if( _async != null )
			_async.allowSceneActivation = true;
	}
}
