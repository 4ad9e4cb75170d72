using System.Collections;
using UnityEngine;

/// <summary>
/// Diamond Bag contains a bunch of diamonds
/// </summary>
public class DiamondBag : MonoBehaviour
{
	/// <summary>
	/// Guards against starting a second check coroutine while one is still waiting.
	/// </summary>
	private bool isCheckingDistance = false;							//Flag to indicate position check activity
	private bool removeGameObject = false;								//Flag to indicate whether game object is to be removed

    public GameObject pickUpEffect;

	[HideInInspector] public Vector2 speed = Vector2.zero;				//Current speed of the diamond bag
	/// <summary>
	/// Added in full to both the run and total diamond counts when the player touches the bag.
	/// </summary>
	[HideInInspector] public int coins = 5;                             //The count of coins in the bag
	private WaitForSeconds waitForSec = new WaitForSeconds(1.0f);		//The delay between checking condition for disabling the current game object

	#region Unity Callback Methods
	/// <summary>
	/// Unitys OnEnable callback method
	/// </summary>
	void OnEnable()
	{
		// Disabling stops any running check coroutine before it clears this flag, so it is reset
		// for pooled reuse.
		isCheckingDistance = false;
	}

	/// <summary>
	/// Unitys OnDisable callback method
	/// </summary>
	void OnDisable()
	{
	}

	/// <summary>
	/// Unitys FixedUpdate callback method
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
    /// The spawned effect lives one second and is destroyed even if the bag is disabled meanwhile,
    /// as long as this component stays enabled.
    /// </summary>
    IEnumerator PerformMoneyBagPickedUpAnimation()
    {
        // Placed at the bag's position and rotation when the coroutine starts, not following the
        // bag afterwards.
        GameObject particleObject = Instantiate(pickUpEffect, transform.position, transform.rotation);
        yield return new WaitForSeconds(1.0f);
        DestroyObject(particleObject);
    }

	/// <summary>
	/// Deactivates the current gameObject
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
	/// Disables/Deactivates the current money bag object
	/// </summary>
	public void DisableGameObject()
	{
		//Disable the current object
		this.gameObject.SetActive(false);
	}
	#endregion
}
