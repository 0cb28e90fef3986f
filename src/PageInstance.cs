/*
 * Physical page mesh that displays page content through a BookCamera render texture rather than
 * placing the content on the mesh. SetPage moves the PageInput under the camera, moves its
 * colliders onto this mesh and renders once. RemovePage sends the content back under the book.
 * Setup must run before SetPage, because SetPage uses renderCamera. Back-page and flip methods do
 * nothing here; subclasses can override them.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class PageInstance : MonoBehaviour, IVisualMessageTarget {

    public Transform colliderAnchor;
    protected Book book;
    protected BookCamera renderCamera;
    public Renderer pageMesh;
    public int materialIndex;


    protected PageInput currentPage;

    public bool isFront;

    void Awake()
    {
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public virtual void Setup( Book b, BookCamera bc, BookCamera bc2 = null)
    {
        book = b;
        renderCamera = bc;
		// The mesh material shows the camera's texture, so whatever the camera sees appears on the
		// page.
		pageMesh.materials[materialIndex].mainTexture = bc.GetTexture();

        renderCamera.SetBlank( true, ( isFront == false ) );
    }

    public virtual void Deactivate()
    {
        RemovePage();
        RemoveBackPage();
        pageMesh.enabled = false;
    }

    /// <summary>
    /// The colliders are moved back under the page before the page returns to the book, so the two
    /// travel together again.
    /// </summary>
    public void RemovePage()
    {
        if ( currentPage != null )
        {
            // This hides the page object and reparents it.
            currentPage.gameObject.SetActive(false);
            currentPage.colliderObject.transform.parent = currentPage.gameObject.transform;
            currentPage.gameObject.transform.parent = book.transform;
            currentPage = null;
        }

    }

    public virtual void RemoveBackPage()
    {
        //Default does nothing
    }



    public void TransferPage( PageInstance source )
    {
        // The page is read before source.RemovePage clears the source's reference.
        PageInput p = source.GetPage();
        source.RemovePage();
        SetPage( p );
    }

    public virtual void TransferBackPage( PageInstance source )
    {
        // In this class GetBackPage returns null, so this call leaves the target page blank.
        PageInput p = source.GetBackPage();
        source.RemoveBackPage();
        SetPage( p );
    }

    public PageInput GetPage()
    {
        return currentPage;
    }

    public virtual PageInput GetBackPage()
    {
        return null;
    }

    public void SetPage( PageInput pi )
    {
        // Sends any previous content back to the book first. A null argument then leaves the
        // camera showing a blank page.
        RemovePage();
        currentPage = pi;

        pageMesh.gameObject.SetActive( true );
        pageMesh.enabled = true;

        if ( pi == null )
        {
            renderCamera.SetBlank( true, !isFront );
            return;
        }

        renderCamera.SetBlank( false );

        pi.gameObject.SetActive( true );
        pi.transform.parent = renderCamera.transform;

        // The content sits at this fixed local offset in front of the render camera.
        pi.transform.localPosition = new Vector3( -0.4f, 0f, 0.4f );
        pi.transform.localRotation = Quaternion.identity;

        if ( colliderAnchor != null )
        {
            // The colliders follow the mesh, so rays that hit the visible page reach the content's
            // colliders.
            pi.colliderObject.transform.parent = colliderAnchor;
        }
        else
        {
            pi.colliderObject.transform.parent = transform;
        }

        pi.colliderObject.transform.localPosition = new Vector3(0, 0, 0);
        pi.colliderObject.transform.localRotation = Quaternion.identity;
		pi.colliderObject.transform.localScale = new Vector3(0.7f, 0.9f, 1.25f );

        // Renders straight away, so the texture is current before the next frame's render.
        renderCamera.GetCamera().Render();

        pageMesh.enabled = true;
    }

    protected System.Collections.IEnumerator Show()
    {
        yield return new WaitForEndOfFrame();
        GetComponent<Renderer>().enabled = true;
    }

    public virtual void ResetPage( bool front = true )
    {
        //Default does nothing
    }

    public virtual void SetBackPage( PageInput pi )
    {
        //Default does nothing
    }

    public virtual void FlipForward()
    {
        //Default does nothing
    }

    public virtual void FlipBackward()
    {
        //Default does nothing
    }

    public void LookOn()
    {
        if ( isFront )
        {
            InputHandler.Instance.SetCursor( InputHandler.CursorType.TurnPageLeft );
        }
        else
        {
            InputHandler.Instance.SetCursor( InputHandler.CursorType.TurnPageRight );
        }
    }

    public void LookOff()
    {
    }

    public void Select()
    {
        // A front page reports itself as a right page (leftPage false) and a back page as a left
        // page.
        book.PageSelected( !isFront );
    }

    public void Deselect()
    {
    }
}
