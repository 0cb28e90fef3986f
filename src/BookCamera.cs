/*
 * Renders page content into an off-screen texture through the attached camera and switches the
 * page's blank overlays and illustration sprites. Awake creates and binds the texture and adds
 * non-loader cameras to the shared BookCameras list, and OnDestroy takes them out again. Start
 * builds a clue-to-sprite map once for all instances.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BookCamera : MonoBehaviour {

	public GameObject blankPage;
	public GameObject leftBlankPage;
	public Image leftIllustration;
	public Image rightIllustration;
	public List<Sprite> illustrationSprites;
	public List<Sprite> clueIllustrationSprites;
	public bool isLoader;

	/// <summary>
	/// Static, so every BookCamera shares it; the first Start to run fills it from its own
	/// clueIllustrationSprites.
	/// </summary>
	static Dictionary<ClueData, Sprite> clueDic;

	RenderTexture renderTexture;
	Camera renderCamera;

	public static List<GameObject> BookCameras = new List<GameObject>();

	void Awake() {
		renderCamera = GetComponent<Camera>();
		// Loader cameras get a 32x32 texture instead of 1024x1024 and are left out of BookCameras.
		if (!isLoader) {
			renderTexture = new RenderTexture(1024, 1024, 0, RenderTextureFormat.ARGB32);
		} else {
			renderTexture = new RenderTexture(32, 32, 0, RenderTextureFormat.ARGB32);
		}
		renderTexture.Create();
		renderCamera.targetTexture = renderTexture;
		if (!BookCameras.Contains(gameObject) && !isLoader) {
			BookCameras.Add(gameObject);
		}
	}

	void Start () {

		if (clueDic == null) {
			clueDic = new Dictionary<ClueData, Sprite>();
			List<ClueData> clues = ClueManager.GetClues();
			foreach (ClueData nextClue in clues) {
				foreach (Sprite nextSprite in clueIllustrationSprites) {
					// A sprite matches a clue when its asset name equals ClueData.image; the first
					// match wins, and a clue with no matching sprite gets no entry.
					if (nextSprite.name == nextClue.image) {
						clueDic.Add(nextClue, nextSprite);
						break;
					}
				}
			}
		}
	}

	void OnDestroy() {
		if (BookCameras.Contains(gameObject)) {
			BookCameras.Remove(gameObject);
		}
		// The texture was created by this component in Awake, so it is released here.
		Destroy(renderTexture);
	}

	public void SetBlank(bool show, bool isLeft = false) {

		if (show) {
			if (isLeft) {
				leftBlankPage.SetActive(true);
				blankPage.SetActive(false);
			} else {
				blankPage.SetActive(true);
				leftBlankPage.SetActive(false);
			}
		} else {
			blankPage.SetActive(false);
			leftBlankPage.SetActive(false);
		}
	}

	public RenderTexture GetTexture() {
		return renderTexture;
	}

	public Camera GetCamera() {
		return renderCamera;
	}

	public void SetIllustrations(int index) {

		// An index outside the list is moved to the nearest end, e.g. -3 becomes 0, and 9 becomes
		// 4 when there are five sprites.
		index = Mathf.Clamp(index, 0, illustrationSprites.Count - 1);
		leftIllustration.sprite = illustrationSprites[index];
		rightIllustration.sprite = illustrationSprites[index];
	}

	public void SetClueIllustration(ClueData clue) {
		// A clue missing from the map falls back to the first clue sprite.
		Sprite spr = clueIllustrationSprites[0];
		if (clueDic.ContainsKey(clue)) {
			spr = clueDic[clue];
		}
		leftIllustration.sprite = spr;
		rightIllustration.sprite = spr;
	}
}
