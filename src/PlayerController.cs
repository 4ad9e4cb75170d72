using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using Spine;
using System;

/// <summary>
/// Start and Update use the Rigidbody2D without null checks, so the attribute guarantees it exists.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
/// <summary>
/// Handles player controls and gameplay logic
/// </summary>
public class PlayerController : MonoBehaviour
{
	/// <summary>
	/// Scales hAcceleration, which on touch and keys is already multiplied by Time.deltaTime.
	/// </summary>
	public float speedHorizontal = 2f;						//The horizontal speed while game in 3rd dimension mode
	public float speedVertical = 5.0f;						//The vertical speed of the player while game is in 3rd dimension mode

	public LayerMask collisionMask;							//Variable to hold collision information
	public GameObject risingTextPrefab;
	
	private Gyroscope gyro;									//The reference of the gyroscope component
	private Rigidbody2D rigidBody2D;						//The reference of the player's rigidbody component
	private Camera mCamera;
	private Vector2 screenBounds;							//Vector to store screen bounds based on calculation from camera
	private Vector3 playerSize;								//Handle to the player's size. mainly of use to get the sum of player's sprite bounds and screen bounds to optimize lookups
	private AudioManager audioManager;
	/// <summary>
	/// Pool of floating score texts; inactive entries are reused and the list grows when all are
	/// active.
	/// </summary>
	private List<GameObject> risingTexts                    = new List<GameObject>();
	/// <summary>
	/// Stays zero until CallInSec sees a banner, and raises the bottom clamp by the banner height.
	/// </summary>
	private Vector2 adBannerSize                            = Vector2.zero;
	private Color32 textColor1                              = new Color32(255, 255, 255, 255);
	private Color32 textColor2                              = new Color32(208, 230, 250, 255);

	private SkeletonAnimation ska;							//The reference of the skeleton animation component
	private PlayerData playerData;							//The reference to the player data class loaded programmatically
	private SceneOneManager sceneOneManager;						//The reference to the first level manager class
	private WaitForSeconds waitForSec;

	private float playerJumpSpeed;								//Vertical speed of the player while in jump mode
	private float playerHorizontalDisplacement;					//Sensor value received by the gyroscope sensor while player is using that for controls
	private float playerGravityScale;							//The game's gravity scale specified in the game manager script
	private bool isGyroSensorEnabled;							//Flag to indicate if the user is using the gyroscope sensor for movement of the player
	private MovementDirection movementDirection;				//Holds the current movement direction of the player

	private float hAcceleration;								//Horizontal acceleration of the player set by playerHorizontalDisplacement and gyro sensor input
	private float hSpeed;										//Horizontal speed of the player based on horizontal acceleration
	private float vSpeed;                                       //Vertical speed of the player
	private Vector3 movement;									//Vector3 object to store horizontal speed and vertical speed of the player
	/// <summary>
	/// Reset to 1 every moving frame and raised only for jumps in the upper half of the screen.
	/// </summary>
	private float hSpeedMultiplier;								//Multiplier to increase the horizontal speed of the player to avoid lag when jumping upwards corners of the screen while moving left or right
	/// <summary>
	/// Set while CallInSec is waiting so LateUpdate does not start overlapping banner checks.
	/// </summary>
	private bool isCheckForBannerSizeProgress;

	/// <summary>
	/// Unitys OnAwake callback method
	/// </summary>
	void Awake()
	{
		//Load the player data which holds the list of ships and skins selected
		playerData = FindObjectOfType<PlayerData>();

		//Load the player skeleton animation component
		ska = this.GetComponent<SkeletonAnimation>();

		//Enable and store the gyroscope
		gyro = Input.gyro;
		// Must be enabled before gyro.gravity is read in Update, or the tilt value is not updated.
		gyro.enabled = true;

		//Set the Ship skin based on selection stored in player data
		SetShipSkin();

		// Banner state is rechecked only every ten seconds, so the bottom clamp can lag a banner
		// change by that long.
		waitForSec = new WaitForSeconds(10.0f);
	}

