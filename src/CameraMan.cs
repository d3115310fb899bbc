/*
 * Moves the camera along +x at game.speed units per second, only while SetScroll has switched
 * scrolling on.
 */
using UnityEngine;

public class CameraMan : MonoBehaviour {

	public Game game;

	private bool scrolling = false;
	private float cameraXOffset = 2;
	public Transform playerTransform;
	private float speed;

	public Renderer topviewBackgroundRenderer;
	public Renderer sideviewBackgroundRenderer;
	public Material backgroundAMaterial;
	public Material backgroundBMaterial;
	private float backgroundXScroll = 0;


	void Start () {}
	
	void Update () {
		if (scrolling) {
			// Scaled by frame time, so at speed 5 one second of frames moves 5 units.
			transform.position += Vector3.right * Time.deltaTime * game.speed;
		}
	}

	public void SetScroll(bool b){
		scrolling = b;
	}
}
