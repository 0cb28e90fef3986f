/*
 * Drives the turning page of a book: the front material shows one BookCamera's texture and the
 * back material shows a second camera's. A PageInput placed on the back is moved under the back
 * camera, while its collider is moved under this page. RemoveBackPage moves both back to the book
 * and hides the page. The flip direction stored when a flip starts is passed to the Book when
 * OnPageFlip is called.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The page that turns: front shows renderCamera's texture, back shows backRenderCamera's texture.
/// </summary>
public class CenterPageInstance : PageInstance {

	public PageCurl curler;
	public Renderer backPageMesh;
	public int backPageMaterialIndex;

	BookCamera backRenderCamera;

	bool lastFlipDirection;
	PageInput currentBackPage;

	void Awake() {

	}

	void Start () {
	}

	void Update () {
	}

	public override void Deactivate() {
		RemovePage();
		RemoveBackPage();
		pageMesh.enabled = false;
		backPageMesh.enabled = false;
	}

	public override void Setup(Book b, BookCamera bc, BookCamera bc2 = null) {
		book = b;
		renderCamera = bc;
		// bc2 must be passed even though it has a default, because its texture is bound straight
		// away.
		backRenderCamera = bc2;
		pageMesh.materials[materialIndex].mainTexture = bc.GetTexture();
		backPageMesh.materials[backPageMaterialIndex].mainTexture = bc2.GetTexture();
		// Both meshes stay hidden until SetBackPage is called.
		pageMesh.gameObject.SetActive(false);
		backPageMesh.gameObject.SetActive(false);
	}

	public override void SetBackPage(PageInput pi) {
		RemoveBackPage();
		currentBackPage = pi;
		pageMesh.gameObject.SetActive(true);
		backPageMesh.gameObject.SetActive(true);
		backPageMesh.enabled = true;
		// A null page shows the left blank overlay on the back camera instead.
		if (pi == null) {
			backRenderCamera.SetBlank(true, true);
			return;
		}
		backRenderCamera.SetBlank(false);
		pi.gameObject.SetActive(true);
		pi.transform.parent = backRenderCamera.transform;
		pi.transform.localPosition = new Vector3(-0.4f, 0f, 0.4f);
		pi.transform.localRotation = Quaternion.identity;
		pi.colliderObject.transform.parent = transform;
		// Rendering straight away puts the new page into the back texture without waiting for the
		// next frame.
		backRenderCamera.GetCamera().Render();
		backPageMesh.enabled = true;
	}

	public override void RemoveBackPage() {
		if (currentBackPage != null) {
			currentBackPage.gameObject.SetActive(false);
			// The collider goes back under its page before the page moves under the book, which
			// reverses the moves made in SetBackPage.
			currentBackPage.colliderObject.transform.parent = currentBackPage.gameObject.transform;
			currentBackPage.gameObject.transform.parent = book.transform;
			currentBackPage = null;
		}
	}

	public override void TransferBackPage(PageInstance source) {
		PageInput pi = source.GetPage();
		// The page is removed from the source first, then set as this page's back.
		source.RemovePage();
		SetBackPage(pi);
	}

	public override void ResetPage(bool front = true) {
	}

	public override PageInput GetBackPage() {
		return currentBackPage;
	}

	public override void FlipForward() {
		StartCoroutine(FlipCo(false));
	}

	public override void FlipBackward() {
		StartCoroutine(FlipCo(true));
	}

	IEnumerator FlipCo(bool back) {
		// Only the direction is stored here, and OnPageFlip later reports it to the Book.
		lastFlipDirection = back;
		yield return new WaitForSeconds(0.5f);
	}

	public void OnPageFlip() {
		book.PageFlipCompleted(lastFlipDirection);
	}
}
