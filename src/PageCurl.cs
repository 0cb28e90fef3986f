using UnityEngine;

/// <summary>
/// Marks the mesh that curls as the centre page of a book turns; CenterPageInstance keeps a
/// reference to it while the turn itself is driven by the page animation.
/// </summary>
public class PageCurl : MonoBehaviour
{
}
