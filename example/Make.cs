// Small builders for the scenes: what Unity's editor would place, made in code. Art is blank.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Helpers that create GameObjects and attach preset components, each returning the new object or
/// component.
/// </summary>
public static class Make
{
    // Layers: the laser's targets, what it passes through, the open book's pages, and the
    // player's own colliders.
    public const int WorldLayer = 0;
    /// <summary>
    /// Layers 0 and 2 are Unity's built-in Default and Ignore Raycast layers, and 8 and 9 are user
    /// layers. PlayerRig turns these into masks with 1 &lt;&lt; layer.
    /// </summary>
    public const int IgnoreRaycastLayer = 2;
    public const int BookLayer = 8;
    public const int PlayerLayer = 9;

    public static GameObject Obj(string name, Transform parent = null, Vector3? localPosition = null)
    {
        var g = new GameObject(name);
        if (parent != null)
        {
            // Passing false keeps the new object's local values, so the localPosition set below is
            // relative to the parent.
            g.transform.SetParent(parent, false);
        }
        // When no position is given, the object stays at its parent's origin, or at the world
        // origin if it has no parent.
        if (localPosition.HasValue)
        {
            g.transform.localPosition = localPosition.Value;
        }
        return g;
    }

    public static T Child<T>(string name, Transform parent, Vector3? localPosition = null) where T : Component
    {
        return Obj(name, parent, localPosition).AddComponent<T>();
    }

    public static BoxCollider Box(GameObject g, Vector3 size, bool trigger = false)
    {
        var box = g.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    public static Material Mat(string name, params string[] colours)
    {
        var m = new Material((Shader)null) { name = name };
        m.color = Color.white;
        // Besides the main colour, each named property is set to white. View treats a non-black
        // "_RimColor" as a glowing clue, so a newly built clue reads as glowing.
        foreach (string c in colours)
        {
            m.SetColor(c, Color.white);
        }
        return m;
    }

    public static MeshRenderer Mesh(GameObject g, params Material[] materials)
    {
        var r = g.AddComponent<MeshRenderer>();
        // When no materials are given, the renderer gets one material named after the object.
        if (materials.Length == 0)
        {
            materials = new[] { Mat(g.name) };
        }
        r.sharedMaterials = materials;
        return r;
    }

    public static AudioClip Clip(string name, float seconds = 1f)
    {
        return UnityHost.Clip(name, seconds);
    }

    public static AudioSource Sound(GameObject g, string clip, float seconds = 1f, bool playOnAwake = false)
    {
        var a = g.AddComponent<AudioSource>();
        a.clip = Clip(clip, seconds);
        a.playOnAwake = playOnAwake;
        return a;
    }

    public static AudioSource Sound(string name, Transform parent, float seconds = 1f)
    {
        // The object and its clip share one name, which the card tables rely on when they look up
        // sounds by name.
        return Sound(Obj(name, parent), name, seconds);
    }

    public static Text Label(string name, Transform parent, string text = "")
    {
        var t = Obj(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Image Picture(string name, Transform parent)
    {
        return Obj(name, parent).AddComponent<Image>();
    }
}
