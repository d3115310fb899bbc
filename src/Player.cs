/*
 * Controls one player that exists twice: a top-view body on this object and a side-view body on
 * playerChild. Only one of them is steered at a time, and the other is kept in step by copying its
 * x and its z shifted by WORLDS_OFFSET. In the PLAYING state, Update reads input, moves the active
 * body, and handles pausing, timed firing from a bullet pool, tutorial and credit pages,
 * invincibility and regeneration. Contacts on either body go to Hit or TakeGoodie. InitGame resets
 * a run and sets PLAYING; Start only caches components and builds the pool.
 */
using System;
using UnityEngine;

public class Player : MonoBehaviour
{	
	/// <summary>
	/// Half-size of the camera view, copied from game.CAMERA_SIZE in Start; bodies are clamped to
	/// this distance minus playerSize from the view's centre.
	/// </summary>
	private float CAMERA_BORDERS;
	/// <summary>
	/// Distance along z between the top-view body and the side-view body; positions are copied
	/// across with this shift so both stay aligned.
	/// </summary>
	private int WORLDS_OFFSET;
	public enum State
	{
		TITLE_SCREEN = 0,
		STARTING_GAME = 1,
		PLAYING = 2,
		PAUSED = 3,
		GAME_OVER = 4,
		REPLAY = 5,
	}

	public Color[] obstacleColor;
	public Color[] goodieColor;
	public GameObject playerChild;
	public GameObject gameGO;
	public GameObject sideviewObject;
  public GameObject topviewObject;
	public GameObject bulletPrefab;
    
    public PlayerGUI playerGUI;
    public Sound sound;
    public WorldManager worldManager;
    public Shader playerStandardShader;
    public Shader playerBrokenShader;
    public Texture2D playerBrokenTexture;
    public Renderer playerTopRenderer;
    public Renderer playerSideRenderer;
    public ObstacleManager obstacleManager;
    public plusNumberManager plusNumberManager;

    [HideInInspector]
    public int items = 0;
    
    [HideInInspector]
    public int itemsTopView =  0;
    [HideInInspector]
    public int itemsSideView = 0;
	[HideInInspector]
	public State state = State.TITLE_SCREEN;
	[HideInInspector]
	public bool topHealthy = true;
	[HideInInspector]
	public bool sideHealthy = true;

	private Rigidbody playerChildRigidbody;
	private Transform sideviewTransform;
	private Transform topviewTransform;
	/// <summary>
	/// Negative while a broken view is recovering; Hit sets it to -3 - difficulty and Update adds
	/// elapsed time until it reaches 0, which restores both views.
	/// </summary>
	private float regenerate;
	/// <summary>
	/// True while the top-view body on this object is steered, false while playerChild is.
	/// </summary>
	private bool leftScreenActive = true;
	public Renderer sideviewFrameRenderer;
	public Renderer topviewFrameRederer;
	/// <summary>
	/// Fixed pool created in Start and reused round-robin by Fire.
	/// </summary>
	private Bullet[] bullets = new Bullet[20];
	/// <summary>
	/// Seconds of invincibility left after a hit; -1 means not invincible, and the value also
	/// drives the _A fade of both player materials.
	/// </summary>
	private float invincible = -1f;

	public ParticleSystem puffParticleSystem;
	public ParticleSystem normalParticleSystem;
	public Transform puffTransform;

	private PlayerChild playerChildScript;
	private Collider playerChildCollider;

	private Game game;
	private float playerSize = 0.8f;
  private bool childIsColliding = false;

	private Matrix4x4 calibrationMatrix;


	public Material topPlayerMaterial;
	public Material sidePlayerMaterial;

	private float controlSpeed = 150f;
	
	private Vector2 inputVector = new Vector2(0f,0f);
	private Vector2 startTouch;
	private Vector2 lastTouch;
	private bool dragging = false;


	private int currentBullet = 0;
	private bool fireDown = false;
	private float lastFireTime = 0f;

