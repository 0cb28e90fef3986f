/*
 * Toggles a mixer volume or quits the application when selected, and shows a rim-colour highlight
 * while looked at. The music toggle needs Start to have run first, because Start records the
 * volume that the toggle later restores.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;

public class OptionsToggleBook : MonoBehaviour, IVisualMessageTarget {

	public enum Option
	{
		MusicVolume,
		SoundVolume,
		Quit
	}

	public Option option;

	public AudioMixer mainMixer;
	public float offValue;
	/// <summary>
	/// Set only in Start and only for the MusicVolume option; it is the level that a toggle
	/// restores.
	/// </summary>
	private float onValue;
	private float secOnValue;

	public Color highlightColor;

	private Material mat;

	// Use this for initialization
	void Start() {
		if ( option == Option.MusicVolume )
		{
			mainMixer.GetFloat( "masterVol", out onValue );
		}

		// Accessing .material gives this renderer its own material instance, so the highlight
		// colour changes this object alone.
		mat = GetComponent<Renderer>().material;
	}

	// Update is called once per frame
	void Update() {

	}

	public void Select()
	{
		switch ( option )
		{
			case Option.MusicVolume:
				{
					// The current level decides the direction. With onValue 0 and offValue -80,
					// the first Select sets -80 and the next one restores 0. The "off" test is an
					// exact float match.
					float curVol = -1.0f;
					mainMixer.GetFloat( "masterVol", out curVol );

					// Toggle between the off value and the original volume.
					if ( curVol == offValue )
					{
						mainMixer.SetFloat( "masterVol", onValue );
					}
					else
					{
						mainMixer.SetFloat( "masterVol", offValue );
					}
					break;
				}
			
			case Option.SoundVolume:
				{
					break;
				}

			case Option.Quit:
				{
					Application.Quit();
					break;
				}
		}

	}

	public void LookOn()
	{
		mat.SetColor( "_RimColor", highlightColor );
	}

	public void LookOff()
	{
		mat.SetColor( "_RimColor", Color.black );
	}

	public void Deselect()
	{

	}
}
