using UnityEngine;

/// <summary>
/// Dynamically modifies the UV coordinates on a material to create a panning effect
/// </summary>
[RequireComponent (typeof (Renderer))]
public class DriftingUVs : MonoBehaviour {

	public int materialIndex;
	public Vector2 uvAnimationRate = new Vector2( 0.4f, 0.2f );
	public string textureName = "_MainTex";

	Vector2 uvOffset = Vector2.zero;

	void LateUpdate( )
	{
		// The offset keeps growing over time; with the default rate it moves 0.4 and 0.2 UV units
		// per second.
		uvOffset += ( uvAnimationRate * Time.deltaTime );
		// materials creates per-object instances, so other renderers sharing the material do not
		// drift.
		GetComponent<Renderer>().materials[materialIndex].SetTextureOffset( textureName, uvOffset );
	}
}