	private bool autoFire = false;

	[HideInInspector] public int level;
	/// <summary>
	/// 0 outside the credits; ShowEndCredits sets it to 1 and each switch press on level 11
	/// advances it.
	/// </summary>
	private int endCredits = 0;

	private int difficulty = 1;

	/// <summary>
	/// -1 means no tutorial; 0 to 4 track which page a switch press moves to.
	/// </summary>
	private int tutorialState = -1;
	
  
  
	void Start()
	{
		// WORLDS_OFFSET and CAMERA_BORDERS are read from Game here, before any movement code uses
		// them.
		game = gameGO.GetComponent<Game>();
		WORLDS_OFFSET = game.WORLDS_OFFSET;
		CAMERA_BORDERS = game.CAMERA_SIZE;

		playerChildRigidbody = playerChild.rigidbody;
    playerChildScript = playerChild.GetComponent<PlayerChild>();
    playerChildScript.SetParent(this);
    playerChildCollider = playerChild.collider;
    // The game starts on the top view, so the side body's collider stays off until toggleSide
    // turns it on.
    playerChildCollider.enabled = false;

		sideviewTransform = sideviewObject.transform;
    topviewTransform = topviewObject.transform;
    
    sideviewFrameRenderer.enabled = false;

    playerGUI.enabled = false;

		//Init bullets Object Pooling

		for (int i=0; i<bullets.Length; i++)
		{
			// Bullets spawn far out of view and are only moved into play when fired.
			GameObject bulletSprite = Instantiate(bulletPrefab, new Vector3(-200, -200, -200), Quaternion.Euler(new Vector3(-90f, 0f, 0f))) as GameObject;
			bullets[i] = bulletSprite.GetComponent<Bullet>();
			bullets[i].transform.parent = gameGO.transform;
			// Each bullet gets both player transforms and its own pool index.
			bullets[i].Init(topviewTransform, transform, playerChild.transform,i);   
		}
	}

