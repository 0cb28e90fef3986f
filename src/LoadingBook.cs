/*
 * Runs the intro of the loading scene. A logo is shown between fades, then a book opens itself and
 * is paged through with controller or keyboard input until its last page. After that the book
 * closes, the light and music change, and control passes to MainSceneLoading if it is assigned, or
 * else to Loading. Update only acts while waitingForLastPage and readyForInput are both true, and
 * readyForInput is false during the logo sequence.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.VR;

public class LoadingBook : MonoBehaviour {

public string OculusAppId;

  public Loading loading;
  public MainSceneLoading mainSceneLoading;

  public Book book;

  public GameObject bookInstructionUI;
  public GameObject loadingUI;

  public GameObject pubLogo;

  public MusicController loadingMusic;

  public LightTween lightTween;

  private bool showingCalibration;
  private bool waitingForLastPage = true;
  private bool readyForInput;
  private bool oculusEntitlementReceived = false;

private float inputTimer;

void Start () {
  book.AutoOpen = true;  
  StartIntro();

  // Paging in Update reads MasterInputController directly rather than InputHandler, and StartLoad
  // enables InputHandler again before the scene change.
  InputHandler.Instance.DisableInput();
}

public void StartIntro()
{
  ShowLogoPub();
}
public void ShowLogoPub()
{
  StartCoroutine(ShowLogoPubCo());
}

IEnumerator ShowLogoPubCo()
{
  readyForInput = false;
  ScreenFade.SetToBlack();
  pubLogo.SetActive(true);

  // The logo sequence waits fadeTime, then 3 s plus fadeTime, then fadeTime again; with a fadeTime
  // of 1 s that is 6 s before ShowBook.
  yield return new WaitForSeconds(ScreenFade.fadeTime);

  // hide the book while the logo is shown; it is reenabled afterwards
  book.gameObject.SetActive(false);

  loadingMusic.loadingSource.Play();
  ScreenFade.SetShortFade();
  ScreenFade.StartFadeInAll();

  yield return new WaitForSeconds( 3f+ScreenFade.fadeTime);
  ScreenFade.SetShortFade();
  ScreenFade.StartFadeOutAll();
  yield return new WaitForSeconds(ScreenFade.fadeTime);

  pubLogo.SetActive(false);
  ScreenFade.SetShortFade();
  ScreenFade.StartFadeInAll();

  ShowBook();
}

public void ShowLogoZalrinor()
{

}

public void ShowCalibration()
{
  ScreenFade.SetShortFade();
  ScreenFade.StartFadeInAll();
  readyForInput = true;
  showingCalibration = true;
  HUD.GetInstance().ShowMessage("CALIBRATION_INSTRUCTIONS");
}

public void ShowBook()
{
  readyForInput=true;
  GameObject.FindGameObjectWithTag("Player").GetComponent<OculusModeController>().DetectHandsOnDelay();
  book.gameObject.SetActive(true);

  StartCoroutine(AutoOpenBook());
}

IEnumerator AutoOpenBook()
{
  // Waiting 0.15 s means the reactivated book has run its Start before it is populated and opened.
  yield return new WaitForSeconds(0.15f);
  book.PopulateBookManually();

  JournalBook jb = GameObject.FindGameObjectWithTag(Tags.Player).GetComponent<PlayerBookController>().journalBook;
  jb.ReCheckVivePages();

  book.OpenBook();
  lightTween.FadeIn(1f);
}

void Update () {

  if( waitingForLastPage )
  {
    if( !readyForInput )
      return;

    bool hadInput = false;

    // The primary button, third button or right D-pad count as forward input; the left D-pad and
    // secondary button are checked only on frames without it.
    if(MasterInputController.GetPrimaryButton() || MasterInputController.GetThirdButton() || MasterInputController.GetRightDPAD() )
      hadInput = true;

    if( hadInput )
    {
      if( showingCalibration )
      {
        // A press during calibration recalibrates and replays the logo sequence, which clears
        // readyForInput until the book reappears.
        showingCalibration = false;
        GameObject.FindGameObjectWithTag(Tags.Player).GetComponent<OculusModeController>().RecalibrateVR();
        ShowLogoPub();
      }
      else if( book.NeedsOpen() )
      {
        HUD.GetInstance().HideMessage();

        // this needs to check left-right preference before autoasving
        InputHandler.Instance.SetHandPreference(MasterInputController.lastButtonWasRightHand);

        book.AutoOpenBookOpen();
        inputTimer=10f;
      }
      else 
      {
            // if on last page, start transition to end;
            if( book.IsLastPage())
            {
              // Clearing this flag stops all further input handling in Update, so the last-page
              // press starts the load only once.
              waitingForLastPage=false;
              bookInstructionUI.SetActive(false);
              StartCoroutine(StartLoad());
            }
            else
              book.FlipPageLeft();
      }           
    }
    else if( MasterInputController.GetLeftDPAD() || MasterInputController.GetSecondaryButton())
    {
      if( showingCalibration )
      {        
      }
      else if( book.NeedsOpen() )
      {
        HUD.GetInstance().HideMessage();

        // this needs to check left-right preference before autoasving
        InputHandler.Instance.SetHandPreference(MasterInputController.lastButtonWasRightHand);


        book.AutoOpenBookOpen();
        inputTimer=10f;
      }
      else
        book.FlipPageRight();
    }

  }
}



// close the book, fade out the light, switch the music, then start the scene transition
  IEnumerator StartLoad()
  {
    // Loading begins its SteamVR-only load here, so the scene loads during the 4.75 s of closing,
    // light fade and music change below.
    if( loading != null )
      loading.StartLoadDelayed();

    yield return new WaitForSeconds(0.25f);
    book.CloseBook();
    yield return new WaitForSeconds(1.5f);
    lightTween.FadeOut(3f);
    yield return new WaitForSeconds(3f);
    loadingMusic.FadeToMainTheme();

    InputHandler.Instance.UsingDPAD=true;
    InputHandler.Instance.EnableInput();

    // When both are set, MainSceneLoading takes the transition.
    if( mainSceneLoading != null )
      mainSceneLoading.LoadNextScene();
    else
      loading.LoadNextScene();
  }


}
