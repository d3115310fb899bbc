/*
 * Drives one enemy that exists twice: this top-view body, and childEnemy on the z = 100 side
 * plane. Each copy has its own energy, which hits from layer 9 wear down. Start builds a pool of
 * 30 bullets and schedules Instruct every half second. Launch must then set the level, energy and
 * flags, after which Instruct walks a per-level script of moves and shooting phases indexed by
 * moveCycle. Each step sets a target and a wait in instructCounter, while Update eases the body
 * toward its target relative to the top camera and fires while shootingOn is set. When both
 * energies reach zero, Kill removes the enemy and reports the win to obstacleManager.
 */
using UnityEngine;

public class Enemy : MonoBehaviour {

	const int MAX_BULLETS = 30;

	public Transform topCameraTransform;
	public Material topViewMaterial;
	public Material sideViewMaterial;

	/// <summary>
	/// Current flash colors: Kill sets them and Update fades them back every frame.
	/// </summary>
	private Color enemyTopTint = Color.white;
	private Color enemySideTint = Color.white;

	private bool topActive = false;
	private bool sideActive = false;

	public Transform childEnemy;

	private int energyTop;
	private int energySide;

	public ObstacleManager obstacleManager;


	public ParticleSystem puffParticles;
	public ParticleSystem normalParticleSystem;

	public Transform topPlayerTransform;
	public Transform sidePlayerTransform;

	/// <summary>
	/// Round-robin index into the bullet pool.
	/// </summary>
	private int currentBullet = 0;

	public Color[] randomColors;

	public Sound sound;

	public Renderer endBossTopRenderer;
	public Renderer endBossSideRenderer;

	private Vector3 originParent;
	/// <summary>
	/// Offset from the top camera's (x, -2, z), eased toward targetLocalPosition.
	/// </summary>
	private Vector3 localPosition;
	private Vector3 targetLocalPosition;

	/// <summary>
	/// Starting energy of each view; Launch recomputes it, and level 11 compares the summed
	/// energies against it.
	/// </summary>
	private int fullEnergy = 20;

	public GameObject enemyBulletPrefab;

	public Bullet[] bullet = new Bullet[MAX_BULLETS];
	/// <summary>
	/// Only written while the enemy is inactive, from the Fire button.
	/// </summary>
	[HideInInspector] public bool playerFires = false;

	/// <summary>
	/// Direction handed to bullets; Fire blends it toward targetShootingAngle.
	/// </summary>
	private Vector3 shootingAngle = Vector3.left;
	private Vector3 targetShootingAngle;
	private float shootSpeed = 0.7f;

	private float cycleInterval;
	/// <summary>
	/// Seconds until the next shot: Launch sets 4 and each Fire sets 0.2.
	/// </summary>
	private float nextShotCounter;

	/// <summary>
	/// Rate of the position ease in Update; levels 10 and 11 raise it to 2, and Launch resets it to
	/// 1.
	/// </summary>
	private float moveSpeed = 1;
	private float shotAngle;

	void Start () {
		// Moving the side copy up to this object's parent stops it from inheriting this body's
		// motion; Update places it explicitly instead.
		childEnemy.parent = transform.parent;
		renderer.material = topViewMaterial;
		childEnemy.renderer.material = sideViewMaterial;

		// The materials themselves are tinted, so every renderer using them shows the same tint.
		topViewMaterial.color = enemyTopTint;
		sideViewMaterial.color = enemySideTint;
		
		for (int i=0;i<MAX_BULLETS;i++){
			GameObject go = Instantiate(enemyBulletPrefab) as GameObject;
			bullet[i] = go.GetComponent<Bullet>();
			// This enemy's own transforms fill the player slots, so pooled bullets spawn from the
			// enemy's body and side copy.
			bullet[i].Init(topCameraTransform, transform, childEnemy, i);
			bullet[i].MakeEnemyBullet();
		}
		
		randomColors = new Color[]{Color.red, Color.blue, Color.cyan, Color.green};

		// The first call comes one second after Start, then one every 0.5 s; every wait in the
		// scripts is counted in these ticks.
		InvokeRepeating ("Instruct",1,0.5f);
	}
	