	void Update () // Update is called once per frame
	{
		switch(state)
		{
			case State.PLAYING :
				// Space, Switch and Fire all switch views; because this is tested first, a Start
				// press in the same frame is ignored.
				if ( Input.GetKeyDown(KeyCode.Space) || Input.GetButtonDown("Switch") || Input.GetButtonDown("Fire"))
				{
					toggleSide ();

					// With tutorialState 0 the first three presses show pages 1, 2 and 3, and the
					// fourth hides the tutorial and ends it in obstacleManager. Later presses
					// repeat that hide and end.
					if (level == 0)
					{
						if (tutorialState > -1 && tutorialState < 3)
						{
							tutorialState++;
							playerGUI.ShowTutorial(tutorialState);
						}
						else if (tutorialState == 3)
						{
							playerGUI.HideTutorial();
							tutorialState++;
							obstacleManager.EndTutorial();
						}
						else if (tutorialState == 4)
						{
							playerGUI.HideTutorial();
							obstacleManager.EndTutorial();
						}
					}
					else if (level == 11 && endCredits > 0)
					{
						endCredits++;
						if (endCredits >=8)
						{
							Application.LoadLevel("Loading Scene");

						}
						else
						{
							playerGUI.ShowTutorial(3+endCredits);
						}
					}
				}
				else if (Input.GetButtonDown("Start"))
				{
					// Time.timeScale 0 stops physics and timed motion, but Update keeps running,
					// so the PAUSED case below can still read Start and resume.
					Time.timeScale = 0;
					state = State.PAUSED;
					sound.Pause();
					playerGUI.Pause(true);
				}



				if (obstacleManager.enemy.playerFires || autoFire)
				{
					// Fires at most once per SHOOTING_TIME (0.15 s), about six shots a second
					// while firing is on.
					if (Time.time > lastFireTime + SHOOTING_TIME)
					{
						Fire();                 
					}    
				}



				if (leftScreenActive)
				{
					// Damps velocity each frame: at 60 fps the factor is about 1 - 0.167 = 0.83,
					// so the body stops quickly once input ends.
					rigidbody.velocity *= (1.0f - Time.deltaTime*10);

					// The side body is held still while the top view is steered; its position is
					// copied below instead.
					playerChildRigidbody.velocity = Vector3.zero;
					// Horizontal input moves along -z. The 0.01 dead zone only picks the
					// animation, since both branches apply the same formula.
					if (Input.GetAxis("Horizontal") < -0.01f)
					{
						rigidbody.velocity -= Vector3.forward * Time.deltaTime * controlSpeed * Input.GetAxis("Horizontal");
						worldManager.AnimateTopPlayer(true, 1);
					}
					else if (Input.GetAxis("Horizontal") > 0.01)
					{
						rigidbody.velocity -= Vector3.forward * Time.deltaTime * controlSpeed * Input.GetAxis("Horizontal");
						worldManager.AnimateTopPlayer(true, 2);
					}
					else
					{
						worldManager.AnimateTopPlayer(true, 0);
					}

					// Vertical input moves along +x, the same axis as the forward push below.
					if (Input.GetAxis("Vertical") < -0.01)
					{
						rigidbody.velocity += Vector3.right * Time.deltaTime * controlSpeed * Input.GetAxis("Vertical");
					}
					else if (Input.GetAxis("Vertical") > 0.01)
					{
						rigidbody.velocity += Vector3.right * Time.deltaTime * controlSpeed * Input.GetAxis("Vertical");
					}


					rigidbody.velocity -= Vector3.forward * Time.deltaTime * controlSpeed * inputVector.x;
					rigidbody.velocity += Vector3.right * Time.deltaTime * controlSpeed  * inputVector.y;

					// Constant push along +x scaled by game.speed, added every frame on top of the
					// input.
					rigidbody.velocity += Vector3.right * Time.deltaTime * game.speed * 11f;
					
					// Keeps x inside the top camera view: with the camera at x 10 and a border of
					// 5, x stays between 5.8 and 14.2.
					if (rigidbody.position.x < topviewTransform.position.x - CAMERA_BORDERS + playerSize )
					{
						rigidbody.position = new Vector3(topviewTransform.position.x - CAMERA_BORDERS + playerSize ,
							rigidbody.position.y, rigidbody.position.z);
					}
					else if (rigidbody.position.x > topviewTransform.position.x + CAMERA_BORDERS - playerSize)
					{
						rigidbody.position = new Vector3(topviewTransform.position.x + CAMERA_BORDERS - playerSize,
							rigidbody.position.y, rigidbody.position.z);
					}     
					
					// Mirrors the top body onto the side body, giving it the same x, its own y,
					// and z shifted by WORLDS_OFFSET.
					playerChildRigidbody.transform.position = new Vector3(transform.position.x,
					                                                      playerChildRigidbody.position.y,
					                                                      transform.position.z + WORLDS_OFFSET);
				}
				else
				{
					playerChildRigidbody.velocity *= (1.0f - Time.deltaTime*10);
					rigidbody.velocity = Vector3.zero;

					// On the side view, vertical input moves along +y and horizontal input along
					// +x, with the same damping, dead zone and forward push as the top view.
					if (Input.GetAxis("Vertical") > 0.01f)
					{
						playerChildRigidbody.velocity += Vector3.up * Time.deltaTime * controlSpeed * Input.GetAxis("Vertical");
						worldManager.AnimateSidePlayer(true, 1);
					}
					else if (Input.GetAxis("Vertical") < -0.01f)
					{
						playerChildRigidbody.velocity += Vector3.up * Time.deltaTime * controlSpeed * Input.GetAxis("Vertical");
						worldManager.AnimateSidePlayer(true, 2);
					}
					else
					{
						worldManager.AnimateSidePlayer(true, 0);
					}

					if (Input.GetAxis("Horizontal") >  0.01f)
					{
						playerChildRigidbody.velocity += Vector3.right * Time.deltaTime * controlSpeed * Input.GetAxis("Horizontal");
					}
					else if (Input.GetAxis("Horizontal") < -0.01f)
					{
						playerChildRigidbody.velocity += Vector3.right * Time.deltaTime * controlSpeed * Input.GetAxis("Horizontal");
					}

					playerChildRigidbody.velocity += Vector3.up * Time.deltaTime * controlSpeed * inputVector.y;
					playerChildRigidbody.velocity += Vector3.right * Time.deltaTime * controlSpeed * inputVector.x;
					playerChildRigidbody.velocity += Vector3.right * Time.deltaTime * game.speed * 11f;
					
					// The side body is clamped against the top camera's x because both views share
					// the x axis.
					if (playerChildRigidbody.position.x < topviewTransform.position.x - CAMERA_BORDERS + playerSize)
					{
						playerChildRigidbody.position = new Vector3(topviewTransform.position.x - CAMERA_BORDERS + playerSize,
							playerChildRigidbody.position.y, playerChildRigidbody.position.z);
					}
					else if (playerChildRigidbody.position.x > topviewTransform.position.x + CAMERA_BORDERS - playerSize)
					{
						playerChildRigidbody.position = new Vector3(topviewTransform.position.x + CAMERA_BORDERS - playerSize,
							playerChildRigidbody.position.y, playerChildRigidbody.position.z);
					}     
					
					// Mirrors back the other way, subtracting WORLDS_OFFSET from z.
					transform.position = new Vector3(playerChildRigidbody.transform.position.x,
					                                 transform.position.y,
					                                 playerChildRigidbody.position.z - WORLDS_OFFSET);
				}

				// Counts invincibility down from 1 and fades _A with it; at 0 both colliders
				// become solid again and the value returns to -1.
				if (invincible != -1)
				{
					if (invincible > 0)
					{
						invincible -= Time.deltaTime;

						topPlayerMaterial.SetFloat("_A", invincible);
						sidePlayerMaterial.SetFloat("_A", invincible);
					}
					else
					{
						Debug.Log("Invincible end.");
						collider.isTrigger = false;
						playerChild.collider.isTrigger = false;
						topPlayerMaterial.SetFloat("_A", 0);
						sidePlayerMaterial.SetFloat("_A", 0);
						invincible = -1;
					}
				}

				// While regenerate is 0 or more, both views are restored each frame and the alert
				// stops. After a hit it climbs from -3 - difficulty, so with difficulty 1 repair
				// takes about 4 seconds of play.
				if (regenerate >= 0f)
				{
					topHealthy = true;
					sideHealthy = true;
					sidePlayerMaterial.shader = playerStandardShader;
					topPlayerMaterial.shader = playerStandardShader;
					sound.StopAlert();
				}
				else
				{
					regenerate += Time.deltaTime;
				}


				break;
			case State.PAUSED:
				if (Input.GetButtonDown("Start"))
				{
					Time.timeScale = 1;
					state = State.PLAYING;
					sound.Unpause();
					playerGUI.Pause(false);
				}
				break;

		}

		{				
			// Runs in every state, keeping the side body's y and the top body's z inside their
			// camera views, the axes the PLAYING code does not clamp.
			if (playerChildRigidbody.position.y < sideviewTransform.position.y - CAMERA_BORDERS + playerSize)
			{
				playerChildRigidbody.MovePosition(new Vector3(playerChildRigidbody.position.x,
					sideviewTransform.position.y - CAMERA_BORDERS + playerSize,playerChildRigidbody.position.z));
			}
			else if (playerChildRigidbody.position.y > sideviewTransform.position.y + CAMERA_BORDERS - playerSize)
			{
				playerChildRigidbody.MovePosition(new Vector3(playerChildRigidbody.position.x,
					sideviewTransform.position.y + CAMERA_BORDERS - playerSize,playerChildRigidbody.position.z));
			}
			
			if (transform.position.z < topviewTransform.position.z - CAMERA_BORDERS + playerSize)
			{
				rigidbody.MovePosition(new Vector3(rigidbody.position.x,
					rigidbody.position.y, topviewTransform.position.z - CAMERA_BORDERS + playerSize));
			}
			else if (transform.position.z > topviewTransform.position.z + CAMERA_BORDERS - playerSize)
			{
				rigidbody.MovePosition(new Vector3(rigidbody.position.x,
					rigidbody.position.y, topviewTransform.position.z + CAMERA_BORDERS - playerSize));
			}
		}
	}

