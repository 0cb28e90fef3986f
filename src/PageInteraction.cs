/*
 * Each physics step, casts a ray forward on the page layer. On a hit, it finds the Book on the hit
 * object's parent and turns pages when the select button is pressed. A LeftPage tag flips right
 * and a RightPage tag flips left.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PageInteraction : MonoBehaviour
{

    public LayerMask pageLayer;
    RaycastHit hit;
    public bool pageOpen;
    public float rayDist;

    Book hitBook;

    void FixedUpdate()
    {
        TargetPage();
    }

    void TargetPage()
    {

        if ( Physics.Raycast( transform.position, transform.forward, out hit, rayDist, pageLayer ) )
        {
            if ( hit.transform != null )
            {

                // The book is cached on first hit and looked up again when the ray reaches
                // another book.
                if ( hitBook == null || hit.transform.parent != hitBook.transform )
                {
                    // The book is looked up again only when the hit object's parent is not the
                    // cached book.
                    hitBook = hit.transform.parent.GetComponent<Book>();
                }

                if ( hitBook.isOpen || !hitBook.isAnimating )
                {
                    // The button press only counts when the book is not animating, even if the
                    // outer test passed because the book is open.
                    if ( XboxContManager.ControllerButtonPress( XboxContManager.btn_SelectCard ) && !hitBook.isAnimating )
                    {
                        if ( hit.transform.tag == "LeftPage" )
                        {
                            hitBook.FlipPageRight();
                        }
                        else if ( hit.transform.tag == "RightPage" )
                        {
                            hitBook.FlipPageLeft();
                        }
                    }
                }
            }
        }
        else if ( hitBook != null )
        {
            // The cache is cleared when the ray misses, so the next hit looks the book up again.
            hitBook = null;
        }

    }
}
