/*
 * Moves one pooled projectile that exists twice. This object travels in the top view's x–z plane,
 * and childBullet, moved under the top-view transform, copies its x while moving in y on the z =
 * 100 side plane. Init must run once before either Fire overload, because both read the stored
 * player transforms. A fired bullet then moves every frame until it leaves the play area or
 * touches a trigger, and Kill parks both copies off-screen for reuse.
 */
using UnityEngine;


public class Bullet : MonoBehaviour {
	private Vector3 dir;
	private bool active;
	public Transform childBullet;
	private bool top = true;

	private Transform topViewTransform;
	private Transform playerParentTransform;
	private Transform playerChildTransform;



	public void Init (Transform topViewTransform, Transform playerParentTransform, Transform playerChildTransform, int index) {
		this.topViewTransform = topViewTransform;
		this.playerParentTransform = playerParentTransform;
		this.playerChildTransform = playerChildTransform;

		name = "bullet"+index;
		childBullet.name = "bullet"+index+"B";
		childBullet.parent = topViewTransform;
		// Each pooled bullet is parked at its own height, 1000 plus its index, so idle copies
		// never sit on top of each other.
		transform.position = new Vector3(-2000,1000+index,200);
		childBullet.position = new Vector3(-2000,1000+index,200);
	}

	public void MakeEnemyBullet () {
		// Both copies go to layer 14; Enemy only counts hits from layer 9, so these bullets never
		// damage it.
		gameObject.layer = 14;
		childBullet.gameObject.layer = 14;
	}

	void Update () {
		if (active) {
			rigidbody.MovePosition(rigidbody.position + dir * Time.deltaTime);
			// The side copy reuses the top copy's x so both views stay in step; only the y part of
			// dir moves it, and z stays pinned at 100.
			childBullet.position = new Vector3(transform.position.x, childBullet.position.y + dir.y * Time.deltaTime, 100);
			// The bullet dies once its x is more than 12 from the top-view camera, or once it is
			// outside the ±12 band in both top z and side y. Being out of range in only one view
			// keeps it alive: z = 15 with side y = 3 survives.
			if (transform.position.x > topViewTransform.position.x + 12 || transform.position.x < topViewTransform.position.x - 12
			    || ((transform.position.z > 12 || transform.position.z < -12)
			    && (childBullet.position.y > 12 || childBullet.position.y < -12))) {
				Kill();
			}
		}
	}

	/// <summary>
	/// Fires straight along +x at 40 units per second, and lets only one view register hits, chosen
	/// by top.
	/// </summary>
	public void Fire(bool top){
		this.top = top;
		transform.position = new Vector3(playerParentTransform.position.x, -5, playerParentTransform.position.z);
		childBullet.position = new Vector3(transform.position.x, playerChildTransform.position.y, 100);

		dir = Vector3.right * 40;

		if (top) {
			collider.enabled = true;
			childBullet.collider.enabled = false;
		}
		else {
			collider.enabled = false;
			childBullet.collider.enabled = true;
		}

		active = true;
	}

	/// <summary>
	/// dir is not normalized, so the speed is 20 times its length; top and side each switch one
	/// copy's collider and renderer on their own.
	/// </summary>
	public void Fire(Vector3 dir, bool top, bool side){
		transform.position = new Vector3(playerParentTransform.position.x, -5, playerParentTransform.position.z);
		childBullet.position = new Vector3(transform.position.x, playerChildTransform.position.y, 100);
		
		this.dir = dir * 20;
		collider.enabled = top;
		renderer.enabled = top;
		childBullet.collider.enabled = side;
		childBullet.renderer.enabled = side;

		active = true;
	}

	void OnTriggerEnter(Collider other){
		Kill ();
	}

	/// <summary>
	/// Deactivates the bullet and parks both copies at one point far from the play area; a trigger
	/// hit on either copy ends up here.
	/// </summary>
	public void Kill(){
		active = false;
		transform.position = new Vector3(-200,200,200);
		childBullet.position = transform.position;
	}
}