	private void Fire()
	{
		if (leftScreenActive)
		{
			// Passes which view is active to the bullet; the index then advances and wraps from 20
			// back to 0.
			bullets[currentBullet++].Fire(true);
		}
		else
		{
			bullets[currentBullet++].Fire(false);
		}
	
		sound.PlayFire();


	    

	    if (currentBullet >= bullets.Length)
	        currentBullet = 0;

	    lastFireTime = Time.time;
	}
    
	private void toggleSide()
	{
		// Turns on the collider of the body being taken over and turns off the other, swaps the
		// highlighted frame, and hands over the x speed with the other component zeroed.
		if (leftScreenActive)
		{
			leftScreenActive = false;
			playerChildCollider.enabled = true;
			playerChildCollider.isTrigger = false;
			collider.enabled = false;
			worldManager.AnimateTopPlayer(true,0);
			sideviewFrameRenderer.enabled = true;
			topviewFrameRederer.enabled = false;
			playerChildRigidbody.velocity = new Vector2(rigidbody.velocity.x, 0);
			sound.SwitchRight();
		}
		else
		{
			leftScreenActive = true;
			playerChildCollider.enabled = false;
			collider.enabled = true;
			collider.isTrigger = false;
			worldManager.AnimateSidePlayer(true, 0);
			
			sideviewFrameRenderer.enabled = false;
			topviewFrameRederer.enabled = true;
			rigidbody.velocity = new Vector2(playerChildRigidbody.velocity.x, 0);
			sound.SwitchLeft();
		}
		
		// Any remaining invincibility is cancelled on every switch.
		topPlayerMaterial.SetFloat("_A", 0);
		sidePlayerMaterial.SetFloat("_A", 0);
		invincible = -1;
	}
	
