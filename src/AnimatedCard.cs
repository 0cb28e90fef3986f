/*
 * Shows a card face by copying the suit material into one slot of the mesh and shifting its
 * texture offset to pick a cell from a grid of five columns and three rows. It also flips an
 * Animator bool to start or stop animation.
 */
using UnityEngine;

public class AnimatedCard : MonoBehaviour
{
    public SkinnedMeshRenderer cardMeshRenderer;
    public Material[] suitMaterials;
    public int faceIndex = 0;
    Material ourMaterial;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void SetCard(Card.Suit suit, Card.Value value, CardGame _cardGame)
    {
        // A per-card copy keeps the offset change off the shared suit material. OnDestroy frees
        // that copy.
        ourMaterial = new Material(suitMaterials[(int)suit]);

        Material[] mats = new Material[cardMeshRenderer.sharedMaterials.Length];
        for (int i = 0; i < mats.Length; ++i)
        {
            mats[i] = (i == faceIndex) ? ourMaterial : cardMeshRenderer.sharedMaterials[i];
        }
        cardMeshRenderer.sharedMaterials = mats;


        int valN = (int)value;
        // Integer division gives the row. For example, value 7 gives row 1 and column 2, so the
        // offset is (0.4, 0.333).
        float valNOver5 = valN / 5;
        float valNMod5 = valN % 5;
        Vector2 facePos = new Vector2(valNMod5 * 0.2f, (2 - valNOver5) * 0.33333334f);
        ourMaterial.mainTextureOffset = facePos;
        cardMeshRenderer.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
    }
    void OnDestroy()
    {
        Destroy(ourMaterial);
    }

    public void Animate()
    {
        GetComponent<Animator>().SetBool("animate", true);
    }
    public void StopAnimate()
    {
        GetComponent<Animator>().SetBool("animate", false);
    }
}
