/*
 * Draws a translucent preview of a card, by either of two routes: a three-material quad whose
 * middle material is offset into a 5-by-3 face atlas, or a mesh whose UVs are shifted into the
 * same atlas. SetCard must run first, because it stores the CardGame that UpdateCardSize reads
 * every frame. On the quad route, highlight colours and the close/mid/far detail level are driven
 * through material slot 1. Size changes follow cardGame.desiredSize with a distance threshold and
 * animate one shader blend value at a time.
 */
using UnityEngine;
using System.Collections;

public class GhostCard : MonoBehaviour {
	public MeshRenderer cardMeshRenderer;
	public MeshFilter cardMeshFilter;
	public Material[] suitMaterials;

	public SpriteRenderer overlaySelected;
	public SpriteRenderer overlayNormal;

	public bool SuperHighlightMode {get; set;}

	public float transitionDist = 0.2f;
	/// <summary>
	/// currentSize is what the material shows now. desiredSize is the target handed to
	/// AnimateCardSizeTransition.
	/// </summary>
	Card.CardSize currentSize = Card.CardSize.MID;
	Card.CardSize desiredSize = Card.CardSize.MID;
	/// <summary>
	/// Stays false until the first time the game's size differs from currentSize. If the game wants
	/// MID from the start, no immediate set ever happens.
	/// </summary>
	bool initialSizeSet = false;
	float lastSetDistance = 0f;

	bool isAnimatingCardSize = false;

	private Material cardSizeMaterial;

	private CardGame cardGame;


	private Color superHighlightColor = new Color(7f/255f,255f/255f,204f/255f, 0.40f);
	private Color superNormalColor = new Color(7f/255f,180f/255f,134f/255f, 0.30f);

	private Color highlightColor = new Color(6f/255f,238f/255f,191f/255f, 0.30f);
	private Color normalColor = new Color(150f/255f,150f/255f,150f/255f, 0.30f);

	void Update () {

		UpdateCardSize();

	}

	/// <summary>
	/// On the quad route this is a new instance that OnDestroy destroys. On the mesh route it is
	/// the suitMaterials entry itself.
	/// </summary>
	Material ourMaterial;

