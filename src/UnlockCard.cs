/*
 * A collectible card that destroys itself on load if PlayerData already records it as found.
 * Otherwise, gaze highlighting swaps its material's _RimColor between the stored colour and black.
 * Select records the find, shows the unlock toaster 0.25 units above the card, and destroys it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UnlockCard : MonoBehaviour, IVisualMessageTarget
{
    public int GameID;
    public int CardID;
    private Color highlightColor;
    private Material mat;

	// Use this for initialization
	void Awake ()
    {
        if (PlayerData.HasFoundUnlockCard(this))
        {
            Destroy(gameObject);
        }
        else
        {
            // Renderer.material gives this renderer its own material instance, so rim changes
            // affect only this card.
            mat = GetComponent<Renderer>().material;

            // The authored rim colour is stored as the highlight, and the card starts
            // unhighlighted in black. Without the property, LookOn and LookOff do nothing.
            if (mat.HasProperty("_RimColor"))
            {
                highlightColor = mat.GetColor("_RimColor");
                mat.SetColor("_RimColor", Color.black);
            }
        }
	}

    public void Select()
    {
        PlayerData.FoundUnlockCard(this);

        HUD.GetInstance().ShowUnlockToaster(GameID, new Vector3(0, .25f, 0), transform);

        Destroy(gameObject);
    }

    public void LookOn()
    {
        if (mat.HasProperty("_RimColor"))
        {
            mat.SetColor("_RimColor", highlightColor);
        }
    }

    public void LookOff()
    {
        if (mat.HasProperty("_RimColor"))
        {
            mat.SetColor("_RimColor", Color.black);
        }
    }

    public void Deselect()
    {

    }
}
