using UnityEngine;

/// <summary>
/// Drives the cloth's wind towards target values each frame, with player influence for touchable
/// curtains.
/// </summary>
public class CurtainSetUp : MonoBehaviour {



	//storage for cloth data and components
	private Cloth cloth;

	//the current and target values for wind strength, all randomness is pre-calculated and stored in the same objects
	[HideInInspector]
	public Vector3 targetAccel;
	public Vector3 targetRand;
	public Vector3 playerInfluence;
	public float smooth;
	/// <summary>
	/// Static, so the blow state is shared by all curtains and tapestries.
	/// </summary>
	public static bool blow;
	//this will be given to each object as a way to make some waves bigger than others for more natural-looking curtain movement
	[HideInInspector]
	public float randomFactor;

	public bool touchableDrapes;

	public Vector3[] normalInfo;
	// Use this for initialization
	void Start () {

		cloth = GetComponent<Cloth> ();

		if (touchableDrapes) {
			AddColliders ();
		}

		// Clears motion from placement so the cloth does not jerk on its first frame.
		cloth.ClearTransformMotion ();

	}
	
	// Update is called once per frame
	void Update () {
		if (touchableDrapes) {

			BlowCurtains();

		}
		else {

			BlowTapestries();
		}




	}
    
    void BlowCurtains() {
		if (blow) {
			// Step grows with how far the current z acceleration has gone relative to the target:
			// at current z equal to target z the step is doubled; a target z of 0 keeps the plain
			// smooth step.
			cloth.externalAcceleration = Vector3.MoveTowards (cloth.externalAcceleration, targetAccel+ playerInfluence, smooth * (targetAccel.z != 0 ? 1+ cloth.externalAcceleration.z/targetAccel.z : 1) *Time.deltaTime);
			cloth.randomAcceleration = Vector3.MoveTowards (cloth.randomAcceleration, targetRand, smooth * Time.deltaTime);
		
		} else {
		
			// With blow off, both forces ease to half the targets and player influence is ignored.
			cloth.externalAcceleration = Vector3.MoveTowards (cloth.externalAcceleration, targetAccel * 0.5f, smooth * Time.deltaTime);
			cloth.randomAcceleration = Vector3.MoveTowards (cloth.randomAcceleration, targetRand * 0.5f, smooth * Time.deltaTime);
		
		}
		
    }

	void BlowTapestries() {
		if (blow) {
			cloth.externalAcceleration = Vector3.MoveTowards (cloth.externalAcceleration, targetAccel, smooth * Time.deltaTime);
			cloth.randomAcceleration = Vector3.MoveTowards (cloth.randomAcceleration, targetRand, smooth * Time.deltaTime);

		} else {

			cloth.externalAcceleration = Vector3.MoveTowards (cloth.externalAcceleration, targetAccel * 0.5f, smooth * Time.deltaTime);
			cloth.randomAcceleration = Vector3.MoveTowards (cloth.randomAcceleration, targetRand * 0.5f, smooth * Time.deltaTime);

		}
	}

    /// <summary>
    /// Puts the player capsule in slot 0, then appends all CurtainCollider capsules after the last
    /// filled slot; the cloth's collider array must already be long enough.
    /// </summary>
    void AddColliders()
    {
        CapsuleCollider[] pCols = cloth.capsuleColliders;
        GameObject[] playerFind = GameObject.FindGameObjectsWithTag("Player");
		pCols[0] = playerFind [0].GetComponent<CapsuleCollider>();
        cloth.capsuleColliders = pCols;

		pCols = cloth.capsuleColliders;
		GameObject[] curtainFind = GameObject.FindGameObjectsWithTag("CurtainCollider");
		// lastPlusOne is the first empty slot: with slots 0 and 1 filled it becomes 2.
		int lastPlusOne = 0;
		for (int i = 0; i < pCols.Length; i++) {
			if (pCols [i] != null) {
				lastPlusOne = i + 1;

			}
            else
            {
                break;
            }
		
		}

		for (int i = 0; i < curtainFind.Length; i++) {

			pCols [lastPlusOne + i] = curtainFind [i].GetComponent<CapsuleCollider> ();

		}

		cloth.capsuleColliders = pCols;
    }

    void UpdateColliders()
    {
        CapsuleCollider[] pCols = cloth.capsuleColliders;
        GameObject[] curtainFind = GameObject.FindGameObjectsWithTag("CurtainCollider");
        int lastPlusOne = 0;
        for (int i = 0; i < pCols.Length; i++)
        {
            if (pCols[i] != null)
            {
                // Here the index of the last filled slot is kept, so appending starts on that slot
                // rather than after it.
                lastPlusOne = i;

            }
            else
            {
                break;
            }

        }

        for (int i = 0; i < curtainFind.Length; i++)
        {

            pCols[lastPlusOne + i] = curtainFind[i].GetComponent<CapsuleCollider>();

        }

        cloth.capsuleColliders = pCols;
    }

}
