/*
 * Keeps a pool of six number labels that drift along their local up axis, slow down and park once
 * shown; ShowNumber reuses them in turn, so a seventh call takes over the oldest label even if it
 * is still moving. Start fills the arrays, so ShowNumber must not run before it.
 */
using UnityEngine;

public class plusNumberManager : MonoBehaviour
{
	// Constantes
	private const int PLUS_NUM = 6;

	// Valores predefinidos
	public GameObject plusNumberPrefab;

	// Variables Internas
	private int currentPlusNumber;
	private Transform[] plusNumberTransform = new Transform[PLUS_NUM];
	private TextMesh[] plusNumberText = new TextMesh[PLUS_NUM];
	private float[] plusNumberAnimation = new float[PLUS_NUM];

	// Alocar memória necessária na inicialização
	private void Start()
	{
		for(int i=0;i<PLUS_NUM;i++)
		{
			GameObject tmp = Instantiate(plusNumberPrefab, new Vector3(-200,0,10), Quaternion.identity) as GameObject;
			plusNumberTransform[i] = tmp.transform;
			plusNumberText[i] = tmp.GetComponent<TextMesh>();
			plusNumberAnimation[i] = 0;
		}
	}

	// Lógica da Animação
	private void Update()
	{
		for(int i=0;i<PLUS_NUM;i++)
		{
			if(plusNumberAnimation[i]!=0)
			{
				// Speed decays each frame; at 60 fps it is multiplied by about 0.967, so it falls
				// below 0.1 after roughly 68 frames, near 1.1 seconds.
				plusNumberAnimation[i]*= 1 - (Time.deltaTime*2);
				plusNumberTransform[i].position+= plusNumberTransform[i].up*Time.deltaTime*plusNumberAnimation[i]*20;
				if(plusNumberAnimation[i]<0.1f)
				{
					// Zero marks the slot idle, so Update stops moving it.
					plusNumberAnimation[i]=0;
					plusNumberTransform[i].position = new Vector3(-50,0,10);
				}
			}
		}
	}

	// Mostrar o Número
	public void ShowNumber(Vector3 pos, bool top, int value)
	{
		if(top)
			plusNumberTransform[currentPlusNumber].eulerAngles = new Vector3(90,90,0);
		else
			plusNumberTransform[currentPlusNumber].eulerAngles = Vector3.zero;

		// Adding the int to an empty string turns it into the label text.
		plusNumberText[currentPlusNumber].text = string.Empty+value;
		plusNumberTransform[currentPlusNumber].position = pos;
		plusNumberAnimation[currentPlusNumber] = 1;

		currentPlusNumber++;
		if(currentPlusNumber >= PLUS_NUM) currentPlusNumber = 0;
	}
}
