/*
 * Fades a UI graphic and its immediate children by running iTween.ValueTo. That tween calls
 * AdjustAlpha by name with each interpolated value and calls FinishAlphaTween when done. FadeIn
 * and FadeOut are fixed 0-to-1 and 1-to-0 tweens.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAlphaTween : MonoBehaviour {

    public MaskableGraphic element;

    public void AlphaTween(float animationTime, float start, float end)
    {                      
        // Applies the start alpha immediately, so the element does not show its previous alpha
        // before the tween's first update.
        AdjustAlpha(start);
                       
        iTween.ValueTo(element.gameObject, iTween.Hash("from", start, "to", end,
            "time", animationTime, "onupdatetarget", this.gameObject,
            "onupdate", "AdjustAlpha", "oncompletetarget", this.gameObject, "oncomplete", "FinishAlphaTween"));
    }

    public void FadeIn(float time)
    {
        AlphaTween(time, 0, 1);
    }

    public void FadeOut(float time)
    {
        AlphaTween(time, 1, 0);
    }

    public void FinishAlphaTween()
    {
        // If anything has to happen when the alpha tween is finised.
    }

    /// <summary>
    /// Replaces only the alpha and keeps the RGB values. Only direct children's MaskableGraphic
    /// components change; deeper descendants keep their alpha.
    /// </summary>
    public void AdjustAlpha(float newAlpha)
    {
        Color c = element.color;
        element.color = new Color(c.r, c.g, c.b, newAlpha);

        for (int i = 0; i < this.transform.childCount; ++i)
        {
            MaskableGraphic graph = this.transform.GetChild(i).GetComponent<MaskableGraphic>();
            if (graph != null)
            {
                Color col = graph.color;
                graph.color = new Color(col.r, col.g, col.b, newAlpha);
            }
        }
    }
		
}
