using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LevelController : MonoBehaviour {

	public TeleportArea playerStart;
	public List<TeleportArea> gameTeleports;
	public Seat startSeat;

	public GameObject playerPrefab;

	// Use this for initialization
	void Awake () {

        // When starting in the main scene the transition is left to other code.
        if (!OculusModeController.StartInMainScene)
            FullTransitionIntoScene();
	}

   public void FullTransitionIntoScene()
   {
      GameObject player = GameObject.FindGameObjectWithTag(Tags.Player);

      //player doesnt exsist create one
      if (player == null)
      {
         player = Instantiate(playerPrefab);
         StartCoroutine(ShowLightshafts());
      }
      else
         ScreenFade.StartFadeInAll();

      // Clears the SteamVR grid and black fade over 0.1 s so the new scene becomes visible.
      if (OculusModeController.HasSteamVRDevice())
      {
         SteamVR_Render.pauseRendering = false;
         Valve.VR.CVRCompositor compositor = Valve.VR.OpenVR.Compositor;
         compositor.FadeGrid(.1f, false);
         compositor.FadeToColor(.1f, 0, 0, 0, 0, false);
      }

      player.GetComponent<PlayerController>().levelController = this;
      player.GetComponent<PlayerController>().SetPosition(playerStart, false);

      player.GetComponent<PlayerController>().SetHaltUpdateMovement(false);

      // Movement stays locked until the screen fade has finished.
      StartCoroutine(DelayControlsEnable(player));
   }

   //set the player back to the start position
   public void SetPlayerPosition(GameObject player)
	{
		player.GetComponent<PlayerController>().SetPosition(playerStart, false);
	}


   //when entering a scene
   public void FadeIntoScene() //i think this is legacy, full transition into scene is now used
	{
		GameObject player = GameObject.FindGameObjectWithTag(Tags.Player);

		//doesnt exisit create one
		if(player == null)
		{
			player = Instantiate(playerPrefab);
			StartCoroutine(ShowLightshafts());
		}
		//initial lighshafts hide
		else
			ScreenFade.StartFadeInAll();
		

		player.GetComponent<PlayerController>().levelController = this;
		player.GetComponent<PlayerController>().SetHaltUpdateMovement(false);

		player.GetComponent<OculusModeController>().DetectHandControllers();

		StartCoroutine(DelayControlsEnable(player));
	}

	IEnumerator DelayControlsEnable(GameObject player)
	{
		yield return new WaitForSeconds(ScreenFade.fadeTime);
		player.GetComponent<PlayerController>().LockMovement = false;
	}

	//gets teh next teleport area
	public TeleportArea GetNextTeleportArea(int direction, TeleportArea currentTP, bool isStanding)
	{
		//null current teleport used when levelChange happens
		if(currentTP == null)
			currentTP = gameTeleports[0];

		//allows teleport area to be skipped if set for standing only
		int startIndex = gameTeleports.IndexOf(currentTP);
		// Steps at least once, wrapping at both ends; standing-only areas are skipped when not
		// standing. If every area is standing-only and the player is seated, this never ends.
		do{

			//add or subtract and direction
			startIndex += direction;
			//loop
			if(startIndex >= gameTeleports.Count)
				startIndex = 0;
			//flip loop
			else if(startIndex < 0)
				startIndex = gameTeleports.Count - 1;

		}while(gameTeleports[startIndex].standingOnly && !isStanding);

		return gameTeleports[startIndex];

	}

	IEnumerator ShowLightshafts()
	{
		// Waits three frames so the new player is set up before the lightshafts start.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();


		ScreenFade.ShowLightshafts();

	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