	/// <summary>
	/// Script state: instructCounter below zero means the current step is still waiting, and
	/// moveCycle is the next step to run.
	/// </summary>
	private int level;
	private int moveCycle;
	private int instructCounter;
	private bool shootingOn;
	private bool aimAtPlayer;
	private bool endBoss;

	public void Update () {
		if (topActive || sideActive) {
			// The enemy rides with the top camera; the base height -2 plus the local offset gives
			// its world y.
			transform.position = new Vector3(topCameraTransform.position.x, -2, topCameraTransform.position.z) + localPosition;
			childEnemy.position = new Vector3(transform.position.x, transform.position.y, 100);

			// Exponential ease: each frame covers dt × moveSpeed of the remaining gap. At 50 fps
			// with moveSpeed 1 that is 2 percent per frame, so Launch's offset of 200 along x
			// shrinks to about 73 after one second.
			localPosition = (1 - Time.deltaTime * moveSpeed) * localPosition  + Time.deltaTime * moveSpeed * targetLocalPosition;

			if (topCameraTransform.position.x - transform.position.x > 10)
				active = false;

			if (!endBoss) {
				// Hit flashes fade toward white at rate 10; the end boss instead fades toward
				// black at rate 7 on its own renderers.
				enemyTopTint = (1 - Time.deltaTime * 10) * enemyTopTint  +  Time.deltaTime * 10 * (Color.white);
				enemySideTint = (1 - Time.deltaTime * 10) * enemySideTint  +  Time.deltaTime * 10 * (Color.white);
				
				topViewMaterial.color = enemyTopTint;
				sideViewMaterial.color = enemySideTint;
			} 
			else {
				enemyTopTint = (1 - Time.deltaTime * 7) * enemyTopTint  +  Time.deltaTime * 7 * (Color.black);
				enemySideTint = (1 - Time.deltaTime * 7) * enemySideTint  +  Time.deltaTime * 7 * (Color.black);
				
				endBossTopRenderer.material.color = enemyTopTint;
				endBossSideRenderer.material.color = enemySideTint;
			}

			// The counter keeps running down between shooting steps, so the first shot of a new
			// step comes at once; after that shots come every 0.2 s.
			nextShotCounter -= Time.deltaTime;
			if (nextShotCounter<0 && shootingOn) {
				Fire ();
			}
		}
		else {
			// While no enemy is active, the Fire button state is tracked in playerFires.
			if  (Input.GetButtonDown("Fire")) {
				playerFires = true;
			}
			else if  (Input.GetButtonUp("Fire")) {
				playerFires = false;
			}
		}
	}

