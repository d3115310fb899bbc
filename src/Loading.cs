/*
 * Loads the Main scene additively 0.05 s after Start; once loading ends and 3 s have passed, it
 * fades _Brightness up at a rising rate, and at 1 calls LoadingScreenFinished on the game object's
 * Game and destroys itself.
 */
#define UNITY_4_3

using UnityEngine;

public class Loading : MonoBehaviour {
	private float startTime;
	public Material loadingMaterial;
	/// <summary>
	/// -1 means the fade has not started.
	/// </summary>
	private float fadeToWhite = -1;

	void Start() {
		startTime = Time.time;
		loadingMaterial.SetFloat("_Brightness",0f);
		Invoke("LoadGame", 0.05f);
	}
	
	private void LoadGame() {
		Application.LoadLevelAdditive("Main");
		Shader.WarmupAllShaders();
	}
	
	void Update () {
		if (Application.isLoadingLevel) {
			return;
		}
		
		if (fadeToWhite != -1) {
			fadeToWhite += Time.deltaTime * (0.5f + fadeToWhite*3f);
			loadingMaterial.SetFloat("_Brightness",fadeToWhite);
			Debug.Log(fadeToWhite);
			if (fadeToWhite >= 1f) {
				Game game = GameObject.Find("game").GetComponent<Game>();
				game.LoadingScreenFinished();
							
				loadingMaterial.SetFloat("_Brightness",0f);
				Destroy(this.gameObject);
			}
		}
		else {
			if (Time.time > startTime + 3f) {
				fadeToWhite = 0;
				Debug.Log("loading finished");
			}
		}
	}
}
