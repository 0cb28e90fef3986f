/*
 * Page content object whose colliders act as the click targets for one page, with selection passed
 * on to its book. Holds the d-pad highlight state that JournalBook walks when it moves the
 * highlight to a clue or a table-of-contents entry. PageInstance.SetPage moves colliderObject onto
 * the visible page mesh.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PageInput : MonoBehaviour, IVisualMessageTarget {
    public Book parentBook;
    public bool isLeftPage;

    public GameObject colliderObject;
    public Collider[] frontColliders;
    public Collider[] backColliders;

    public GameObject startingHighlight;
    public GameObject currentHighlight;

	public UnityEngine.UI.Image pageTexture;

    void Awake()
    {
        // Starts each page at its default highlight, so code that reads currentHighlight has a
        // starting point.
        currentHighlight = startingHighlight;
    }

    public void LookOn()
    {
        InputHandler.Instance.SetCursor( InputHandler.CursorType.Interaction );
    }

    public void LookOff()
    {

    }

    public void Select()
    {
        // The book decides the flip direction: a left page flips right and a right page flips
        // left.
        parentBook.PageSelected( isLeftPage );
    }

    public void Deselect()
    {

    }

    /// <summary>
    /// Enables both collider groups. ShowFront, ShowBack and Hidden enable only the front group,
    /// only the back group, or neither.
    /// </summary>
    public void Shown()
    {
        foreach ( Collider c in frontColliders )
        {
            c.enabled = true;
        }

        foreach ( Collider c in backColliders )
        {
            c.enabled = true;
        }
    }

    public void ShowFront()
    {
        foreach ( Collider c in frontColliders )
        {
            c.enabled = true;
        }

        foreach ( Collider c in backColliders )
        {
            c.enabled = false;
        }
    }

    public void ShowBack()
    {
        foreach ( Collider c in frontColliders )
        {
            c.enabled = false;
        }

        foreach ( Collider c in backColliders )
        {
            c.enabled = true;
        }
    }

    public void Hidden()
    {
        foreach ( Collider c in frontColliders )
        {
            c.enabled = false;
        }

        foreach ( Collider c in backColliders )
        {
            c.enabled = false;
        }
    }
}