	/// <summary>
	/// Runs one script tick. A step's helper sets instructCounter to -time, and the increment at
	/// the end makes it -time + 1, so the next step runs exactly time ticks later. Example: time 4
	/// gives -3, -2, -1, 0, and the next step runs four ticks (2 s) on.
	/// </summary>
	private void Instruct () {
		if (topActive || sideActive) {	
			
			if (instructCounter >= 0) {
				// Shooting flags last only one step; each shooting step sets them again.
				shootingOn = false;
				aimAtPlayer = false;

				// A level outside 0–11, or a moveCycle that no case lists, runs nothing, so the
				// enemy holds its target and does not shoot.
				switch (level) {
				case 0:
					switch (moveCycle) {
					case 0: 
						// Random.Range with ints excludes the upper bound, so these random cells
						// run from 1 to 7.
						TargetGridPosition(8,Random.Range(1,8),Random.Range(1,8), 4);
						break;
					case 1: 
						ShootAt(-Vector3.right, 1, true);
						break;
					case 2: 
						TargetGridPosition(6,Random.Range(1,8),Random.Range(1,8), 4);
						break;
					case 3: 
						ShootAt(-Vector3.right, 1, true);
						break;
					case 4: Loop(); 
						break;
					}
					break;
				case 1:
					switch (moveCycle) {
					case 0: 
						TargetGridPosition(8,Random.Range(1,8),Random.Range(1,8), 3);
						break;
					case 1: 
						ShootAtPlayer (3);
						break;
					case 2: 
						TargetGridPosition(1,Random.Range(1,8),Random.Range(1,8), 3);
						break;
					case 3: 
						ShootAtPlayer (3);
						break;
					case 4: Loop(); 
						break;
					}
					break;
				case 2:
					switch (moveCycle) {
					case 0: 
						TargetGridPosition(1,8,1, 4);
						break;
					case 1: 
						ShootAtPlayer (3);
						break;
					case 2: 
						TargetGridPosition(4,4,4, 4);
						break;
					case 3: 
						ShootAtPlayer (3);
						break;
					case 4: 
						TargetGridPosition(8,1,8, 4);
						break;
					case 5: 
						ShootAtPlayer (3);
						break;
					case 6: 
						TargetGridPosition(4,4,4, 4);
						break;
					case 7: 
						ShootAtPlayer (3);
						break;
					case 8: Loop(); 
						break;
					}
					break;
				case 3:
					switch (moveCycle) {
					case 0: 
						TargetGridPosition(0,1,8, 4);
						// The two-argument ShootAt leaves the counter and moveCycle alone, so the
						// enemy shoots while moving to the cell set just before.
						ShootAt (-Vector3.right, false);
						break;
					case 1: 
						TargetGridPosition(9,1,8, 4);
						ShootAt (Vector3.back, false);
						break;
					case 2: 
						TargetGridPosition(0,8,1, 4);
						ShootAt (-Vector3.right, false);
						break;
					case 3: 
						TargetGridPosition(9,8,1, 4);
						ShootAt (Vector3.down, false);
						break;
					case 4: Loop(); 
						break;
					}
					break;
				case 4:
					switch (moveCycle) {
					case 0: 
						TargetGridPosition(0,1,8, 3);
						ShootAt (-Vector3.right, false);
						break;
					case 1: 
						TargetGridPosition(9,1,8, 3);
						// Directions are not normalized; (1,1,1) gives bullets a speed of about
						// 34.6.
						ShootAt (new Vector3(1,1,1), false);
						break;
					case 2: 
						TargetGridPosition(0,8,1, 3);
						ShootAt (-Vector3.right, false);
						break;
					case 3: 
						TargetGridPosition(9,8,1, 3);
						ShootAt (Vector3.down, false);
						break;
					case 4: Loop(); 
						break;
					}
					break;
				case 5:
					switch (moveCycle) {
					case 0: 
						TargetGridPosition(2,2,7, 1);
						break;
					case 1: 
						ShootAtPlayer (2);
						break;
					case 2: 
						ShootAtPlayer (2);
						break;
					case 3: 
						TargetGridPosition(7,7,2, 1);
						break;
					case 4: 
						ShootAtPlayer (2);
						break;
					case 5: 
						ShootAtPlayer (2);
						break;
					case 6: Loop(); 
						break;
					}
					break;
				case 6:
					switch (moveCycle) {
					case 0: 
						TargetGridPosition(8,2,7, 4);
						ShootAt (-Vector3.right, false);
						break;
					case 1: 
						TargetGridPosition(4,Random.Range(1,8),Random.Range(1,8), 4);
						break;
					case 2: 
						TargetGridPosition(8,2,7, 2);
						ShootAt (-Vector3.right, false);
						break;
					case 3: 
						TargetGridPosition(8,7,2, 4);
						ShootAt (-Vector3.right, false);
						break;
					case 4: 
						TargetGridPosition(4,Random.Range(1,8),Random.Range(1,8), 4);
						break;
					case 5: 
						TargetGridPosition(8,7,2, 2);
						ShootAt (-Vector3.right, false);
						break;
					case 6: Loop(); 
						break;
					}
					break;
				case 7:
					switch (moveCycle) {
					case 0: 
						TargetGridPosition(4,Random.Range(1,8),Random.Range(1,8), 4);
						break;
					case 1: 
						ShootAtPlayer (2);
						break;
					case 2: 
						ShootAtPlayer (2);
						break;
					case 3: 
						Loop(); 
						break;
					}
					break;
				case 8:
					switch (moveCycle) {
					case 0: 
						TargetGridPosition(6,2,2, 1);
						break;
					case 1: 
						ShootAtPlayer (1);
						break;
					case 2: 
						TargetGridPosition(6,8,8, 1);
						break;
					case 3: 
						ShootAtPlayer (1);
						break;
					case 4: Loop(); 
						break;
					}
					break;
				case 9:
					switch (moveCycle) {
					case 0: 
						TargetGridPosition(4,2,2, 1);
						break;
					case 1: 
						ShootAtPlayer (1);
						break;
					case 2: 
						TargetGridPosition(4,8,8, 1);
						break;
					case 3: 
						ShootAtPlayer (1);
						break;
					case 4: Loop(); 
						break;
					}
					break;
				case 10:
					// Set again on every tick; Launch returns it to 1.
					moveSpeed = 2;
					switch (moveCycle) {
					case 0: 
						TargetGridPosition(7,Random.Range(1,8),Random.Range(1,8), 1);
						break;
					case 1: 
						ShootAt (-Vector3.right, 2, false);
						break;
					case 2: 
						TargetGridPosition(4,Random.Range(1,8),Random.Range(1,8), 1);
						break;
					case 3: 
						ShootAt (-Vector3.right, 2, false);
						break;
					case 4: 
						TargetGridPosition(7,Random.Range(1,8),Random.Range(1,8), 1);
						break;
					case 5: 
						ShootAt (-Vector3.right, 2, false);
						break;
					case 6: 
						TargetGridPosition(4,Random.Range(1,8),Random.Range(1,8), 1);
						break;
					case 7: 
						ShootAtPlayer (1);
						break;
					case 8: 
						Loop(); 
						break;
					}
					break;

				case 11:
					// Three phases by combined energy, which starts at 2 × fullEnergy: above two
					// thirds, above one third, and the rest. With fullEnergy 20 the limits are
					// 26.7 and 13.3. moveCycle is not reset when the phase changes, so the new
					// script carries on at the same index.
					if (energySide + energyTop > fullEnergy * 2 * 2  / 3f) {
						switch (moveCycle) {
						case 0: 
							TargetGridPosition(0,1,8, 3);
							ShootAt (-Vector3.right, false);
							break;
						case 1: 
							TargetGridPosition(9,1,8, 5);
							ShootAt (new Vector3(-1,1,1), false);
							break;
						case 2: 
							TargetGridPosition(0,8,1, 3);
							ShootAt (-Vector3.right, false);
							break;
						case 3: 
							TargetGridPosition(9,8,1, 5);
							ShootAt (Vector3.down, false);
							break;
						case 4: Loop(); 
							break;
						}
					}
					else if (energySide + energyTop > fullEnergy * 2  / 3f) {
						switch (moveCycle) {
						case 0: 
							TargetGridPosition(2,Random.Range(1,8),Random.Range(1,8), 2);
							break;
						case 1: 
							ShootAtPlayer (1);
							break;
						case 2: 
							ShootAtPlayer (1);
							break;
						case 3: 
							ShootAtPlayer (1);
							break;
						case 4: 
							TargetGridPosition(9,Random.Range(1,8),Random.Range(1,8), 2);
							break;
						case 5: 
							ShootAtPlayer (1);
							break;
						case 6: 
							ShootAtPlayer (1);
							break;
						case 7: 
							ShootAtPlayer (1);
							break;
						case 8: Loop(); 
							break;
						}
					} else {
						moveSpeed = 2;
						switch (moveCycle) {
						case 0: 
							TargetGridPosition(2,Random.Range(1,8),Random.Range(1,8), 2);
							break;
						case 1: 
							ShootAtPlayer (1);
							break;
						case 2: 
							ShootAtPlayer (1);
							break;
						case 3: 
							ShootAtPlayer (1);
							break;
						case 4: 
							TargetGridPosition(9,Random.Range(1,8),Random.Range(1,8), 2);
							break;
						case 5: 
							ShootAtPlayer (1);
							break;
						case 6: 
							ShootAtPlayer (1);
							break;
						case 7: 
							ShootAtPlayer (1);
							break;
						case 8: Loop(); 
							break;
						}
					}
					break;
				}
			}
			
			instructCounter++;
		}
	}