	/// <summary>
	/// Unitys OnStart callback  method
	/// </summary>
	void Start()
	{
		//Get the reference to the main camera
		mCamera = Camera.main;

		//Load the reference to the Level Manager
		sceneOneManager = FindObjectOfType<SceneOneManager>();

		//Get the reference to the player's rigidbody component
		rigidBody2D = GetComponent<Rigidbody2D>();

		//Calculate player's sprite size
		playerSize = GetComponent<Renderer>().bounds.size;

		//Get the screen bounds from the game manager
		screenBounds = GameManager.Instance.ScreenSize;

		//Get the player vertical speed from the game manager
		playerJumpSpeed = GameManager.Instance.PlayerJumpSpeed;

		//Get the player displacement from the game manager
		playerHorizontalDisplacement = GameManager.Instance.PlayerHorizontalDisplacement;

		//Get the game's gravity scale from the game manager
		playerGravityScale = GameManager.Instance.PlayerGravityScale;

		//Get the boolean flag to indicate if the gyroscope sensor can be used as an input device
		isGyroSensorEnabled = GameManager.Instance.IsGyroSensorEnabled;

        // Several AudioManagers can exist; the one with id 1 plays gameplay sounds, and the sound
        // calls fail if none match.
        AudioManager[] audioManagers = FindObjectsOfType<AudioManager>();

        this.audioManager = Array.Find(audioManagers, audioManager => audioManager.id == 1);

		// Delayed so the text pool is filled one real-time second after Start, unaffected by
		// timeScale.
		StartCoroutine(InitList());
	}

