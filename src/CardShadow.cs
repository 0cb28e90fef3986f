using UnityEngine;

public class CardShadow : MonoBehaviour
{
	Quaternion downRotation;

	public CardShadow ()
	{
	}

	void Awake() {
		// A fixed world rotation applied every frame keeps the shadow facing down whatever its
		// parent does.
		downRotation = Quaternion.Euler(90f,180,90);
	}

	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
		transform.rotation = downRotation;
	}
}