	/// <summary>
	/// Restarts the script at step 0 and runs that step in the same tick; step 0 of every script
	/// must not be Loop itself, or this recursion never ends.
	/// </summary>
	private void Loop(){
		instructCounter = 0;
		moveCycle = 0;
		Instruct ();
		// The calling tick counts itself once more, so the restarted step keeps its full time.
		instructCounter--;
	}


	/// <summary>
	/// Works like TargetGridPosition but takes the local offset as given.
	/// </summary>
	private void NewPosition (Vector3 pos, int time) {
		targetLocalPosition = pos;
		instructCounter = -time;
		moveCycle++;
	}

	/// <summary>
	/// Maps grid cells to local offsets in steps of 1.6. x and z from 0 to 9 give -7.2 to 7.2; y
	/// from 1 to 8 gives -3.6 to 7.6, which with the base height -2 is -5.6 to 5.6 in world y.
	/// </summary>
	private void TargetGridPosition (float x, float y, float z, int time) {
		x = x * 1.6f - 7.2f;
		y = y * 1.6f - 5.2f;
		z = z * 1.6f - 7.2f;
		targetLocalPosition = new Vector3 (x, y, z);
		instructCounter = -time;
		moveCycle++;
	}

	private void ShootAtPlayer (int time) {
		// The aim is sampled once per step, from the top-view x–z plane and the side-view x–y
		// plane; both use the top player's x.
		Vector2 botShootingAngleTop = new Vector2(topPlayerTransform.position.x - transform.position.x, topPlayerTransform.position.z - transform.position.z);
		botShootingAngleTop = botShootingAngleTop.normalized;
		Vector2 botShootingAngleSide = new Vector2(topPlayerTransform.position.x - transform.position.x, sidePlayerTransform.position.y - childEnemy.position.y);
		botShootingAngleSide = botShootingAngleSide.normalized;
		
		// x is shifted by 0.4, and the combined vector is not normalized again.
		targetShootingAngle = new Vector3 (botShootingAngleTop.x + 0.4f, botShootingAngleSide.y, botShootingAngleTop.y);
		Debug.Log (targetShootingAngle);

		shootingOn = true;
		instructCounter = -time;
		aimAtPlayer = true;
		moveCycle++;
	}

