using System.Collections;
using UnityEngine;

/// <summary>
/// This class is responsible to for all the Shuriken related game logic and activity
/// </summary>
public class Shuriken : MonoBehaviour
{
	private bool isCheckingDistance = false;							//Flag to indicate position check activity
	private bool removeGameObject = false;								//Flag to indicate whether game object is to be removed
	/// <summary>
	/// Base spin factor; spinSpeed ends up clamped between 5 and 8 in magnitude.
	/// </summary>
	private float rotationSpeed = 4.0f;									//The rotation speed of the shuriken - value only - no acceleration or speed
	private float spinSpeed = 4.0f;										//Speed at which the shuriken object will spin - value only - no acceleration or speed

	[HideInInspector] public Vector2 speed = Vector2.zero;				//Current speed of the shuriken
	private WaitForSeconds waitForSec = new WaitForSeconds(1.0f);		//The number of seconds to wait between checks

	#region Unity Callback Methods


	/// <summary>
	/// Unitys OnEnable callback method
	/// </summary>
	void OnEnable()
	{
		//Calculate a rotating speed for the shuriken base on its current speed
		float spinRate = Vector2.SqrMagnitude(this.speed);

		//Check for zero condition
		if (spinRate != 0)
		{
			//Update spinner's speed with a modified value relative to the speed variable
			spinSpeed = rotationSpeed * spinRate;
		}
		else
		{
			//Otherwise set the spinner speed to the base value
			spinSpeed = rotationSpeed;
		}

		//Randomize spin direction of the game object
		float rotateDir = 1.0f;

		//Generate a random number to see if the spin goes clockwise
		int randomNum = Random.Range(0, 4);

		//Check for even numbers
		if (randomNum % 2 == 0)
		{
			//Otherwise, set the spinner rotation direaction to CW
			rotateDir = -1.0f;
		}

		//Cap the spinner speed minimum to 5
		if (spinSpeed < 5.0f)
			this.spinSpeed = 5.0f;
		//Cap the spinner speed maximum to 8
		else if (spinSpeed > 8.0f)
			this.spinSpeed = 8.0f;

		//Set the rotation direction to the spinner speed
		this.spinSpeed *= rotateDir;

		//Reset the deactivation flag
		isCheckingDistance = false;
	}

    /// <summary>
    /// Unitys OnDisable callback method
    /// </summary>
    void OnDisable()
    {
		//Reset the current rotation of the game object for future pool use
		transform.Rotate(Vector3.zero);
		// Sets the base value again; OnEnable recalculates it before the next use.
		this.spinSpeed = 4.0f;
    }

	/// <summary>
	/// Update the spinner if game over
	/// </summary>
	void Update()
	{
		//Check for the game over rspinning condition
		if (GameManager.Instance.IsGameOver)
		{
			//Get the unmodified rotation variable from the game object's transform
			Quaternion rotate = this.transform.rotation;
			//Get the current euler angles and convert it to vector3
			Vector3 v = rotate.eulerAngles;

			//Manually adjust the z component of the euler angles spin rotation direction
			v.z = 100.0f * this.spinSpeed * 0.004f;
			//Spin the game object
			this.transform.Rotate(v);
		}
	}

	/// <summary>
	/// Unitys OnFixedUpdate callback method
	/// </summary>
	void FixedUpdate()
	{
		//Check if the game is over
		if (!GameManager.Instance.IsGameOver)
		{
			//Move the shuriken if game is not over
			Vector3 pos = this.transform.position;
			// Speed is divided by 10, so a speed of 20 moves 2 world units per second.
			pos.x += speed.x / 10.0f * Time.deltaTime;
			pos.y += speed.y / 10.0f * Time.deltaTime;
			this.transform.position = pos;
	
			//Manually spin with easier to select variables
			Quaternion rotate = this.transform.rotation;
			Vector3 v = rotate.eulerAngles;
			// Rotate applies z as extra degrees: spinSpeed 5 turns 500 degrees per second, and the
			// sign sets the direction.
			v.z = 100.0f * this.spinSpeed * Time.deltaTime;
			this.transform.Rotate(v);
	
		}
		//otherwise set the current rotation to 0
		else
		{
			// A zero rotation changes nothing, so the shuriken keeps its last angle while Update
			// spins it at a fixed per-frame step.
			this.transform.Rotate(Vector3.zero);
		}

		//Check for deactivation status
		if (!isCheckingDistance)
			StartCoroutine(DeActivateGameObject());
	}
	#endregion

	#region Collision Detection
	/// <summary>
	/// Triggers and physical contacts both route to the same push logic.
	/// </summary>
	void OnTriggerEnter2D(Collider2D collider)
	{
		OnCollide(collider);
	}

	void OnCollisionEnter2D(Collision2D collision)
	{
		OnCollide(collision.collider);
	}

	/// <summary>
	/// Pushes the player up and to the left; the force grows with spin, and a negative spin pushes
	/// right and down.
	/// </summary>
	void OnCollide(Collider2D collider)
	{
		//Check if the collider has a player tag
		if (collider.CompareTag("Player"))
		{
			//Convert the collider to a game object
			GameObject obj = collider.gameObject;

			//Apply kickback force on the player after collision
			obj.transform.GetComponent<Rigidbody2D>().AddForce(new Vector2(-this.spinSpeed / 50.0f, this.spinSpeed / 50.0f));
		}
	}
	#endregion

	#region Coroutine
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
	/// Disables/Deactivates the current shuriken object
	/// </summary>
	public void DisableGameObject()
	{
		//Disable the current object
		this.gameObject.SetActive(false);
	}
	#endregion
}
