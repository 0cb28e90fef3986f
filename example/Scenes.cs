// Registers the game's two scenes and its prefabs with the stand-in host, built in code from the
// game's own classes in place of Unity's scene and prefab files.
using UnityEngine;

public static class Scenes
{
    public const string Loading = "Loading";
    public const string Main = "Scenes/Solitaire_Daydream";

    public static void Register()
    {
        PlayerRig.RegisterPrefabs();
        Tables.RegisterPrefabs();
        House.RegisterPrefabs();
        UnityHost.RegisterScene(Loading, LoadingScene.Build);
        UnityHost.RegisterScene(Main, MainScene.Build);
    }
}