	/// <summary>
	/// Without instantAim, the bullets turn toward dir gradually through Fire's blend.
	/// </summary>
	private void ShootAt (Vector3 dir, int time, bool instantAim) {
		targetShootingAngle = dir;
		shootingOn = true;
		instructCounter = -time;
		if (instantAim)
			shootingAngle = targetShootingAngle;
		moveCycle++;
	}

	/// <summary>
	/// Adds shooting to a step that a move helper has already started; it neither advances
	/// moveCycle nor sets a wait.
	/// </summary>
	private void ShootAt (Vector3 dir, bool instantAim) {
		targetShootingAngle = dir;
		if (instantAim)
			shootingAngle = targetShootingAngle;
		shootingOn = true;
	}

	/// <summary>
	/// Resets the enemy for a level; starting localPosition at 200 along +x makes it glide in
	/// toward the camera's position.
	/// </summary>
	public void Launch (int level, bool endBoss) {
		this.endBoss = endBoss;
		targetLocalPosition = Vector3.zero;
		localPosition = new Vector3(200,0,0);
		this.level = level;
		moveSpeed = 1;

		// Example: difficulty 2 gives 29, or 87 for the end boss.
		fullEnergy = 15 + Settings.GetDifficulty()*7;
		if (endBoss)
			fullEnergy *= 3;
		Debug.Log("Launch enemy. Full energy: "+fullEnergy);

		energyTop = fullEnergy;
		energySide = fullEnergy;
		nextShotCounter = 4;
		instructCounter = 0;
		moveCycle = 0;
		topActive = true;
		sideActive = true;
		
		// Both base colliders stay on in either mode; for the end boss, the boss renderers'
		// colliders are switched on as well.
		collider.enabled = true;
		childEnemy.collider.enabled = true;
		if (!endBoss) {
			renderer.enabled = true;
			childEnemy.renderer.enabled = true;
			endBossTopRenderer.enabled = false;
			endBossSideRenderer.enabled = false;
			endBossTopRenderer.collider.enabled = false;
			endBossSideRenderer.collider.enabled = false;
		}
		else {
			renderer.enabled = false;
			childEnemy.renderer.enabled = false;
			endBossTopRenderer.enabled = true;
			endBossSideRenderer.enabled = true;
			endBossTopRenderer.collider.enabled = true;
			endBossSideRenderer.collider.enabled = true;
		}
	}