	/// <summary>
	/// Unitys OnUpdate callback method
	/// </summary>
	void Update()
	{
		//Check if the game is over
		if (GameManager.Instance.IsGameOver)
		{
			//Make sure the player does not move anymore
			this.rigidBody2D.velocity = Vector2.zero;

			//Cancel out gravity as well
			this.rigidBody2D.gravityScale = 0.0f;
		}
		//Otherwise
		else
		{
			//Check if the player is stationary
			if (this.rigidBody2D.velocity == Vector2.zero && this.rigidBody2D.gravityScale == 0.0f)
			{
				//Activate gravity for the player once again
				this.rigidBody2D.gravityScale = playerGravityScale / 10.0f;
				// Gravity comes back at a tenth of full scale on the frame the player is found at
				// rest with no gravity, and input is skipped that frame.
				return;
			}
			//Otherwise
			else
			{
				//Reset the current movement direction of the player
				movementDirection = MovementDirection.IDLE;

				//Reset the horizontal acceleration variable to store latest horizontal distance for accelerometer
				hAcceleration = 0;

				//Reset the horizontal speed of the player based on horizontal acceleration
				hSpeed = 0;

				//Reset the vertical speed of the player
				vSpeed = 0;

				//Reset the horizontal multiplier to base value
				hSpeedMultiplier = 1.0f;

				//Check if the game is running on mobile platform
				if (Application.platform == RuntimePlatform.Android ||
					Application.platform == RuntimePlatform.IPhonePlayer)
				{
					// Tilt sets a direction every frame, so the player always drifts; a tap at the
					// same moment turns drift into a jump.
					if (isGyroSensorEnabled)
					{
						//Get horizontal values by gyro sensor
						hAcceleration = gyro.gravity.x;

						// Only the first frame of a touch counts, so holding a finger does not
						// repeat the jump.
						if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
						{
							// Zero tilt counts as right, so a level device still yields RIGHT or
							// RIGHT_UP.
							if (hAcceleration < 0)
							{
								movementDirection = MovementDirection.LEFT_UP;
							}
							else
							{
								movementDirection = MovementDirection.RIGHT_UP;
							}
						}
						else
						{
							if (hAcceleration < 0)
							{
								movementDirection = MovementDirection.LEFT; //Move the player to the left
							}
							else
							{
								movementDirection = MovementDirection.RIGHT; //Move the player to the right
							}
						}
					} //End - isGyroSensorEnabled
					else
					{
						// Without tilt, movement happens only on a new tap; between taps direction
						// stays IDLE and horizontal speed is zero.
						if (Input.touchCount > 0)
						{
							if (Input.GetTouch(0).phase == TouchPhase.Began)
							{
								Vector3 pos = Input.GetTouch(0).position;

								// A tap on the left half, including the exact middle column, jumps
								// left; the right half jumps right.
								if (pos.x <= Screen.width / 2)
								{
									// Scaled by frame time, so the jump's sideways push is larger
									// at lower frame rates.
									hAcceleration = -playerHorizontalDisplacement * Time.deltaTime;
									movementDirection = MovementDirection.LEFT_UP;
								}
								else
								{
									hAcceleration = playerHorizontalDisplacement * Time.deltaTime;
									movementDirection = MovementDirection.RIGHT_UP;
								}
							}
						}
					}
				} //End - Platform Checking
				else
				{
					//Check if gyro sensor is to be used for movement
					if (isGyroSensorEnabled)
					{
						//Get horizontal input values for mousepad/keyboard inputs
						hAcceleration = Input.GetAxis("Horizontal");

						//Check if the left arrow key on the keyboard is pressed
						if (Input.GetKeyDown(KeyCode.LeftArrow))
						{
							//Calculate the displacement amount by playerHorizontalDisplacement and frame rate
							hAcceleration = -playerHorizontalDisplacement * Time.deltaTime;

							//Update the movementt direction
							movementDirection = MovementDirection.LEFT;
						}
						//Otherwise check if Right Arrow key is pressed
						else if (Input.GetKeyDown(KeyCode.RightArrow))
						{
							//Calculate the displacement amount by playerHorizontalDisplacement and frame rate
							hAcceleration = playerHorizontalDisplacement * Time.deltaTime;

							//Update the movementt direction
							movementDirection = MovementDirection.RIGHT;
						}
						//Otherwise check if Up Arrow is pressed
						else if (Input.GetKeyDown(KeyCode.UpArrow))
						{
							//Update the player to make it jump
							movementDirection = MovementDirection.UP;
						}
					}
					//Otherwise
					else
					{
						//Check if the left arrow key on the keyboard is pressed
						if (Input.GetKeyDown(KeyCode.LeftArrow))
						{
							//Calculate the displacement amount by playerHorizontalDisplacement and frame rate
							hAcceleration = -playerHorizontalDisplacement * Time.deltaTime;

							//Update the movementt direction
							movementDirection = MovementDirection.LEFT_UP;
						}
						//Otherwise check if Right Arrow key is pressed
						else if (Input.GetKeyDown(KeyCode.RightArrow))
						{
							//Calculate the displacement amount by playerHorizontalDisplacement and frame rate
							hAcceleration = playerHorizontalDisplacement * Time.deltaTime;

							//Update the movementt direction
							movementDirection = MovementDirection.RIGHT_UP;
						}
					}
				}

				//Check if the game is in game vision 3 modee
				if (sceneOneManager.CurrentSceneStatus == SceneOneManager.SceneStatus.SCENE_STATUS_GAME_ON_3)
				{
					//Calculate the new horizontal speed using the horizontal acceleration and a base horizontal speed value
					hSpeed = hAcceleration * speedHorizontal;

					//Calculate the new vertical speed using the game vison 3 mode specific vertical position
					vSpeed = 0;

					//Update the player's expected horizontal and vertical speed
					movement = new Vector3(hSpeed, vSpeed);

					//Set the expected velocity to the player's rigidbody
					rigidBody2D.velocity = movement;

					//Set the game's gravity scale to 0 while in game vision 3 mode
					rigidBody2D.gravityScale = 0;
				}
				else
				{
					//Check if the current movement heading is to jump upwards
					if (movementDirection == MovementDirection.LEFT_UP ||
						movementDirection == MovementDirection.RIGHT_UP)
					{
						//Check if the player is nearing the top of the screen
						if (this.transform.position.y >= 1.0f / 2)
						{
							//Check if the player is close to the top of the screen
							if (this.transform.position.y > screenBounds.y - playerSize.y)
							{
								//Boost the horizontal speed to prevent the player from lagging while jumping vertically on the upper right corner of the screen
								hSpeedMultiplier = 1.5f * this.transform.position.y + screenBounds.y;

								//Calculate the new horizontal speed using the horizontal acceleration and a base horizontal speed value
								hSpeed = hAcceleration * speedHorizontal * hSpeedMultiplier;

								//Calculate the new vertical speed using the base vertical speed and the vertical status multiplier
								vSpeed = (playerJumpSpeed / 100) * hSpeedMultiplier;
							}
							//Otherwise
							else
							{
								//Calculate the new horizontal speed using the horizontal acceleration and a base horizontal speed value
								hSpeedMultiplier = 1.2f * this.transform.position.y + screenBounds.y;

								// Example with screenBounds.y 5 at y 1: multiplier is 1.2 + 5 =
								// 6.2, so sideways speed is multiplied by 6.2 and the jump speed
								// divided by 6.2.
								hSpeed = hAcceleration * speedHorizontal * hSpeedMultiplier;

								//Calculate the new vertical speed using the base vertical speed and the vertical status multiplier
								vSpeed = playerJumpSpeed / hSpeedMultiplier;
							}
						}
						//Otherwise
						else
						{
							// Below y 0.5 the jump uses full playerJumpSpeed and unboosted
							// sideways speed.
							hSpeedMultiplier = 1.0f;

							//Calculate the new horizontal speed using the horizontal acceleration and a base horizontal speed value
							hSpeed = hAcceleration * speedHorizontal * hSpeedMultiplier;

							//Calculate the new vertical speed using the base vertical speed and the vertical status multiplier
							vSpeed = playerJumpSpeed / hSpeedMultiplier;
						}

						//Update the horizontal and vertical speed of the player and update the player's rigidbody
						movement = new Vector3(hSpeed, vSpeed);

						//Set the expected velocity on the rigidbody
						rigidBody2D.velocity = movement;
						
						// Full gravity here, unlike the reduced scale restored after a standstill.
						this.rigidBody2D.gravityScale = this.playerGravityScale;  //Ensure the player is being affected by gravity
					}
					//Otherwise
					else if (movementDirection == MovementDirection.IDLE ||
						movementDirection == MovementDirection.LEFT ||
						movementDirection == MovementDirection.RIGHT)     //Check if the player is idle or moving to the left or right
					{
						//Calculate the new horizontal speed using the horizontal acceleration and a base horizontal speed value
						hSpeed = hAcceleration * speedHorizontal;

						//Get vertical velocity as per current velocity, no changes expected here
						vSpeed = this.rigidBody2D.velocity.y;

						//Update the horizontal and vertical speed of the player as needed
						movement = new Vector3(hSpeed, vSpeed);

						//Set the expected velocity to the player's rigidbody
						rigidBody2D.velocity = movement;

						//Ensure the player is being affected by gravity
						this.rigidBody2D.gravityScale = this.playerGravityScale; 
					}
					//Otherwise
					else if (movementDirection == MovementDirection.UP)
					{
						//Get horizontal velocity as per current velocity, no changes expected here
						hSpeed = this.rigidBody2D.velocity.x;

						//Calculate the new vertical speed using the base vertical speed and the vertical status multiplier
						vSpeed = playerJumpSpeed;

						//Update the horizontal and vertical speed of the player as needed
						movement = new Vector3(hSpeed, vSpeed);

						//Set the expected velocity to the player's rigidbody
						rigidBody2D.velocity = movement;

						//Ensure the player is being affected by gravity
						rigidBody2D.gravityScale = playerGravityScale;
					}
				} //End - is current scene scene - scene one
			} //End - Velocity Checking

			//Check if the player is moving beyond the screen bounds to the left
			if (this.transform.position.x - playerSize.x / 2 < -screenBounds.x)
			{
				//Reset the player's horizontal position to the left boundary of the screen bounds
				Vector3 pos = this.transform.position;
				// Clamps so the player's left edge sits on the left screen bound.
				pos.x = -(screenBounds.x - playerSize.x / 2);
				this.transform.position = pos;
			}
			//Otherwise
			else if (transform.position.x + playerSize.x / 2 > screenBounds.x)	//Check if the player is moving beyond the screen bounds to the right
			{
				//Reset the player's horizontal position to the right boundary of the screen bounds
				Vector3 pos = this.transform.position;
				// Clamps so the player's right edge sits on the right screen bound.
				pos.x = screenBounds.x - playerSize.x / 2;
				transform.position = pos;
			}

			//Check if the player is moving beyond the screen bounds on the top
			if (transform.position.y + playerSize.y / 2 > screenBounds.y)
			{
				//Reset the player's vertical position to the top boundary of the screen bounds
				Vector3 pos = this.transform.position;
				// Velocity is also zeroed below, so a jump held against the top stops there
				// instead of pushing on.
				pos.y = screenBounds.y - playerSize.y / 2;
				transform.position = pos;

				//Ensure the player is being affected by gravity
				rigidBody2D.gravityScale = playerGravityScale;

				//Ensure the player doesn't shoot up crazy after reaching screen bounds
				this.rigidBody2D.velocity = Vector2.zero;
			}
			//Otherwise
			else if (transform.position.y - playerSize.y / 2 < -(screenBounds.y - adBannerSize.y))	//Check if the player is moving beyond the screen bounds on the bottom
			{
				//Reset the player's vertical position to the bottm boundary of the screen bounds
				Vector3 pos = this.transform.position;
				// With a banner, the floor sits the banner's height above the screen bottom so the
				// player is not hidden under it.
				pos.y = -(screenBounds.y - adBannerSize.y - playerSize.y / 2);
				transform.position = pos;
			}
		}
	}

