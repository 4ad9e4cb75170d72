using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// Pooled floating text that drifts at a set speed and disables itself once well off screen.
/// </summary>
public class GameTextDisplayer : MonoBehaviour
{
    public TextMeshPro textMeshPro;

	/// <summary>
	/// Guards against overlapping check coroutines; FixedUpdate starts a new one only when this is
	/// false.
	/// </summary>
	private bool isCheckingDistance = false;							//Flag to indicate position check activity
	private bool removeGameObject = false;								//Flag to indicate whether game object is to be removed

	/// <summary>
	/// Divided by 10 in FixedUpdate, so a speed of 30 drifts 3 world units per second.
	/// </summary>
	[HideInInspector] public Vector2 speed = Vector2.zero;				//Current speed of the text
	private WaitForSeconds waitForSec = new WaitForSeconds(1.0f);		//The number of seconds to wait between checks

	/// <summary>
	/// Kept so the text can be restored when the pooled object is enabled again.
	/// </summary>
	public string Text { get; private set; }
	#region Unity Callback Methods
	/// <summary>
	/// Unitys OnEnable callback method
	/// </summary>
	void OnEnable()
	{
		// A check coroutine stopped by disabling never clears the flag, so reuse would otherwise
		// never check again.
		isCheckingDistance = false;
        // Reapplies the last SetText value; before any SetText this assigns null.
        this.textMeshPro.text = Text;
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
        {
            // Moves by setting position directly rather than Translate, so the object's rotation
            // does not affect the drift direction.
            Vector3 pos = this.transform.position;
            pos.x += speed.x / 10.0f * Time.deltaTime;
            pos.y += speed.y / 10.0f * Time.deltaTime;
            this.transform.position = pos;
        }

		//Check for deactivation status
		if (!isCheckingDistance)
			StartCoroutine(DeActivateGameObject());
	}
	#endregion

    /// <summary>
    /// Resets the font size each time, overriding any size change made since the last call.
    /// </summary>
    public void SetText(string text)
    {
        Text = text;
        textMeshPro.text = text;
        textMeshPro.fontSize = 24;
    }

	#region Coroutine Methods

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
	/// Disables/Deactivates the current text object
	/// </summary>
	public void DisableGameObject()
	{
		//Disable the current object
		this.gameObject.SetActive(false);
    }
	#endregion
}
