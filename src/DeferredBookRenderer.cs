/*
 * While active, it tints the whole view after the camera renders by drawing a screen-covering quad
 * in a colour that SetFadeValue moves between clear and maxFadeColor. Start must run before
 * SetFadeValue or SetActive, since both write to the fade material it creates.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityStandardAssets.ImageEffects;


public class DeferredBookRenderer : PostEffectsBase
{
	public Shader maskShader;
    public Color maxFadeColor;

    Renderer[] bookMeshes;

    Camera activeCamera;

    CommandBuffer activeBuffer;

    Color fadeColor;
    bool isActive = false;

  private Material maskMaterial;
	private Material fadeMaterial;
	// Use this for initialization
	void Awake (){
	
	}

	void Start () {

		maskMaterial = CheckShaderAndCreateMaterial(maskShader, maskMaterial);
		fadeMaterial = new Material(Shader.Find("Oculus/Unlit Transparent Color"));
	}

	public void SetFadeValue (float fadeV) {

		// fadeV 0 gives clear and 1 gives maxFadeColor; 0.5 gives half of each channel, alpha
		// included.
		fadeColor = Color.Lerp(Color.clear, maxFadeColor, fadeV);
		fadeMaterial.color = fadeColor;
	}

    public void SetActive(bool _isActive, GameObject bookRoot)
    {
			if (_isActive != isActive)
			{
				isActive = _isActive;

				// Switching on restarts the tint from clear, so the last fade value is not drawn
				// again.
				if (isActive)
				{
					fadeColor = Color.clear;
					fadeMaterial.color = fadeColor;
				}
			}
	}

  private void OnPostRender()
  {
      if(isActive)
	{
			GL.InvalidateState();

			fadeMaterial.SetPass (0);

			GL.PushMatrix ();
			// LoadOrtho maps the screen to the 0..1 range, so the four vertices below cover the
			// whole view.
			GL.LoadOrtho ();

			GL.Color(fadeMaterial.color);
			GL.Begin(GL.QUADS);

			GL.Vertex3(0, 0, 0);
			GL.Vertex3(0, 1, 0);
			GL.Vertex3(1, 1, 0);
			GL.Vertex3(1, 0, 0);

			GL.End ();

			GL.PopMatrix ();
    	}

	}

}
