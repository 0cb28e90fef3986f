/*
 * Gives a child object the same rim color and emission highlight as its parent clue, with no
 * input, sound or standing checks. Awake stores and blanks the values, and LookOn and LookOff,
 * called by Clue for each listed child, set the rim color and the flags. Update then eases
 * emission up or down exactly as Clue does.
 */
using UnityEngine;

public class ClueChild : MonoBehaviour
{

	Color highlightColor;
	Material mat;
	Material mat2;


	float emissiveMax;
	bool lookedOn;
	bool coolDown;

	void Awake(){
		// This is a per-instance material, so this child's highlight changes independently of the
		// parent's.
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
		
		if(mat2!=null){
			
			if(mat2.HasProperty("_RimColor")){
				
				mat2.SetColor("_RimColor",Color.black);
			}
			
			if(mat2.HasProperty("_EmissionPower")){
				mat2.SetFloat("_EmissionPower",0);
			}
			
		}
		
	}
	
	void Update(){
		
		if(lookedOn){
			
			float newValue = mat.GetFloat("_EmissionPower");
			
			newValue = Mathf.Lerp(newValue,emissiveMax,Time.deltaTime*1f);
			
			mat.SetFloat("_EmissionPower",newValue);
			
			if(mat2!=null && mat2.HasProperty("_EmissionPower")){
				mat2.SetFloat("_EmissionPower",newValue);
			}
		}else if(coolDown){
			float newValue = mat.GetFloat("_EmissionPower");
			
			newValue = Mathf.Lerp(newValue,0,Time.deltaTime*2f);
			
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

	public void LookOn(){

		if (mat.HasProperty ("_RimColor")) {
			mat.SetColor ("_RimColor", highlightColor);
		}

		// In Update, lookedOn takes priority over coolDown, so a pending fade-out is overridden
		// even though coolDown is not cleared here.
		if (mat.HasProperty ("_EmissionPower")) {
			lookedOn = true;
		}
		
		if (mat2 != null && mat2.HasProperty ("_RimColor")) {
			mat2.SetColor ("_RimColor", highlightColor);
		}

	}
	
	public void LookOff(){

		if (mat.HasProperty ("_RimColor")) {
			mat.SetColor ("_RimColor", Color.black);
		}
		
		if (mat2 != null && mat2.HasProperty ("_RimColor")) {
			mat2.SetColor ("_RimColor", Color.black);
		}

		lookedOn = false;
		
		// coolDown is raised only when the emission property exists, so that Update fades it back
		// to zero.
		if (mat.HasProperty ("_EmissionPower")) {
			coolDown = true;
		}
	}
	
}
