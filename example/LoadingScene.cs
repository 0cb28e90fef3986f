// The Loading scene: the player, the publisher logo, the intro book that the player pages
// through, the loading text, the music that carries on into the house, and the book light.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public static class LoadingScene
{
    public static void Build()
    {
        PlayerRig.Build();

        var loading = Make.Obj("Loading").AddComponent<Loading>();
        loading.blackTextureForSkybox = new Texture2D(1, 1);
        Intro(null).loading = loading;
    }

    // The intro: the music that carries on into the house, the book light, and the intro book
    // with the publisher logo and the loading text.
    public static LoadingBook Intro(Transform parent)
    {
        GameObject music = Make.Obj("Floating Sound Objects", parent);
        var controller = music.AddComponent<MusicController>();
        var mixer = new AudioMixer { name = "MusicMixer" };
        controller.mainSource = Make.Sound(Make.Obj("MainMusic", music.transform), "MainTheme", 180f);
        controller.secondSource = Make.Sound(Make.Obj("SecondMusic", music.transform), "Secondary", 180f);
        controller.loadingSource = Make.Sound(Make.Obj("LoadingMusic", music.transform), "LoadingTheme", 60f);
        controller.loadingSource.loop = true;
        controller.beginning = Snapshot(mixer, "Beginning");
        controller.musicRegular = Snapshot(mixer, "MusicRegular");
        controller.calm = Snapshot(mixer, "Calm");
        controller.quiet = Snapshot(mixer, "Quiet");
        controller.secondary = Snapshot(mixer, "Secondary");
        controller.tracks = new List<AudioClip> { Make.Clip("MainTheme", 180f), Make.Clip("HouseTheme", 150f) };

        var light = Make.Obj("BookLight", parent, new Vector3(0, 2.5f, 0.6f)).AddComponent<Light>();
        var tween = light.gameObject.AddComponent<LightTween>();
        tween.light = light;

        GameObject intro = Make.Obj("Intro", parent);
        var book = intro.AddComponent<LoadingBook>();
        book.book = Journal.IntroBook(intro.transform);
        book.bookInstructionUI = Make.Label("BookInstructions", intro.transform, "Click to turn the page").gameObject;
        book.loadingUI = Make.Obj("LoadingUI", intro.transform);
        Make.Label("LoadingText", book.loadingUI.transform, "Loading").gameObject.AddComponent<LoadingText>();
        book.pubLogo = Make.Obj("PublisherLogo", intro.transform);
        book.pubLogo.SetActive(false);
        book.loadingMusic = controller;
        book.lightTween = tween;
        return book;
    }

    public static AudioMixerSnapshot Snapshot(AudioMixer mixer, string name)
    {
        return new AudioMixerSnapshot { name = name, audioMixer = mixer };
    }
}