	/// <summary>
	/// Unitys LateUpdate callback method
	/// </summary>
	void LateUpdate()
	{
		// Only one banner check runs at a time; CallInSec clears this flag after its wait.
		if (!isCheckForBannerSizeProgress)
		{
			StartCoroutine(CallInSec());
		}
	}

	void OnDestroy()
	{
		// A new enumerator is passed here, so the running CallInSec instance is not the one
		// stopped.
		StopCoroutine(CallInSec());
	}

	IEnumerator CallInSec()
	{
		isCheckForBannerSizeProgress = true;
		
		// Banner size is read once while shown and kept until the banner is hidden, which resets
		// it to zero.
		if (sceneOneManager.IsBannerAdShown())
		{
			if (adBannerSize == Vector2.zero) 
			{
				adBannerSize = AdMob.smartBannerSize;
			}
		}
		else
		{
			adBannerSize = Vector2.zero;
		}

		yield return waitForSec;

		isCheckForBannerSizeProgress = false;
		yield return null;
	}

	/// <summary>
	/// Initialised the text array
	/// </summary>
	IEnumerator InitList()
	{
		// Uses real time so the pool is filled even when timeScale is zero.
		yield return new WaitForSecondsRealtime(1.0f);

		// Guards against filling the pool twice if texts were already created by an earlier
		// collision.
		if (risingTexts.Count == 0)
		{
			for (int i = 0; i < 5; i++)
			{
				GameObject obj = GameObject.Instantiate(risingTextPrefab);
				obj.SetActive(false);
				risingTexts.Add(obj);
			}

			// Shows an empty text once at the origin, using up one pooled entry right after
			// creation.
			this.CreateRisingText(string.Empty, Vector3.zero, textColor1);
		}
		yield return null;
	}
	/// <summary>
	/// Sets the animation, given the animation track and the loop state
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="loop">If set to <c>true</c> loop.</param>
	private void SetAnimation( string name, bool loop )
	{               
		// Without a Spine skeleton the call does nothing, so the player may run without animation.
		if (ska == null)
		{
			return;
		}
		
		// Track 0 is replaced, so any animation playing on it stops.
		ska.state.SetAnimation (0, name, loop);
	}

