/*
 * Checks the player's seat cycle by calling PlayerController and TeleportArea directly and
 * advancing time with waits. Each assert samples a state at a known moment: teleporting at 0.1 s,
 * sitting down by 0.8 s, seated by 2 s, and the same stages in reverse on standing.
 */
using UnityEngine;
using Xunit;

public class PlayerTests
{
    [Fact]
    public void SelectingATableAreaSitsThePlayerDownAndStandingUpFreesTheChair()
    {
        Play.IntoMainScene();
        PlayerController player = Play.Player;
        var area = View.Find("Klondike/TeleportArea").GetComponent<TeleportArea>();
        var chair = View.Find("Klondike/Chair").GetComponent<Rigidbody>();

        area.Select();
        Play.Run("wait 0.1");
        Assert.True(player.IsTeleporting);
        Assert.False(player.CanSelect());
        Play.Run("wait 0.7");
        Assert.True(player.IsSittingDown());
        Play.Run("wait 1.2");
        Assert.True(player.IsSitting());
        // The chair stays kinematic while it is occupied and turns back only seconds after the
        // player stands.
        Assert.True(chair.isKinematic);
        Assert.Equal("Klondike", player.GetCurrentSeat().transform.parent.name);

        player.Stand();
        Play.Run("wait 0.1");
        Assert.True(player.IsStandingUp());
        Play.Run("wait 1.5");
        Assert.True(player.IsStanding());
        Assert.Null(player.GetCurrentSeat());
        Play.Run("wait 2.5");
        Assert.False(chair.isKinematic);
    }

    [Fact]
    public void ALockedPlayerStaysWhereHeIs()
    {
        Play.IntoMainScene();
        PlayerController player = Play.Player;
        Vector3 start = player.transform.position;

        // With LockMovement set, selecting a teleport area neither moves nor seats the player.
        player.LockMovement = true;
        View.Find("Yukon/TeleportArea").GetComponent<TeleportArea>().Select();
        Play.Run("wait 2");

        Assert.True(player.IsStanding());
        Assert.Equal(start, player.transform.position);
    }

    [Fact]
    public void TheSpaceKeyStandsASeatedPlayerUp()
    {
        Play.IntoMainScene();
        Play.Run("aim FreeCell/TeleportArea", "click", "wait 3");
        Assert.True(Play.Player.IsSitting());
        // Pressing A twice while seated must not open the journal.
        Assert.DoesNotContain("Book Journal", Play.Run("key A", "wait 0.1", "key A", "wait 3", "show"));

        Play.Run("key Space", "wait 2");

        Assert.True(Play.Player.IsStanding());
    }
}
