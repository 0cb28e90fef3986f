/*
 * Drives a hand model's Animator and fades its renderers in and out. The one-second coroutines
 * raise an Animator bool, wait, then lower it, and a caller must run them with StartCoroutine.
 * Fading collects the child renderers' materials once and tweens their alpha with iTween, which
 * calls AdjustAlpha on every step. When a tween completes, FinishAlphaTween hides the object if
 * its alpha reached zero.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.UI;
using System.Collections.Generic;

public class HandController : MonoBehaviour {

   public  Animator        handAnimator;
   /// <summary>
   /// Optional, because OnSetUI writes to it only when it is assigned.
   /// </summary>
   public     Text            label;                      //  easy way to show what's happening
    /// <summary>
    /// Null until the first FadeIn or FadeOut fills it through GetMaterials.
    /// </summary>
    private List<Material>  fadeMaterials;

    private void Awake()
    {
    }

    // Update is called once per frame
    void Update () {
	
	}

    public IEnumerator StartFlick()
    {
        // The bool stays true for one second and is then lowered, so the next call can raise it
        // again.
        handAnimator.SetBool("Flick", true);

        yield return new WaitForSeconds(1.0f);

        handAnimator.SetBool("Flick", false);
    }

    public  IEnumerator StartSwipeR()
    {
        handAnimator.SetBool("SwipeR", true);


        yield return new WaitForSeconds(1.0f);

        handAnimator.SetBool("SwipeR", false);
    }

    public  IEnumerator StartSwipeL()
    {
        handAnimator.SetBool("SwipeL", true);


        yield return new WaitForSeconds(1.0f);
        handAnimator.SetBool("SwipeL", false);
    }

    public  IEnumerator StartSummon()
    {
        if(!gameObject.activeInHierarchy)
        {
            // Activates the hand first so it is visible and its Animator is running when Summon is
            // set.
            gameObject.SetActive(true);
        }
        handAnimator.SetBool("Summon", true);
       
        yield return new WaitForSeconds(1.0f);

        handAnimator.SetBool("Summon", false);
    }

    public IEnumerator StartDismiss()
    {
        handAnimator.SetBool("Dismiss", true);


        yield return new WaitForSeconds(1.0f);

        handAnimator.SetBool("Dismiss", false);
    }


    public void StartGesture()
    {
        // Gesture and EndGesture are always set as an opposite pair, here and in EndGesture.
        handAnimator.SetBool("Gesture", true);
        handAnimator.SetBool("EndGesture", false);
    }

    public void EndGesture()
    {
        handAnimator.SetTrigger("End");
        handAnimator.SetBool("Gesture", false);
        handAnimator.SetBool("EndGesture", true);
    }

    public void DismissController()
    {
        // Clears the label before the dismiss animation starts.
        OnSetUI(string.Empty);
        handAnimator.SetTrigger("Dismiss");
    }

    public void OnSetUI(string message)
    {
        if (label!=null)
        {
            label.text = message;
        }
    }


    public void AlphaTween(float animationTime, float start, float end)
    {
        // Stops any running tween on this object so an interrupted fade stops writing alpha, then
        // jumps straight to the start value.
        iTween.Stop(gameObject);
       AdjustAlpha(start);
       

        // iTween calls AdjustAlpha and FinishAlphaTween by name, so both must keep those names and
        // stay public.
        iTween.ValueTo(gameObject,
            iTween.Hash(
                "from",start, "to",end, "time", animationTime,
                "onupdatetarget", gameObject, "onupdate", "AdjustAlpha",
                "oncompletetarget",gameObject,"oncomplete","FinishAlphaTween"
                ));

    }

    public void FadeIn(float time)
    {
        gameObject.SetActive(true);
        if (fadeMaterials == null)
            GetMaterials();

        
       
        // Sets alpha to zero before tweening so a reactivated object does not show at full opacity
        // for a frame.
        AdjustAlpha(0);
        AlphaTween(time, 0, 1);
    }


    public void FadeOut(float time)
    {
        if (fadeMaterials == null)
            GetMaterials();

        AlphaTween(time,1,0);
    }

    public void FinishAlphaTween()
    {

        if(fadeMaterials.Count > 0)
        {
            // Only the first material is checked. A tween that ended at zero was a fade-out, so
            // the object is hidden and its alpha reset to 1, which leaves it opaque the next time
            // it is activated another way.
            if(fadeMaterials[0].color.a == 0)
            {
                //toggle off
                gameObject.SetActive(false);
                AdjustAlpha(1);
            }
        }

    }

    public void AdjustAlpha(float newAlpha)
    {
      
        // Color is a struct and m.color returns a copy, so the copy is edited and then written
        // back.
        foreach (Material m in fadeMaterials)
        {
            Color myColor = m.color;
            myColor.a = newAlpha;
            m.color = myColor;
        }
    }

   


    private  void GetMaterials()
    {
        fadeMaterials = new List<Material>();
     
            // The default overload includes this object's own renderer but skips inactive
            // children.
            Renderer[] meshRenderers = GetComponentsInChildren<Renderer>();
            

            foreach (Renderer r in meshRenderers)
            {
            // Renderer.material returns a per-renderer instance, so fading leaves shared material
            // assets unchanged.
            fadeMaterials.Add(r.material);
            }
        
    }


}
