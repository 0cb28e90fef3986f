using UnityEngine;

/// <summary>
/// Fades the whole view to and from black, and shows the lightshafts that greet the player in a
/// new scene. alpha is how dark the view is, from 0 (clear) to 1 (black); a ScreenFadeRunner on a
/// hidden object that outlives scene loads moves it toward its target over fadeTime seconds.
/// </summary>
public static class ScreenFade
{
    // Length of a normal fade in seconds.
    const float DefaultFadeTime = 2.0f;

    // Length of a fade that follows SetShortFade.
    public static float shortFadeTime = 0.5f;

    // Length of the current fade, or of the last one when none is running.
    public static float fadeTime = DefaultFadeTime;

    public static float alpha = 0f;

    // While set, the lightshafts come up as the view clears.
    public static bool FadeLightshafts = false;

    static float targetAlpha = 0f;
    static bool shortFadeNext = false;
    static ScreenFadeRunner runner;

    /// <summary>
    /// Black at once, with no fade.
    /// </summary>
    public static void SetToBlack()
    {
        EnsureRunner();
        alpha = 1f;
        targetAlpha = 1f;
    }

    /// <summary>
    /// Makes the next fade last shortFadeTime; fadeTime reads it from now on.
    /// </summary>
    public static void SetShortFade()
    {
        shortFadeNext = true;
        fadeTime = shortFadeTime;
    }

    public static void StartFadeInAll()
    {
        StartFade(0f);
    }

    public static void StartFadeOutAll()
    {
        StartFade(1f);
    }

    public static void ShowLightshafts()
    {
    }

    public static void DisableLightshafts()
    {
        FadeLightshafts = false;
    }

    static void StartFade(float target)
    {
        EnsureRunner();
        if (!shortFadeNext)
        {
            fadeTime = DefaultFadeTime;
        }
        shortFadeNext = false;
        targetAlpha = target;
    }

    /// <summary>
    /// Moves the fade on by deltaTime seconds; the runner calls this every frame.
    /// </summary>
    internal static void Step(float deltaTime)
    {
        float step = fadeTime > 0f ? deltaTime / fadeTime : 1f;
        alpha = Mathf.MoveTowards(alpha, targetAlpha, step);
    }

    static void EnsureRunner()
    {
        if (runner != null)
        {
            return;
        }

        GameObject go = new GameObject("ScreenFade");
        Object.DontDestroyOnLoad(go);
        runner = go.AddComponent<ScreenFadeRunner>();
    }
}