	/// <summary>
	/// The suit picks the material and the value picks the atlas cell. Example on the quad route:
	/// value 7 gives row 1 and column 2, so the offset is (0.4, 0.333).
	/// </summary>
	public void SetCard(Card.Suit suit, Card.Value value, CardGame _cardGame){

		if (cardMeshFilter == null){
			ourMaterial = new Material(suitMaterials[(int)suit]);
			cardMeshRenderer.sharedMaterials = new Material[3]{ourMaterial,ourMaterial,ourMaterial}; // Copy index 1 so that i can alter the reference to it
			int v = (int)value;
			// v / 5 is integer division done before the float conversion, so row is a whole number
			// from 0 upward.
			float row = v / 5;
			float column = v % 5;
			Vector2 offset = new Vector2(column*0.2f, (2-row) * 0.33333334f);
			Vector2 scale = new Vector2(0.19f,0.32f);
			cardMeshRenderer.materials[1].mainTextureOffset = offset;
			cardMeshRenderer.materials[1].mainTextureScale = scale;

			// Set the whole thing right ways up
			cardMeshRenderer.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0,0,0));
		} else {
			ourMaterial = suitMaterials[(int)suit];
			cardMeshRenderer.material = ourMaterial;
			ourMaterial.SetTextureScale("_MainTex", new Vector2(1f,1f));

			int index = (int)value;
			// Example: index 7 gives uIndex 2 and vIndex 0.666, so every UV shifts by (0.4,
			// 0.666). Index 0–4 keeps v at 0.
			float uIndex = index % 5f;
			float vIndex = 0;
			if(index > 4){
				vIndex = (index < 10) ? 0.666f : 0.333f;
			}
			float xDelta = uIndex*0.2f;
			Vector2 texOffset = new Vector2(xDelta,vIndex);

			Mesh mesh = cardMeshFilter.mesh;
			Vector2[] uvs = mesh.uv;
			// Only the first 44 UV entries are shifted, and the offset is added to whatever the
			// mesh already holds.
			for (int i = 0; i < 44; i++)
			{
				uvs[i].x += texOffset.x;
				uvs[i].y += texOffset.y;
			}
			cardMeshFilter.mesh.uv = uvs;
		}

		// Highlight indicator
		if (SuperHighlightMode){
			overlaySelected.gameObject.SetActive(true);
		}
		else {
			overlaySelected.gameObject.SetActive(false);
		}

		// Caches slot 1 so the size blend animations write to the same material that Highlight
		// recolours.
		if (cardMeshFilter == null){
			cardSizeMaterial = cardMeshRenderer.materials[1];
		}

		this.cardGame = _cardGame;

		UpdateCardSize();
	}

	/// <summary>
	/// In super mode both colours are rebuilt from the super tints with alpha t. Otherwise only the
	/// alpha of the current colours changes. Only normalColor is applied here; highlightColor takes
	/// effect on the next Highlight.
	/// </summary>
	public void SetTransparency(float t){
		if (SuperHighlightMode){
			normalColor = new Color(superNormalColor.r,superNormalColor.g,superNormalColor.b, t);
			highlightColor = new Color(superHighlightColor.r,superHighlightColor.g,superHighlightColor.b, t);

			if (cardMeshFilter == null){

			cardMeshRenderer.materials[1].SetColor("_Color", normalColor);
			} else {
				ourMaterial.SetColor("_Color", normalColor);
			}
			overlaySelected.gameObject.SetActive(true);
		}
		else {
			normalColor = new Color(normalColor.r,normalColor.g,normalColor.b, t);
			highlightColor = new Color(highlightColor.r,highlightColor.g,highlightColor.b, t);


			if (cardMeshFilter == null){

				cardMeshRenderer.materials[1].SetColor("_Color", normalColor);
			}else {
				ourMaterial.SetColor("_Color", normalColor);
			}
		}
	}

	/// <summary>
	/// Only the quad route reacts. In super mode the fixed super tint is used, so alpha set by
	/// SetTransparency is ignored.
	/// </summary>
	public void Highlight(){
		if (cardMeshFilter != null){
			return;
		}

		if (SuperHighlightMode){
			cardMeshRenderer.materials[1].SetColor("_Color", superHighlightColor);
		}
		else {
			cardMeshRenderer.materials[1].SetColor("_Color", highlightColor);
		}
		overlaySelected.gameObject.SetActive(true);
	}

	public void RemoveHighlight(){

		if (cardMeshFilter != null){
			return;
		}

		// In super mode the selected overlay stays on even when the highlight is removed.
		if (SuperHighlightMode){
			cardMeshRenderer.materials[1].SetColor("_Color", superNormalColor);
			overlaySelected.gameObject.SetActive(true);
		}
		else {
			cardMeshRenderer.materials[1].SetColor("_Color", normalColor);
			overlaySelected.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Skips while a blend coroutine runs. Example with transitionDist 0.2: if the last set
	/// distance was 1.0, a reading of 1.15 changes nothing and 1.25 animates.
	/// </summary>
	private void UpdateCardSize(){
		if (isAnimatingCardSize){
			return;
		}

		Card.CardSize newSize = cardGame.desiredSize;
		float distFromCam = cardGame.lastSizeDistance;

		if (newSize != currentSize){
			if (!initialSizeSet){
				// Set the initial size immediately
				SetCardSizeImmediate(newSize);
				currentSize = newSize;
				lastSetDistance = distFromCam;
				initialSizeSet = true;
			}else {

				// Check we are beyond a threshold of the last animation distance
				if (Mathf.Abs(distFromCam-lastSetDistance) > transitionDist){
					lastSetDistance = distFromCam;
					desiredSize = newSize;
					AnimateCardSizeTransition();
				}
			}
		}
	}

	/// <summary>
	/// Approaches end exponentially. At 60 fps each frame closes about 3.3% of the gap, so going
	/// from 0 to 1 takes roughly 136 frames before it snaps to end.
	/// </summary>
	IEnumerator LerpShaderValue(float start, float end, string property){

		isAnimatingCardSize = true;
		float speed = 2.0f;

		float cur = start;
		while (Mathf.Abs(cur - end) > 0.01f){

			cardSizeMaterial.SetFloat(property, cur);
			cur = Mathf.Lerp(cur, end, Time.deltaTime * speed);
			yield return new WaitForEndOfFrame();
		}
		cardSizeMaterial.SetFloat(property, end);

		isAnimatingCardSize = false;
	}

	/// <summary>
	/// CLOSE is (0,0), MID is (1,0) and FAR is (1,1) for the first and second blend values.
	/// </summary>
	private void SetCardSizeImmediate(Card.CardSize size){

		if (cardMeshFilter != null){
			return;
		}

		switch(size){
			case Card.CardSize.CLOSE:
				cardSizeMaterial.SetFloat("_FirstBlendValue", 0f);
				cardSizeMaterial.SetFloat("_SecondBlendValue", 0f);
				break;
			case Card.CardSize.MID:
			cardSizeMaterial.SetFloat("_FirstBlendValue", 1f);
			cardSizeMaterial.SetFloat("_SecondBlendValue", 0f);
				break;
			case Card.CardSize.FAR:
			cardSizeMaterial.SetFloat("_FirstBlendValue", 1f);
			cardSizeMaterial.SetFloat("_SecondBlendValue", 1f);
				break;
		}
	}

	/// <summary>
	/// Neighbouring sizes animate a single blend value. CLOSE↔FAR jumps straight there. currentSize
	/// is updated at once, while isAnimatingCardSize holds off further changes until the lerp ends.
	/// </summary>
	private void AnimateCardSizeTransition(){
		if (cardMeshFilter != null){
			return;
		}
		switch(currentSize){
			case Card.CardSize.CLOSE:
				if (desiredSize == Card.CardSize.MID){
					StartCoroutine(LerpShaderValue(0f,1f,"_FirstBlendValue"));
				} else {
					SetCardSizeImmediate(desiredSize);
				}
				break;
			case Card.CardSize.MID:
				if (desiredSize == Card.CardSize.CLOSE){
					StartCoroutine(LerpShaderValue(1f,0f,"_FirstBlendValue"));
				} else {
					StartCoroutine(LerpShaderValue(0f,1f,"_SecondBlendValue"));
				}
				break;
			case Card.CardSize.FAR:
				if (desiredSize == Card.CardSize.MID){
					StartCoroutine(LerpShaderValue(1f,0f,"_SecondBlendValue"));
				} else {
					SetCardSizeImmediate(desiredSize);
				}
				break;
		}
		currentSize = desiredSize;
	}

	void OnDestroy(){

		if (cardMeshFilter == null){
			Destroy(ourMaterial);
		}
	}
}
