/*
 * Trigger hits on this side-view copy recycle the parent Bullet.
 */
using UnityEngine;

public class BulletChild : MonoBehaviour {

	public Bullet bulletParent;

	void OnTriggerEnter(Collider other){
		Debug.Log(gameObject.name+"   "+other);
		bulletParent.Kill();
	}

}