	/// <summary>
	/// Counts only while the top view is active, and OnCollisionStay keeps calling Hit for as long
	/// as contact lasts.
	/// </summary>
	private void OnCollisionEnter(Collision collision)
	{

		if (leftScreenActive )
		{
			Hit(true);
			Debug.Log(collision);
		}
	}
  

	
	private void OnCollisionStay(Collision collision)
	{
		if (leftScreenActive )
		{
			Hit(true);
		}
	}
	
	private void OnTriggerEnter(Collider collider)
	{
		// Layer 8 objects are taken as pickups and layer 14 objects as hits on the top view.
		if (collider.gameObject.layer == 8)
		{
			TakeGoodie(true, collider);
		}
		else if (collider.gameObject.layer == 14)
		{
			Hit(true);
		}
	}


  /// <summary>
  /// Called by PlayerChild for side-view contacts; every call counts as a side-view hit, whatever
  /// the flag.
  /// </summary>
  public void ChildIsColliding(bool colliding)
  {
    childIsColliding = colliding;    
    Hit(false);
  }

	public void Hit(bool left)
	{
		Debug.Log("hit");

		// Hits are ignored while invincible. A first hit on a healthy view breaks it, starts one
		// second of invincibility and the regenerate countdown, and turns this view's collider
		// into a trigger.
		if (invincible == -1)
		{
			if (left && topHealthy)
			{
				invincible = 1f;
				regenerate = -3 - difficulty;
				topPlayerMaterial.SetFloat("_A", 1);
				collider.isTrigger = true;
				playerChild.collider.isTrigger = false;
				topPlayerMaterial.shader = playerBrokenShader;
				topPlayerMaterial.SetTexture("_Glitch", playerBrokenTexture);
				topHealthy = false;
				emitParticles(transform.position, true, obstacleColor[worldManager.GetTopWorldType()]);
				sound.PlayHit();
				sound.PlayAlert();
			}
			else if (!left && sideHealthy)
			{
				invincible = 1f;
				regenerate = -3 - difficulty;
				sidePlayerMaterial.SetFloat("_A", 1);
				playerChild.collider.isTrigger = true;
				collider.isTrigger = false;
				sidePlayerMaterial.shader = playerBrokenShader;
				sidePlayerMaterial.SetTexture("_Glitch", playerBrokenTexture);
				emitParticles(playerChildRigidbody.position, false, obstacleColor[worldManager.GetSideWorldType()]);
				sideHealthy = false;
				sound.PlayHit();
				sound.PlayAlert();
			}
			else if (state != State.GAME_OVER)
			{
				state = State.GAME_OVER;

				collider.isTrigger = true;
				playerChild.collider.isTrigger = true;



				if (left)
				{
					playerTopRenderer.enabled = false;
					puffTransform.position = transform.position;
				}
				else
				{
					playerSideRenderer.enabled = false;
					puffTransform.position = playerChildRigidbody.position;
				}
				puffParticleSystem.Emit(10);

				Settings.SaveHighscore(items);
				playerGUI.UpdateGameOverScore(items);
				sound.PlayGameOver();

				obstacleManager.EndTutorial();
				game.GameOver();
			}


		// Sits inside the invincibility check, so the camera shakes only on hits that were not
		// ignored.
		game.ShakeCamera(left);
		}





	}

