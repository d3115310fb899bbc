/*
 * Turns layer 9 hits on the side-view copy into side-energy damage.
 */
using UnityEngine;

public class EnemyChild : MonoBehaviour {

	public Enemy enemyParent;

	void OnTriggerEnter(Collider other){
		Debug.Log(other);
		if (other.gameObject.layer == 9) { //bullet
			enemyParent.Kill(false);
		}
	}
}
