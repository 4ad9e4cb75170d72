using System.Collections;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// This class is responsible to for all the Diamond related game logic and activity
/// </summary>
public class Diamond : MonoBehaviour
{
	/// <summary>
	/// Cached in Awake; only one of ska or animator is configured, and the Spine skeleton takes
	/// precedence when both exist.
	/// </summary>
	private SkeletonAnimation ska;
	private Animator animator;
	private bool isCheckingDistance = false;
	private bool removeGameObject = false;

	/// <summary>
	/// Units are divided by 10 before use, so a speed of 20 moves the object 2 world units per
	/// second.
	/// </summary>
	[HideInInspector] public Vector2 speed = Vector2.zero;			//Speed of the diamonds
	/// <summary>
	/// Read only in Awake, so a value assigned after the object is created does not reach the
	/// animation speed.
	/// </summary>
	[HideInInspector] public float animationSpeed = 1.0f;           //The speed of the assigned diamond animation
	/// <summary>
	/// Cached so the one-second wait between off-screen checks allocates nothing per check.
	/// </summary>
	private WaitForSeconds waitForSec = new WaitForSeconds(1.0f); 	//The number of seconds to wait between checks

	#region Unity Callback Methods
	/// <summary>
	/// Unitys OnAwake callback mehod
	/// </summary>
	void Awake()
	{
		//Get the skeleton animation's reference component if exists
		ska = GetComponent<SkeletonAnimation>();
		animator = GetComponent<Animator>();
		//Check if the skeleton animation object exists
		if (ska != null)
		{
			//Enable the skeleton animation
			ska.enabled = true;

			//Set the timescale of the game object
			ska.timeScale = animationSpeed;
		}
		//Otherwise
		else
		{
			//Check if the unity animator object exists
			if (animator != null)
			{
				//Enable the unity animator
				animator.enabled = true;

				//Set the timescale of the game object
				animator.speed = animationSpeed;
			}
		}
	}

	/// <summary>
	/// Unitys OnEnable callback methid
	/// </summary>
	void OnEnable()
	{
		// Pooled objects may be disabled mid-check, which stops the coroutine before it clears the
		// flag; resetting here lets checks resume on reuse.
		isCheckingDistance = false;
	}

	/// <summary>
	/// Unitys OnFixedUpdate calback method
	/// </summary>
	void FixedUpdate()
	{
		//Check if the game is over
		if (!GameManager.Instance.IsGameOver)
			transform.Translate(speed.x / 10 * Time.deltaTime, speed.y / 10 * Time.deltaTime, 0);

		//Check for deactivation status
		if (!isCheckingDistance)
			StartCoroutine(DeActivateGameObject());
	}
	#endregion

	#region Coroutine Methods
	/// <summary>
	/// Deactivates the current gameobject if conditions are met
	/// </summary>
	/// <returns></returns>
	IEnumerator DeActivateGameObject()
	{
		//Set the flag to indicate a deactivation check activity
		isCheckingDistance = true;

		//Reset the removeGameObject flag
		removeGameObject = false;

		//Check if the object is moving to the right
		if (speed.x > 0)
		{
			//Check if the gameobject crosses the right screen bounds
			if (transform.position.x - GameManager.objectDisableOffset > GameManager.Instance.ScreenSize.x)
			{
				//Set the flag to remove the gameobject from the environment
				removeGameObject = true;
			}
		}

		//Otherwise
		if (speed.x < 0)
		{
			//Check if the gameobject crosses the left screen bounds
			if (transform.position.x + GameManager.objectDisableOffset < -GameManager.Instance.ScreenSize.x)
			{
				//Set the flag to remove the gameobject from the environment
				removeGameObject = true;
			}
		}

		//Check for the removeGameObject flag
		if (!removeGameObject)
		{
			//Check if the object is moving upwards
			if (speed.y > 0)
			{
				//Check if the game object crosses the top screen bounds
				if (transform.position.y - GameManager.objectDisableOffset > GameManager.Instance.ScreenSize.y)
				{
					//Set the flag to remove the gameobject from the environment
					removeGameObject = true;
				}
			}

			//Otherwise
			if (speed.y < 0)
			{
				//Check if the game object crosses the bottom screen bounds
				if (transform.position.y + GameManager.objectDisableOffset < -GameManager.Instance.ScreenSize.y)
				{
					//Set the flag to remove the gameobject from the environment
					removeGameObject = true;
				}
			}
		}

		//Check for the removeGameObject flag
		if (!removeGameObject)
		{
			//Calculate the distance between the main camera's position and the current position of the object
			float dist = Vector2.Distance(Camera.main.transform.position, transform.position);

			//Check resultant distance against the minimum distance required for acceptance
			if (dist > 6.0f * Camera.main.orthographicSize)
			{
				//Set the flag to signify removeGameObject criteria is met
				removeGameObject = true;
			}
		}

		//Check the removeGameObject flag
		if (removeGameObject)
		{
			//Disables/Deactivates the current object
			DisableGameObject();
		}
		else
		{
			//Wait for sometime before repeating the test
			yield return waitForSec;
		}

		//Wait for the current frame to complete rendering
		yield return null;

		//Reset the flag signifying the current test is complete
		isCheckingDistance = false;
	}

	/// <summary>
	/// Disables/Deactivates the current diamond object
	/// </summary>
	public void DisableGameObject()
	{
		//Disable the current object
		this.gameObject.SetActive(false);
	}
	#endregion
}
