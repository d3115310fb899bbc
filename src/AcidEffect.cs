using UnityEngine;

/// <summary>
/// Runs the acid material over the whole camera image as a post effect, so the component only works
/// on a camera.
/// </summary>
public class AcidEffect : MonoBehaviour {
	public Material acidEffect;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnRenderImage(RenderTexture src, RenderTexture dest){
		Graphics.Blit(src,dest,acidEffect);
	}
}
