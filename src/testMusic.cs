/*
 * Test keys for the MusicController on "Floating Sound Objects": B fades to an excitement track
 * and N fades back to the main theme.
 */
using UnityEngine;

public class testMusic : MonoBehaviour {

    MusicController musicController;
    int track;

	// Use this for initialization
	void Start () {
        musicController = GameObject.Find("Floating Sound Objects").GetComponent<MusicController>();
	}
	
	// Update is called once per frame
	void Update ()
    {
        // track flips between 0 and 1 every frame, so the index sent on B depends on which frame
        // the key is pressed in.
        switch (track)
        {
            case 0: 
                track = 1;
                break;
            case 1:
                track = 0;
                break;
            default:
                track = 0;
                break;
        }

        if (Input.GetKeyDown(KeyCode.B))
        {
            musicController.FadeToExcitement(track);  
        }

        if (Input.GetKeyDown(KeyCode.N))
        {
            musicController.FadeToMainTheme();
        }
    }
}