	#region Collision Detection
	/// <summary>
	/// Unitys OnCollisionEnter2D callback method
	/// </summary>
	/// <param name="collision"></param>
	void OnCollisionEnter2D(Collision2D collision)
	{
		// Physical hits and triggers go through the same handler, so a collider counts once
		// whichever way it is set up.
		OnCollide(collision.collider);
	}

	/// <summary>
	/// Unitys OnTriggerEnter2D callback method
	/// </summary>
	/// <param name="collider"></param>
	void OnTriggerEnter2D(Collider2D collider)
	{
		OnCollide(collider);
	}

	void OnCollide(Collider2D collider)
	{
		//Check if the player collides against the ground tag
		if (collider.tag == "Ground")
		{
		}
		//Check if the player collides against the shuriken tag
		else if (collider.tag == "Shuriken")
		{
			//Check if the play already has been affected by power-up 1
			if (!playerData.isHasPower)
			{
				//Play the player destroyed sound
                audioManager.PlayOneShot(AudioManager.SoundName.PlayerDie);

				//Set the shuriken shape as inactive
				collider.gameObject.SetActive(false);

				//Provide haptic feedback to the player
				Vibration.Vibrate(50);

				//Restart the game
				sceneOneManager.OnGameEnd();
			}
		}
		else if (collider.tag == "Coin")
        {
            // The run count and the stored total both rise by one per diamond.
            SceneOneManager.CurrentDiamonds++;
            GameManager.Instance.TotalDiamonds++;
            collider.gameObject.SetActive(false);
            this.sceneOneManager.UpdateDiamonds();
            CreateRisingText("1", collider.gameObject.transform.position, textColor1);
            Vibration.Vibrate(20);

            audioManager.PlayOneShot(AudioManager.SoundName.CoinCollected);
        }
        //Check if the player collides against the diamond bag tag
        else if (collider.tag == "MoneyBag")
		{
			// Assumes every MoneyBag-tagged object has a DiamondBag component; otherwise reading
			// coins throws.
			DiamondBag moneyBag = collider.gameObject.GetComponent<DiamondBag>();

			//Update the diamond count on the game manager
			SceneOneManager.CurrentDiamonds += moneyBag.coins;
			// The whole bag amount goes to both counts, and the text below shows the same number.
			GameManager.Instance.TotalDiamonds += moneyBag.coins;

			//Set the diamond bag shape as inactive
			collider.gameObject.SetActive(false);

			//Update the total diamonds on the UI as well
			this.sceneOneManager.UpdateDiamonds();

			//Create the rising text to indicate the amount collected has been added
            CreateRisingText(string.Empty + moneyBag.coins, collider.gameObject.transform.position, textColor2);

			//Provide haptic feedback to the player
			Vibration.Vibrate(25);

			//Play the diamond collected sound
            audioManager.PlayOneShot(AudioManager.SoundName.CoinCollected);

        }
		else if (collider.tag == "Plateform" || collider.tag == "TopGuide")
        {
            
        }
	}
	#endregion

