using UnityEngine;

public class FakeHandInput : MonoBehaviour
{
	public float inputScale = 1f;
	
	// Use this for initialization
	void Start ()
	{
		// Turns itself off at start, so Update never runs.
		enabled = false;
	}
	
	// Update is called once per frame
	void Update ()
	{

	}
}
