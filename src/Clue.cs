/*
 * Makes an object a clue the player can look at and select. Awake stores each material's rim color
 * and emission level and then blanks them. LookOn and LookOff act only while the player is
 * standing. They restore or blank the rim color, set the flags Update uses to ease emission up or
 * down, forward to every listed ClueChild and schedule delayed sound coroutines. Select opens the
 * journal at this clue's entry, or only fires an animation trigger for surprise objects.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Audio;

public class Clue : MonoBehaviour, IVisualMessageTarget {

	public string ID;
	public Transform toasterBase;
	public Vector3 toasterOffset = new Vector3(0, 0.25f, 0);
	public Animator highlightAnimator;
	public bool supriseDelight = false;

	Color highlightColor;
	Material mat;
	Material mat2;

	private PlayerController playerController;

	float emissiveMax;
	bool lookedOn;
	bool coolDown;

	public AudioSource audioSource;
    public AudioMixerSnapshot musicNormal;
    
    public AudioMixerSnapshot musicQuiet;

	public System.Collections.Generic.List<ClueChild> clueChildren;

	void Awake(){
		// Renderer.material gives this renderer its own material instance, so the rim and emission
		// changes below touch only this object.
		mat = GetComponent<Renderer>().material;
		if(GetComponent<Renderer>().materials.Length>1){
			mat2 = GetComponent<Renderer>().materials[1];
		}
		if(mat.HasProperty("_RimColor")){
			highlightColor = mat.GetColor("_RimColor");
			mat.SetColor("_RimColor",Color.black);
		}

		if(mat.HasProperty("_EmissionPower")){
			emissiveMax = mat.GetFloat("_EmissionPower");
			if(emissiveMax<=0){emissiveMax = 0.9f;}
			mat.SetFloat("_EmissionPower",0);
		}

		// The second material keeps no values of its own: LookOn gives it the first material's rim
		// color, and Update copies the first material's emission level onto it.
		if(mat2!=null){

			if(mat2.HasProperty("_RimColor")){

				mat2.SetColor("_RimColor",Color.black);
			}

			if(mat2.HasProperty("_EmissionPower")){
				mat2.SetFloat("_EmissionPower",0);
			}

		}

	}

	void Start(){

		playerController = GameObject.FindGameObjectWithTag(Tags.Player).GetComponent<PlayerController>();

		if(toasterBase == null){
			toasterBase = transform;
		}

	}

	void Update(){

		if(lookedOn){

			float newValue = mat.GetFloat("_EmissionPower");

			// Lerp scaled by deltaTime eases emission toward emissiveMax without quite reaching
			// it; at 60 fps, starting from 0 toward 0.9, the first frame gives about 0.015.
			newValue = Mathf.Lerp(newValue,emissiveMax,Time.deltaTime*1f);

			mat.SetFloat("_EmissionPower",newValue);

			if(mat2!=null && mat2.HasProperty("_EmissionPower")){
				mat2.SetFloat("_EmissionPower",newValue);
			}
		}else if(coolDown){
			float newValue = mat.GetFloat("_EmissionPower");

			newValue = Mathf.Lerp(newValue,0,Time.deltaTime*2f);

			// Emission fades out at twice the rate, snaps to zero below 0.01 and clears coolDown,
			// so Update then stops touching the materials.
			if(newValue<0.01f){
				newValue=0;
				coolDown = false;
			}

			mat.SetFloat("_EmissionPower",newValue);

			if(mat2!=null && mat2.HasProperty("_EmissionPower")){
				mat2.SetFloat("_EmissionPower",newValue);
			}
		}



	}

	public void Select(){
		if (playerController.IsStanding()) {
			if (supriseDelight) {
				if (highlightAnimator != null) {
					highlightAnimator.SetTrigger ("select");
				}
				return;
			}
			// When UnlockedClue returns true the journal opens and the select trigger fires;
			// otherwise the journal still opens at the same clue, but without the trigger.
			if (PlayerData.UnlockedClue (ID)) {
				JournalBook.goToClue = ClueManager.GetClue (ID);
				playerController.GetComponent<PlayerBookController> ().ShowJournal ();

				if (highlightAnimator != null) {
					highlightAnimator.SetTrigger ("select");
				}

			} else {
				JournalBook.goToClue = ClueManager.GetClue (ID);
				playerController.GetComponent<PlayerBookController> ().ShowJournal ();
			}
		}
	}

	public void LookOn(){
		if (playerController.IsStanding ()) {
			InputHandler.Instance.SetCursor (InputHandler.CursorType.Clue);

			if (mat.HasProperty ("_RimColor")) {
				mat.SetColor ("_RimColor", highlightColor);
			}

			if (highlightAnimator != null) {
				highlightAnimator.SetBool ("highlighted", true);
			}

			// lookedOn is set only when the material has the emission property, so Update never
			// reads a property that is absent.
			if (mat.HasProperty ("_EmissionPower")) {
				lookedOn = true;
			}

			if (mat2 != null && mat2.HasProperty ("_RimColor")) {
				mat2.SetColor ("_RimColor", highlightColor);
			}

			foreach (ClueChild child in clueChildren) {
				child.LookOn ();
			}

			if (audioSource != null) {
				// Coroutines started by name can only be stopped by name; cancelling a pending
				// StopSound keeps a quick look away and back from silencing the sound.
				StopCoroutine ("StopSound");
				StartCoroutine ("StartSound", 2f);
			}
		}
	}

	public void LookOff(){
		if (playerController.IsStanding ()) {

			if (mat.HasProperty ("_RimColor")) {
				mat.SetColor ("_RimColor", Color.black);
			}

			if (mat2 != null && mat2.HasProperty ("_RimColor")) {
				mat2.SetColor ("_RimColor", Color.black);
			}

			if (highlightAnimator != null) {
				highlightAnimator.SetBool ("highlighted", false);
			}

			lookedOn = false;

			if (mat.HasProperty ("_EmissionPower")) {
				coolDown = true;
			}

			foreach (ClueChild child in clueChildren) {
				child.LookOff ();
			}

			if (audioSource != null) {
				StopCoroutine ("StartSound");
				StartCoroutine ("StopSound", 4f);
			}
		}
	}

    public IEnumerator StartSound(float time)
    {
        yield return new WaitForSeconds(time);
		// The clip plays only if it is not already playing, and the mixer then moves to the quiet
		// snapshot over three seconds.
		if (audioSource != null && !audioSource.isPlaying) {
			audioSource.Play ();
            musicQuiet.TransitionTo(3f);
		}
        
    }

    public IEnumerator StopSound(float time)
    {
        yield return new WaitForSeconds(time);
        musicNormal.TransitionTo(3f);
        if (audioSource != null && audioSource.isPlaying) {
			audioSource.Stop ();
            musicNormal.TransitionTo(3f);
		}
    }

	public void Deselect()
	{
	}
	
}