	/// <summary>
	/// Starts the credit pages that Update advances on level 11.
	/// </summary>
	public void ShowEndCredits()
	{
		endCredits = 1;
		worldManager.LoadCompletedWorld();
		playerGUI.ShowTutorial(4);
	}

	private void emitParticles(Vector3 pos, bool top, Color c)
	{

		// Ten particles in random directions at speed 5, with random sizes from 0.2 to 1, coloured
		// by the current world type.
		for (int i=0; i<10; i++)
		{
			Vector3 vel = UnityEngine.Random.onUnitSphere * 5f;
			normalParticleSystem.Emit(pos, vel, 0.2f,  UnityEngine.Random.Range(0.2f, 1f), c);
		}


	}
	
	private const float SHOOTING_TIME = 0.15f;
	
	/// <summary>
	/// Slows both bodies to half speed on every pickup.
	/// </summary>
	public void TakeGoodie(bool left, Collider collider)
	{

		rigidbody.velocity *= 0.5f;
		playerChildRigidbody.velocity *= 0.5f;


		if (left)
		{
			itemsTopView++;
			
			// Five particles spaced 72 degrees apart, rotated together by one random start of up
			// to 36 degrees.
			float a = UnityEngine.Random.Range (0.0f, Mathf.PI * 2.0f / 10f);
			for (int i=0; i<5; i++) {
				float angle = a + i * Mathf.PI * 2.0f / 5;
				Vector3 v = new Vector3( Mathf.Sin(angle), Mathf.Cos(angle), Mathf.Cos(angle));
				normalParticleSystem.Emit (transform.position, (v) * UnityEngine.Random.Range (5, 10), 0.2f,  UnityEngine.Random.Range (0.1f, 1f), goodieColor[worldManager.GetTopWorldType()]);
			}
		}
		else
		{
			itemsSideView++;
			
			for (int i=0; i<5; i++) {
				// Here the random start is drawn per particle, so the five are not evenly spaced.
				float a = UnityEngine.Random.Range (0.0f, Mathf.PI * 2.0f / 10f);
				float angle = a + i * Mathf.PI * 2.0f / 5;
				Vector3 v = new Vector3( Mathf.Sin(angle), Mathf.Cos(angle), Mathf.Cos(angle));
				normalParticleSystem.Emit (playerChildRigidbody.position, (v) * UnityEngine.Random.Range (5, 10), 0.2f,  UnityEngine.Random.Range (0.1f, 1f), goodieColor[worldManager.GetSideWorldType()]);
			}
		}
		
		// items counts pickups from both views and is the score saved on game over.
		obstacleManager.TakeGoodie(collider.name);
		sound.PlayTake();
		items++;


		playerGUI.SetScore(itemsTopView, itemsSideView);

		// The check runs on each pickup, so once both views reach game.perLevelItems, every later
		// pickup calls ActivateBoss again.
		if (itemsSideView >= game.perLevelItems &&
			itemsTopView >= game.perLevelItems)
		{
			obstacleManager.ActivateBoss();
		}
	}

