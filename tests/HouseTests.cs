/*
 * Plays the house scene through scripted commands and checks what it shows and what it sounds.
 * Each test first seeds UnityEngine.Random and loads the main scene with IntoTheHouse, then drives
 * Play.Run with aiming, clicks, held keys and timed waits, and searches the text from the "show"
 * command for cutscenes, popups, music, footsteps and other states. Heard wraps Play.Run so that
 * the console output, logged while UnityHost.LogMedia is on, can be asserted as well. Some tests
 * set rotations, clip times or force bounds on scene objects directly to force a case.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class HouseTests
{
    // Into the house with the same random draws each run: the same deals, winds and candles.
    static void IntoTheHouse()
    {
        // The seed is set before the scene loads, so every random draw made while loading is fixed
        // too.
        UnityEngine.Random.seed = 4;
        Play.IntoMainScene();
    }

    // The commands run with the log on: what the game plays (sounds, animator calls, mixer
    // snapshots), then what they print.
    static string Heard(params string[] commands)
    {
        // The console is swapped for a StringWriter so the media log can be read back. The finally
        // block restores both the writer and LogMedia, so later tests neither log media nor write
        // into this buffer, even if a command throws.
        TextWriter console = Console.Out;
        var heard = new StringWriter();
        Console.SetOut(heard);
        UnityHost.LogMedia = true;
        try
        {
            string shown = Play.Run(commands);
            // The log comes first and the shown text after it, so a Contains check can match text
            // from either part.
            return heard + shown;
        }
        finally
        {
            UnityHost.LogMedia = false;
            Console.SetOut(console);
        }
    }

    [Fact]
    public void AMilestoneMovePlaysItsGhostScene()
    {
        IntoTheHouse();
        // Waiting eight seconds after teleporting lets the seeded deal finish. The ace of hearts,
        // last in Pile1, is the card dragged onto a foundation next.
        Assert.Contains("Pile1: 9c qc kh 6c qd ah", Play.Run("aim FreeCell/TeleportArea", "click", "wait 8", "show"));

        // A drag is a held click, a short wait, a move of the aim and a release. The pauses give
        // each step at least one frame.
        string shown = Play.Run("aim FreeCell/ah", "hold click", "wait 0.1", "aim FreeCell/Foundation0", "wait 0.1", "release click", "wait 3", "show");

        Assert.Contains("Cutscene 16 Dealer: playing, alpha 0.40", shown);
        // Eight seconds later the scene is no longer listed, so the milestone scene plays once and
        // then clears.
        Assert.DoesNotContain("Cutscene 16", Play.Run("wait 8", "show"));
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void ComingNearPlaysAGhostSceneUntilThePlayerLeaves()
    {
        IntoTheHouse();
        Assert.Contains("Cutscene 5 PacingWoman: playing", Play.Run("aim Nursery", "click", "wait 4", "show"));
        // The woman's yaw is read and then compared one second later. A change shows that she
        // moves while the scene plays.
        float turned = GameObject.Find("Woman").transform.eulerAngles.y;
        Play.Run("wait 1");
        Assert.NotEqual(turned, GameObject.Find("Woman").transform.eulerAngles.y);

        // Moving to the Parlour starts the fade. Three more seconds reach the waiting state, and
        // five more remove the entry.
        Assert.Contains("Cutscene 5 PacingWoman: fading out", Play.Run("aim Parlour", "click", "wait 1", "show"));
        Assert.Contains("Cutscene 5 PacingWoman: gone, waiting to play again", Play.Run("wait 3", "show"));
        Assert.DoesNotContain("Cutscene 5", Play.Run("wait 5", "show"));
    }

    [Fact]
    public void WalkingOntoTheRugSwitchesTheFootstepsAndOffItBackToWood()
    {
        IntoTheHouse();
        // About a second and a half of holding s takes the player onto the rug. The log shows the
        // rug clip was played as a one-shot.
        string steps = Heard("hold s", "wait 1.5");
        Assert.Contains("Footsteps: rug", Play.Run("show"));
        Assert.Contains("[audio] Footsteps: one-shot RugStep", steps);

        // Two more seconds with s still held carry the player off the rug again.
        Assert.Contains("Footsteps: wood", Play.Run("wait 2", "release s", "show"));

        // A step or creak due while its source still sounds waits for it, then plays.
        Play.Run("wait 3");
        GameObject.Find("Footsteps").GetComponent<AudioSource>().Play();
        GameObject.Find("Creaks").GetComponent<AudioSource>().Play();
        steps = Heard("hold w", "wait 2", "release w");
        Assert.Contains("[audio] Footsteps: one-shot", steps);
        Assert.Contains("[audio] Creaks: one-shot", steps);
    }

    [Fact]
    public void TheCardShuffleByTheStartPlaysOutWithOneClipAndPitch()
    {
        IntoTheHouse();
        AudioSource shuffle = GameObject.Find("CardShuffle").GetComponent<AudioSource>();
        // Walking away and back near the start is enough to set the shuffle off.
        Play.Run("hold s", "wait 1", "release s", "hold w", "wait 1", "release w");
        Assert.True(shuffle.isPlaying);
        AudioClip clip = shuffle.clip;
        float pitch = shuffle.pitch;

        // Half a second later the same clip object and pitch are checked, so a sound already
        // playing is not rerolled mid-play.
        Play.Run("wait 0.5");
        Assert.Same(clip, shuffle.clip);
        Assert.Equal(pitch, shuffle.pitch);
    }

    [Fact]
    public void SelectingThePlaqueShowsItsPopupAndReturnClosesIt()
    {
        IntoTheHouse();
        Play.Run("aim Parlour", "click", "wait 3");

        Assert.Contains("Popup: The piano was the lady's", Play.Run("aim Plaque", "click", "wait 1", "show"));
        Assert.Contains("Popup closing: The piano", Play.Run("key Return", "show"));
        Assert.DoesNotContain("Popup", Play.Run("wait 1", "show"));
        // Closing destroys the popup's instance as well as hiding its text.
        Assert.Null(GameObject.Find("InfoPopup(Clone)"));
    }

    [Fact]
    public void PopupsAlsoShowOnApproachAndOnLookingAtThem()
    {
        IntoTheHouse();
        // Arriving in the Hall is enough to open the note's popup, with no click on it. Return
        // then closes it before the move on.
        Assert.Contains("Popup: A note pinned by the door", Play.Run("aim Hall", "click", "wait 3", "show"));
        Play.Run("key Return", "wait 1", "aim Parlour", "click", "wait 3");

        // Aiming at the portrait without clicking opens its popup.
        Assert.Contains("Popup: The lady of the house", Play.Run("aim Portrait", "show"));
    }

    [Fact]
    public void TheWarningFadesInWhileTheControllerIsDisconnectedAndOutOnceItIsBack()
    {
        IntoTheHouse();
        // One second after disconnecting, no warning is shown yet. Three more seconds are enough
        // for it to appear, and three seconds after reconnecting it is gone.
        Assert.DoesNotContain("Controller disconnected", Play.Run("controller off", "wait 1", "show"));
        Assert.Contains("Controller disconnected warning", Play.Run("wait 3", "show"));
        Assert.DoesNotContain("Controller disconnected", Play.Run("controller on", "wait 3", "show"));
    }

    [Fact]
    public void LookingFarToTheSideTurnsTheBodyAfterTheHead()
    {
        IntoTheHouse();
        // Only the camera's local rotation turns, which stands for the head turning 40 degrees
        // while the body has not yet moved.
        OculusModeController.activeCamera.transform.localRotation = Quaternion.Euler(0, 40, 0);

        Assert.Contains("Head turned 40°, body turning", Play.Run("wait 1", "show"));
        // A range rather than one angle is checked, so the test does not fix how fast the body
        // turns.
        Assert.InRange(Play.Player.transform.eulerAngles.y, 50f, 70f);
    }

    [Fact]
    public void TheMainThemePlaysAfterLoadingAndTheNextTrackFollowsIt()
    {
        IntoTheHouse();
        Assert.Contains("Music: MainTheme, mix Calm", Play.Run("show"));

        AudioSource main = UnityEngine.Object.FindObjectOfType<MusicController>().mainSource;
        // Setting the main source 0.1 seconds from the end of its clip lets it finish within the
        // one-second wait, so the next track takes over.
        main.time = main.clip.length - 0.1f;
        Assert.Contains("Music: HouseTheme", Play.Run("wait 1", "show"));
    }

    [Fact]
    public void SittingAddsTheCardRoomMusicLayerAndTheNKeyBringsBackTheMainTheme()
    {
        IntoTheHouse();
        // Sitting at the Yukon table is checked in the log twice, by the CardsLayer mix and by the
        // sit-down sound. Space then stands the player up.
        string sat = Heard("aim Yukon/TeleportArea", "click", "wait 5", "show");
        Assert.Contains("mix CardsLayer", sat);
        Assert.Contains("[audio] SitDownSound: play", sat);
        string stood = Heard("key Space", "wait 3", "show");
        Assert.Contains("mix MusicRegular", stood);
        Assert.Contains("[audio] StandUpSound: play", stood);
        // After standing, N brings the mix back to Calm.
        Assert.Contains("mix Calm", Play.Run("key N", "show"));
    }

    [Fact]
    public void TheBKeyPlaysTheSecondSourceAndTransitionsToTheSecondaryMix()
    {
        IntoTheHouse();
        // The trailing space in the expected text keeps this check to the play call itself.
        string heard = Heard("key B", "show");
        Assert.Contains("[audio] SecondMusic: play ", heard);
        Assert.Contains("mix Secondary", heard);
    }

    [Fact]
    public void TheCurtainsRattleWhileTheWindIsHeardAndTheirLoopSwellsAsThePlayerWalksBy()
    {
        IntoTheHouse();
        string shown = Heard("show");
        Assert.Contains("Wind: blowing", shown);
        Assert.Contains("CurtainSound (CurtainRings", shown);

        // About a second of walking with s brings the player near enough for the curtain loop
        // snapshot.
        Assert.Contains("[snapshot] : CurtainLoopOn", Heard("hold s", "wait 1", "release s"));

        // With the wind only along x, the touchable curtain still sways.
        Curtain curtain = UnityEngine.Object.FindObjectOfType<CurtainManager>().curtains[0];
        // Both z bounds are zeroed so that no draw can give a z force. The five-second wait lets
        // the wind act before the player walks into the curtain.
        curtain.forceMin.z = curtain.forceMax.z = 0;
        Assert.DoesNotContain("NaN", Heard("wait 5", "hold w", "wait 1", "release w", "show"));
    }

    [Fact]
    public void TheYKeyScrapesTheChairOneSoundAtATimeUntilTheUKey()
    {
        IntoTheHouse();
        // Split gives one more piece than there are matches, so one is taken off. Three scrapes
        // give four pieces and a count of 3. Two seconds of Y must give between one and four
        // scrapes, never a pile-up of them.
        Assert.InRange(Heard("key Y", "wait 2").Split("[audio] Scrape").Length - 1, 1, 4);
        // After U, two seconds pass with no scrape at all.
        Assert.DoesNotContain("[audio] Scrape", Heard("key U", "wait 2"));
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void TheRavenFliesOffWhenThePlayerComesNearAndItsFlightBlowsOutACandle()
    {
        IntoTheHouse();
        // Coming into the Hall is enough to put the raven to flight. Three seconds cover the
        // flight to the conservatory and the candle going out on the way.
        string heard = Heard("aim Hall", "click", "wait 3", "show");

        Assert.Contains("[audio] Candelabra: one-shot Extinguish", heard);
        Assert.Contains("Raven: in the conservatory", heard);
    }

    [Fact]
    public void OpeningTheDrawerLiftsTheInkwellAndClosingItSetsItDown()
    {
        IntoTheHouse();
        Play.Run("aim Parlour", "click", "wait 3");

        // Clicking the drawer opens it and lifts the inkwell, and the next click on the same aim
        // closes it and sets the inkwell down.
        Assert.Contains("[audio] PickupSound: one-shot InkwellLift", Heard("aim Drawer", "click", "wait 1"));
        Assert.Contains("Desk drawer: open", Play.Run("show"));
        Assert.Contains("[audio] CollideSound: one-shot InkwellSetDown", Heard("click", "wait 1"));
    }
}
