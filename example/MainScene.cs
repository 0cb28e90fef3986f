// The house: the main scene's hand-off object, the level controller with the start area, the
// card tables, the house around them, and the clues and unlock cards.
using System.Collections.Generic;
using UnityEngine;

public static class MainScene
{
    public static void Build()
    {
        // Used only when the game starts in this scene: its own player, who holds the Loading
        // scene's intro; coming from the Loading scene it removes itself and that player.
        GameObject handOff = Make.Obj("MainSceneLoadingPrefab");
        var mainLoading = handOff.AddComponent<MainSceneLoading>();
        mainLoading.player = PlayerRig.Build();
        LoadingBook intro = LoadingScene.Intro(mainLoading.player.transform);
        intro.mainSceneLoading = mainLoading;
        // The loading text goes with the hand-off object once the house has faded in.
        intro.loadingUI.transform.SetParent(handOff.transform);
        mainLoading.playerLoadingStart = Make.Obj("PlayerLoadingStart", handOff.transform).transform;

        List<TeleportArea> tables = Tables.Build();

        var level = Make.Obj("LevelController").AddComponent<LevelController>();
        level.playerStart = Area("StartArea", new Vector3(0, 0, -2), null);
        level.gameTeleports = new List<TeleportArea>(tables);
        level.playerPrefab = UnityHost.LoadPrefab("Player");
        mainLoading.levelController = level;

        House.Build();
        Journal.BuildWorld();
    }

    // A place the player can be sent to with the laser; with a seat, the player sits there.
    public static TeleportArea Area(string name, Vector3 position, Seat seat, Transform parent = null)
    {
        GameObject g = Make.Obj(name, parent, position);
        Make.Box(g, new Vector3(1f, 0.1f, 1f));
        var area = g.AddComponent<TeleportArea>();
        area.pe = g.AddComponent<ParticleEmitter>();
        area.teleportAnim = g.AddComponent<Animator>();
        area.teleportDest = Make.Obj("Dest", g.transform).transform;
        area.seat = seat;
        return area;
    }
}