	/// <summary>
	/// Stores the inverse of the rotation that takes (0, 0, -1) to the current acceleration.
	/// FixedinputVector applies it, so a reading along this snapshot maps onto the (0, 0, -1)
	/// direction.
	/// </summary>
	public void CalibrateAccelerometer()
	{
		Vector3 accelerationSnapshot = Input.acceleration;
		Quaternion rotateQuaternion = Quaternion.FromToRotation(new Vector3(0.0f, 0.0f, -1.0f), accelerationSnapshot);
		Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, rotateQuaternion, new Vector3(1, 1, 1)); 
		calibrationMatrix = matrix.inverse;
	}
	
	public Vector3 FixedinputVector(Vector3 inputVector)
	{
		return calibrationMatrix.MultiplyVector(inputVector);
	}
	
  // FOR STAGE TRANSITIONS
  public void Regenerate()
  {
    // Restores both views at once without changing the regenerate timer or the alert sound.
    topHealthy = true;
    sideHealthy = true;
	  sidePlayerMaterial.shader = playerStandardShader;
	  topPlayerMaterial.shader = playerStandardShader;
  }

	/// <summary>
	/// Resets score, health, position and view for a new run and sets state to PLAYING; the side
	/// body starts WORLDS_OFFSET along z to match the mirroring in Update.
	/// </summary>
	public void InitGame(int level, int tutorialState)
	{
		items = 0;
		state = State.PLAYING;
		autoFire = false;
		topHealthy = true;
		sideHealthy = true;
		itemsSideView = 0;
		itemsTopView = 0;
		
		transform.position = new Vector3(0f,0,0);
		playerChild.transform.position = new Vector3(0f,0,WORLDS_OFFSET);
		
		sidePlayerMaterial.shader = playerStandardShader;
		topPlayerMaterial.shader = playerStandardShader;
		
		playerTopRenderer.enabled = true;
		playerSideRenderer.enabled = true;
		
		topPlayerMaterial.SetFloat("_A", 0);
		sidePlayerMaterial.SetFloat("_A", 0);

		this.level = level;
		endCredits = 0;

    this.tutorialState = tutorialState;

    // Read here so that hits in this run use the current setting for recovery time.
    difficulty = Settings.GetDifficulty();

	collider.isTrigger = false;
	playerChild.collider.isTrigger = false;
	
	playerGUI.enabled = true;
	
	leftScreenActive = true;
	playerChildCollider.enabled = false;
	collider.enabled = true;
	collider.isTrigger = false;
	
	sideviewFrameRenderer.enabled = false;
	topviewFrameRederer.enabled = true;


	}


	/// <summary>
	/// Clears all three counters and shows zero for both views.
	/// </summary>
	public void ResetScore()
	{
		itemsTopView = 0;
		itemsSideView = 0;
		items = 0;
		
		playerGUI.SetScore(itemsTopView, itemsTopView);
	}

	public void SetAutofire(bool b)
	{
		autoFire = b;
	}

}
