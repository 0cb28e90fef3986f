using UnityEngine;
using UnityEngine.UI;

public class PageTextureRandomizer : MonoBehaviour 
{
    public Sprite[] pageTextures;
    public Image pageFront;
    public Image pageRear;

	// Use this for initialization
	void Start () 
    {
        // Random.Range with ints excludes the upper bound, so the index always fits the array; an
        // empty array throws here.
        int index = Random.Range(0, pageTextures.Length);

        pageFront.sprite = pageTextures[index];
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}
}
