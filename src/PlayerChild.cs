/*
 * Forwards the side body's physics events to the Player given by SetParent. Every collision and
 * layer-14 trigger calls ChildIsColliding, which counts as a side-view hit, and layer-8 triggers
 * become side-view pickups.
 */
using UnityEngine;

public class PlayerChild : MonoBehaviour
{
  public bool colliding = false;

  private Player playerParent;

	void Update ()
	{
	
	}
	private void OnCollisionEnter(Collision collision)
	{
    playerParent.ChildIsColliding(true);
	}
	
	private void OnCollisionStay(Collision collision)
	{
    playerParent.ChildIsColliding(false);
	}
	
	private void OnTriggerEnter(Collider collider)
	{
		if (collider.gameObject.layer == 8)
		{
			playerParent.TakeGoodie(false, collider);
		}
		else if (collider.gameObject.layer == 14)
		{
      playerParent.ChildIsColliding(false);
		}
	}

  public void SetParent(Player inPlayerParent)
  {
    playerParent = inPlayerParent;
  }

}
