// The host's side of the Unity stand-in: what the Unity player does around the scripts. It steps
// frames, feeds input, loads the scenes and prefabs that the host builds in code, and registers
// animation events. Not part of Unity's API.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

public static class UnityHost
{
    public static float FrameTime = 1f / 30f;
    public static int FrameCount { get; private set; }
    public static bool LogMedia;
    public static GvrConnectionState ControllerState = GvrConnectionState.Connected;

    static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
    static readonly HashSet<string> nextHeld = new HashSet<string>();

    public static string LoadedScene { get; private set; }
    public static bool Quitting { get { return Application.isQuitting; } }
    public static List<Exception> Errors { get { return Engine.errors; } }

    public static string DataPath
    {
        get { return Application.persistentDataPath; }
        set { Application.dataPath = value; PlayerPrefs.Reload(); }
    }

    public static void RegisterScene(string name, Action build) { scenes[name] = build; }

    public static void RegisterPrefab(string path, Func<GameObject> build)
    {
        Resources.prefabBuilders[path] = build;
        Resources.prefabs.Remove(path);
    }

    // The prefab's template: built once, never awake, copied by Instantiate.
    internal static GameObject Prefab(string path)
    {
        GameObject prefab;
        if (Resources.prefabs.TryGetValue(path, out prefab)) return prefab;
        Func<GameObject> build;
        if (!Resources.prefabBuilders.TryGetValue(path, out build)) return null;
        foreach (GameObject g in Engine.Build(() => prefab = build())) g.asset = true;
        Resources.prefabs[path] = prefab;
        return prefab;
    }

    public static GameObject LoadPrefab(string path) { return Prefab(path); }

    public static void LoadScene(string name)
    {
        Action build;
        if (!scenes.TryGetValue(name, out build)) throw new ArgumentException("Scene '" + name + "' is not registered");
        LoadedScene = name;
        Engine.LoadScene(build);
    }

    public static void SetButton(string name, bool held)
    {
        if (held) nextHeld.Add(name); else nextHeld.Remove(name);
    }
    public static bool IsHeld(string name) { return Input.held.Contains(name); }
    public static bool IsDown(string name) { return Input.held.Contains(name) && !Input.was.Contains(name); }

    // Fires the animator's event (SendMessage of method) delay seconds after the trigger or
    // state is set; with state, the animator reports that state for delay seconds. The trigger ""
    // is the default state, which the animator enters each time it is enabled.
    public static void AddAnimationEvent(Animator animator, string trigger, float delay, string method, string state = null)
    {
        animator.events.Add(new UnityEngine.AnimationEvent { trigger = trigger, delay = delay, method = method, state = state });
    }

    // The snapshot the mixer is at: the last one transitioned to.
    public static AudioMixerSnapshot Snapshot(AudioMixer mixer) { return mixer.current; }

    public static AudioClip Clip(string name, float length) { return new AudioClip { name = name, length = length }; }

    internal static void Media(string kind, GameObject source, string what)
    {
        if (LogMedia) Console.WriteLine("[" + kind + "] " + (source != null ? source.name : "") + ": " + what);
    }

    public static void Step()
    {
        FrameCount++;
        Time.deltaTime = FrameTime;
        Time.time += FrameTime;
        Input.was.Clear();
        Input.was.UnionWith(Input.held);
        Input.held.Clear();
        Input.held.UnionWith(nextHeld);
        foreach (AsyncOperation op in Application.loading.ToArray())
        {
            if (!op.allowSceneActivation) continue;
            Application.loading.Remove(op);
            LoadScene(op.scene);
            op.loaded = true;
        }
        Engine.Frame();
    }

    public static void Wait(float seconds)
    {
        int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
        for (int i = 0; i < frames; i++) Step();
    }

    internal static void TouchPlayer() { Physics.Step(); }

    // Destroys every object and forgets input and pending loads, as when the game quits (tests
    // start from nothing).
    public static void Reset()
    {
        Engine.quitting = true;
        foreach (GameObject g in Engine.AllObjects())
        {
            if (g.transform.parent == null) Engine.DestroyNow(g);
        }
        Engine.quitting = false;
        Engine.Clear();
        Physics.Clear();
        Application.loading.Clear();
        Resources.prefabs.Clear();
        Input.held.Clear();
        Input.was.Clear();
        Input.axes.Clear();
        nextHeld.Clear();
        ControllerState = GvrConnectionState.Connected;
        Time.time = 0;
        Time.levelLoadTime = 0;
        PlayerPrefs.Reload();
    }
}
