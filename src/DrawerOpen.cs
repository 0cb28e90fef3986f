/*
 * Toggles a desk animator's "open" flag on each select and lights a rim highlight while looked at.
 * Start saves the material's rim colour as the highlight and then sets it to black, so LookOn and
 * LookOff rely on Start having run.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DrawerOpen : MonoBehaviour, IEventSystemHandler, IVisualMessageTarget
{
    public Animator deskAnim;
    Color highlightColor;
    Material mat;

    bool isOpen;

    // Use this for initialization
    void Start()
    {
        mat = GetComponent<Renderer>().material;

        highlightColor = mat.GetColor("_RimColor");
        mat.SetColor("_RimColor", Color.black);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Select()
    {
        if (!isOpen)
        {
            // isOpen mirrors the animator flag, so two selects in a row return the drawer to
            // closed.
            deskAnim.SetBool("open", true);
            isOpen = true;
        }
        else
        {
            deskAnim.SetBool("open", false);
            isOpen = false;
        }
    }

    public void LookOn()
    {
        mat.SetColor("_RimColor", highlightColor);

        InputHandler.Instance.SetCursor(InputHandler.CursorType.Interaction);
    }

    public void LookOff()
    {
        mat.SetColor("_RimColor", Color.black);
    }

    public void Deselect()
    {

    }

}
