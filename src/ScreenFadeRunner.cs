using UnityEngine;

/// <summary>
/// Drives ScreenFade from frame to frame; ScreenFade creates it on a hidden object kept across
/// scene loads.
/// </summary>
public class ScreenFadeRunner : MonoBehaviour
{
    void Update()
    {
        ScreenFade.Step(Time.deltaTime);
    }
}