	private void Fire () {
		// Each shot moves 30 percent of the way toward the target, so after five shots about 17
		// percent of the difference remains (0.7^5).
		shootingAngle = 0.7f*shootingAngle + 0.3f*targetShootingAngle;
		// Bullets only show and collide in views that still have energy.
		bullet[currentBullet].Fire(shootingAngle, topActive, sideActive);
		sound.PlayFireEnemy ();
		// Wraps after 30 shots; the oldest bullet is reused even if it is still flying, since Fire
		// repositions it.
		currentBullet = (currentBullet + 1);
		if (currentBullet >= MAX_BULLETS)
			currentBullet = 0;
		nextShotCounter = 0.2f;
	}

	public bool IsActive () {
		return topActive || sideActive;
	}

	void OnTriggerEnter(Collider other){
		if (other.gameObject.layer == 9) { //bullet
			Kill (true);
		}
	}

	/// <summary>
	/// Takes one point of energy from the chosen view; a call for a view that is already inactive
	/// changes no energy.
	/// </summary>
	public void Kill (bool top) {
		if (top && topActive) {
			energyTop--;
			if (!endBoss) {
				// Sets the flash color that Update then fades out.
				enemyTopTint = Color.red;
				topViewMaterial.color = enemyTopTint;
			} else {
				enemyTopTint = Color.white;
				endBossTopRenderer.material.color = enemyTopTint;
			}
			// Energy only drops while the view is active, so it stops at zero and this branch runs
			// once per view.
			if (energyTop == 0) {
				topActive = false;
				puffParticles.transform.position = transform.position;
				puffParticles.Emit(10);
				if (!endBoss) {
					renderer.enabled = false;
					collider.enabled = false;
				} else {
					endBossTopRenderer.enabled = false;
					endBossTopRenderer.collider.enabled = false;
					collider.enabled = false;
				}
				sound.PlayEnemyExplode ();
			}
		}
		else if (!top && sideActive) {
			energySide--;
			if (!endBoss) {
				enemySideTint = Color.red;
				sideViewMaterial.color = enemySideTint;
			} else {
				enemySideTint = Color.white;
				endBossSideRenderer.material.color = enemySideTint;
			}
			if (energySide == 0) {
				sideActive = false;
				puffParticles.transform.position = childEnemy.position;
				puffParticles.Emit(10);
				if (!endBoss) {
					childEnemy.renderer.enabled = false;
					childEnemy.collider.enabled = false;
				} else {
					endBossSideRenderer.enabled = false;
					endBossSideRenderer.collider.enabled = false;
					childEnemy.collider.enabled = false;
				}
				sound.PlayEnemyExplode ();
			}
		}
		

		// Energy fractions are reported on every call, whichever view was hit.
		obstacleManager.UpdateEnemyEnergy ((float)energyTop/fullEnergy, (float)energySide/fullEnergy, endBoss);

		sound.PlayHurtEnemy();

		// Removed before the win, as the win may launch the next boss (the end boss).
		if (!sideActive && !topActive) {
			RemoveEnemy();
			obstacleManager.WinEnemy();
		}
	}

	/// <summary>
	/// Snaps each axis to the centre of its 1.6 cell, at odd multiples of 0.8: 1.0 gives 0.8, and
	/// 2.0 gives 2.4.
	/// </summary>
	private Vector3 RoundToGrid (Vector3 v) {
		float x = Mathf.Round(v.x/1.6f - 0.5f)*1.6f+0.8f;
		float y = Mathf.Round(v.y/1.6f - 0.5f)*1.6f+0.8f;
		float z = Mathf.Round(v.z/1.6f - 0.5f)*1.6f+0.8f;
		return new Vector3(x,y,z);
	}

	/// <summary>
	/// Parks both copies at x = -50, recycles all 30 bullets and clears both flags, which stops
	/// Instruct and returns Update to reading input.
	/// </summary>
	public void RemoveEnemy () {
		Debug.Log("Remove enemy");
		transform.position = -Vector3.right*50;
		childEnemy.position = transform.position;

		for (int i=0;i<MAX_BULLETS;i++){
			bullet[i].Kill();
		}
		topActive = false;
		sideActive = false;
	}
}
