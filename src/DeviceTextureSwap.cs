/*
 * Once per enable, when hand controllers are in use, puts replacement textures on one shared
 * material of the target renderer, then disables itself.
 */
using UnityEngine;

/// <summary>
/// Swaps the texture at runtime on a material
/// </summary>
public class DeviceTextureSwap : MonoBehaviour {

	public Renderer targetRenderer;
	public Texture2D replacementTexture;
	public Texture2D replacementEmissionTexture;
	public int materialIndex;

	private void OnEnable()
	{
		if (OculusModeController.UseHandControllers() && targetRenderer != null && targetRenderer.sharedMaterials.Length > materialIndex)
		{
			// sharedMaterials edits the shared material, so every renderer that uses it changes
			// too.
			var material = targetRenderer.sharedMaterials[materialIndex];
			material.mainTexture = replacementTexture;

			if (replacementEmissionTexture != null && material.HasProperty("_EmissionMap"))
			{
				material.SetTexture("_EmissionMap", replacementEmissionTexture);
			}
		}

		enabled = false;
	}

}
