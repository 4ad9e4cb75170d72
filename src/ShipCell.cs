using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One cell of the shop's ship grid.
/// </summary>
public class ShipCell : MonoBehaviour
{
	public GameObject lockView;
	public Text shipCost;
	public GameObject tickImage;
	public GameObject shipImage;
}
