/*
 * Fades a light between zero and its intensity at load, using an iTween value tween that calls
 * back into this component by method name.
 */
using UnityEngine;

public class LightTween : MonoBehaviour 
{
	public Light light;
	float startIntensity;

	void Awake() 
	{
		// The scene's intensity is kept as the fade-in target, and the light starts dark.
		startIntensity = light.intensity;
		light.intensity = 0;
	}

	public void AlphaTween(float animationTime, float start, float end)
	{
	    AdjustAlpha(start);
		// The callbacks are found by name, so renaming AdjustAlpha or FinishAlphaTween stops the
		// tween from reaching them.
		iTween.ValueTo(light.gameObject, iTween.Hash(
			"from", start,
			"to", end,
			"time", animationTime,
			"onupdatetarget", gameObject, "onupdate", "AdjustAlpha",
			"oncompletetarget", gameObject, "oncomplete", "FinishAlphaTween"));
	}
	public void FadeIn( float time )
	{
		AlphaTween(time, 0.0f, startIntensity);
	}
	public void FadeOut( float time )
	{
		AlphaTween(time, light.intensity, 0.0f);
	}

	public void FinishAlphaTween()
	{
	}

	public void AdjustAlpha(float newAlpha)
	{
		light.intensity = newAlpha;
	}
}
