using UnityEngine;
using UnityEngine.UI;

public class LoadingText : MonoBehaviour {

	int ellipseCount = 0;


	// Use this for initialization
	void Start () {

		// Every second the label cycles Loading, Loading., Loading.. and Loading... .
		InvokeRepeating ("AddEllipse", 1.0f, 1.0f);
	}

	// Update is called once per frame
	void Update () {

	}

	public void AddEllipse() {

		string text = "Loading";
		// Modulo 4 wraps the count after three dots back to none.
		ellipseCount = (ellipseCount + 1) % 4;
		for (int i = 0; i < ellipseCount; i++) {

			text += ".";

		}

		GetComponent<Text> ().text = text;
	}


}