	/// <summary>
	/// Sets the ship skin, according to the value set in the PlayerData script
	/// </summary>
	private void SetShipSkin()
	{
		// Also called from Awake before Start, so it relies on GameManager.Instance already
		// existing.
		if (ska != null)
		{
			// Any unknown skin name falls back to Skin0.
			if (GameManager.Instance.SelectedSkinName == "SKIN0")
			{
				ska.Skeleton.SetSkin("Skin0");
				SetAnimation("Default", true);
			}
			else if (GameManager.Instance.SelectedSkinName == "SKIN1")
			{
				ska.Skeleton.SetSkin("Skin1");
				SetAnimation("Default", true);
			}
			else if (GameManager.Instance.SelectedSkinName == "SKIN2")
			{
				ska.Skeleton.SetSkin("Skin2");
				SetAnimation("Default", true);
			}
			else
			{
				ska.Skeleton.SetSkin("Skin0");
				SetAnimation("Default", true);
			}
		}
	}

	/// <summary>
	/// Reuses the first inactive pooled text; if all are active, a new one is made and kept in the
	/// pool.
	/// </summary>
	private void CreateRisingText (string msg, Vector3 position, Color32 color)
	{
		GameObject go = null;

		for (int i = 0; i < risingTexts.Count; ++i) {
			GameObject curr = risingTexts [i];
			if (!curr.activeInHierarchy) {
				go = curr;
				break;
			}
		}

		if (go == null) {
			go = GameObject.Instantiate (risingTextPrefab);
			this.risingTexts.Add (go);
		}

		Transform trans = go.transform;
		trans.position = position;
		RisingText txt = go.GetComponent<RisingText> ();
		// 5 and 6 are passed through to RisingText unchanged.
		txt.Setup (msg, 5, 6, color);
	}
}
