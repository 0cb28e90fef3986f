/*
 * Shows a text toast that fades in over 0.5 s after Setup, starts fading out 4 s after Setup, and
 * is hidden 0.5 s after that, when IsFinished is set. HideToaster ends it early by stopping iTween
 * on the backer and hiding it at once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ToasterObject : MonoBehaviour
{
    public Text toasterText;
    public GameObject toasterBacker;

    public bool IsFinished{ get; set;}

    public void Setup(string text)
    {
        toasterText.text = text;
        toasterBacker.SetActive(true);
        toasterBacker.GetComponent<UIAlphaTween>().FadeIn(.5f);
                    
        StartCoroutine(HideToasterCo());
    }

    public void HideToaster()
    {
        iTween.Stop(toasterBacker);
        toasterBacker.SetActive(false);
        IsFinished = true;
    }

    IEnumerator HideToasterCo()
    {

        yield return new WaitForSeconds(4.0f);
        toasterBacker.GetComponent<UIAlphaTween>().FadeOut(.5f);
        
        yield return new WaitForSeconds(0.5f);

        toasterBacker.SetActive(false);
        IsFinished = true;
    }
}
