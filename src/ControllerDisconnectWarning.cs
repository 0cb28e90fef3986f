/*
 * Shows a fading warning when the controller disconnects. A coroutine polls GvrController.State
 * every checkInterval seconds and sets showWarning after enough disconnected polls in a row.
 * Update fades the icon and background alpha toward that flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ControllerDisconnectWarning: MonoBehaviour {

	public MaskableGraphic iconGraphic;
    public Image background;

    public float checkInterval = 0.5f;
    public int framesBeforeWarning = 4;

    /// <summary>
    /// Both colors start fully transparent, so the warning is hidden until a disconnect.
    /// </summary>
    private Color iconColor = new Color(1f, 1f, 1f, 0f);
    private Color backgroundColor = new Color(0f, 0f, 0f, 0f);


    private int badFrames;
    private bool showWarning;

    void Start()
    {
        StartCoroutine(CheckStatus());
    }

    void Update ()
    {
        
            // Both graphics share one alpha, which eases in at rate 1.5 and out at 2.5; below 0.01
            // the background object is switched off.
            if (showWarning)
            {
                 background.gameObject.SetActive(true);
                 background.enabled = true;
                 float alpha = Mathf.Lerp(iconColor.a, 1f, Time.deltaTime * 1.5f);
                 iconColor.a = alpha;
                 iconGraphic.color = iconColor;
                 backgroundColor.a = alpha;
                 background.color = backgroundColor;
            }
            else if (iconColor.a > 0.01f)
            {
                float alpha = Mathf.Lerp(iconColor.a, 0f, Time.deltaTime * 2.5f);
                iconColor.a = alpha;
                iconGraphic.color = iconColor;
                backgroundColor.a = alpha;
                background.color = backgroundColor;
            }
            else
            {
                background.enabled = false;
                background.gameObject.SetActive(false);
            }
                
        }

    IEnumerator CheckStatus()
    {
        while (true)
        {
            yield return new WaitForSeconds(checkInterval);
            if(GvrController.State == GvrConnectionState.Disconnected)
            {
                badFrames++;
            }
            else
            {
                badFrames = 0;
            }

            // badFrames counts polls, not frames: with 0.5 s and 4, the warning appears on the
            // fifth disconnected poll in a row, about 2.5 s in, and any connected poll resets the
            // count.
            if(badFrames > framesBeforeWarning)
            {
                showWarning = true;
            }
            else
            {
                showWarning = false;
            }
        }
    }


}
