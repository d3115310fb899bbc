/*
 * Animates two eye materials every frame: each pupil's texture offset eases toward a randomly
 * placed target, and both eyes share a tint drawn from colorPalette.
 */
using UnityEngine;

public class EyeAnimation : MonoBehaviour {

	public Material eye1Material;
	public Material eye2Material;
	
	public Color[] colorPalette;

	private Vector2 target1Vector;
	private Vector2 target2Vector;
	private Vector2 center1Vector;
	private Vector2 center2Vector;

	void Start () {
		center1Vector = new Vector2 (-0.0f, 0.0f);
		center2Vector = new Vector2 (0.0f, 0.0f);
	}
	
	void Update () {
		float speed = 20f;
		float range = 0.2f; //width of box for random
		float centreRange = 0.1f;
		// Held at 1 at most, so a long frame lands on the target instead of overshooting it.
		float blend = Mathf.Clamp01(Time.deltaTime*speed);


		// Covers blend of the remaining gap each frame; at 50 fps, 0.02 × 20 = 0.4, so 40 percent.
		Vector2 vec = (1-blend)*eye1Material.GetTextureOffset("_Pupil")  +  blend*target1Vector;
		// A new target is rolled about five times per second on average, inside a box 0.2 wide and
		// 0.1 tall around the centre, and is eased toward from the next frame.
		if (Random.value<Time.deltaTime*5)
			target1Vector = new Vector2 (Random.value*range-range*0.5f, Random.value*centreRange-centreRange*0.5f) + center1Vector;		
		eye1Material.SetTextureOffset("_Pupil", vec);


		Vector2 vec2 = (1-blend)*eye2Material.GetTextureOffset("_Pupil")  +  blend*target2Vector;
		if (Random.value<Time.deltaTime*5)
			target2Vector = new Vector2 (Random.value*range-range*0.5f, Random.value*centreRange-centreRange*0.5f) + center2Vector;		
		eye2Material.SetTextureOffset("_Pupil", vec2);


		// Both eyes always take the same tint, which changes about seven times per second.
		if (Random.value<Time.deltaTime*7) {
			Color tint = colorPalette[Random.Range(0,colorPalette.Length)];		
			eye1Material.SetColor("_Color", tint);		
			eye2Material.SetColor("_Color", tint);	
		}

	}
}
