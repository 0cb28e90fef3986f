using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Win effect: template piles are lined up with the foundations and given their cards' looks, then
/// eased back to identity rotation.
/// </summary>
public class WinCardAnimation : MonoBehaviour {

	private CardGame cardGame;
	public string ID;

	public List<GameObject> piles;
	private List<Material> generatedMaterials;

	private float animationTimer;

	void Start(){
	}

	void LateUpdate(){
		animationTimer += Time.deltaTime;
		// Lerp starts after 0.25 s; each pile eases toward identity at a rate of 1.2 per second.
		if (animationTimer > 0.25f){
			for (int i = 0; i < piles.Count; i++){
				if (piles[i].activeInHierarchy)
				{
					piles[i].transform.localRotation = Quaternion.Lerp(piles[i].transform.localRotation, Quaternion.identity, Time.deltaTime * 1.2f);
				}
			}
		}
	}

	public void PlayAnimation(CardGame _cardGame){
		cardGame = _cardGame;

		SetupPiles();

		this.gameObject.SetActive(true);
		animationTimer = 0;
	}

	public void OnFinish(){
		cardGame.StackWinAnimationFinished();
		this.gameObject.SetActive(false);
		// The generated materials are destroyed after this call.
		GameObject.Destroy(this.gameObject);

		if (generatedMaterials != null && generatedMaterials.Count > 0){
			foreach (Material m in generatedMaterials){
				Destroy(m);
			}
		}
	}

	public void SetupPiles(){
		generatedMaterials = new List<Material>();
		for (int i = 0; i < piles.Count; i++){
			if (i < cardGame.foundations.Count){
				// Same axis rotation as the target pile
				piles[i].transform.Rotate(-cardGame.foundations[i].transform.localRotation.eulerAngles.z,0f,0f);

				// Align position to target
				Vector3 offsetPosition = piles[i].transform.TransformVector(piles[i].transform.GetChild(0).localPosition);
				// Moves the pile so its first child lands on the foundation.
				piles[i].transform.position = cardGame.foundations[i].transform.position - offsetPosition;

				List<Card> stackCards = cardGame.foundations[i].GetCards();

				// The renderer and mesh filter arrays are matched by index, so each child needs
				// both.
				Renderer[] renderers = piles[i].GetComponentsInChildren<Renderer>(true);
				
				if (OculusModeController.IsDaydreamActive()){
					// If we are in daydream mode, we will be using meshes instead of quads
					MeshFilter[] meshFilters = piles[i].GetComponentsInChildren<MeshFilter>(true);
					for (int m = 0; m < meshFilters.Length; m++){
						if (m < stackCards.Count){
							renderers[m].material = stackCards[m].cardMeshRenderer.material;
							meshFilters[m].mesh.uv = stackCards[m].cardMeshFilter.mesh.uv;
						}
						else
						{
							// If no card for this pile, hide it
							meshFilters[m].gameObject.SetActive(false);
						}
					}
				}else {
					for (int m = 0; m < renderers.Length; m++){
						if (m < stackCards.Count){
							// Create new materials copied from the existing card materials
							Material mat1 = new Material(stackCards[m].cardMeshRenderer.materials[0]);
							Material mat2 = new Material(stackCards[m].cardMeshRenderer.materials[1]);

							// Offset the material 
							mat1.mainTextureOffset = new Vector2(mat1.mainTextureOffset.x + mat1.mainTextureScale.x, mat1.mainTextureOffset.y + mat1.mainTextureScale.y);
							mat1.mainTextureScale = new Vector2(-mat1.mainTextureScale.x, -mat1.mainTextureScale.y);

							// Kept so OnFinish can destroy them.
							generatedMaterials.Add(mat1);
							generatedMaterials.Add(mat2);

							renderers[m].materials = new Material[2]{mat1, mat2};
						}
						else 
						{
							// If no card for this pile, hide it
							renderers[m].gameObject.SetActive(false);
						}
					}
				}
			}else {
				// No pile for this slot, hide it
				piles[i].SetActive(false);
			}
		}
	}
}
