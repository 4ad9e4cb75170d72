/*
 * Unity component that stores one public boolean flag, hidden from the Inspector.
 */
using UnityEngine;
using TMPro;
using static TMPro.TMP_Dropdown;

public class PlayerData : MonoBehaviour
{
    [HideInInspector] public bool isHasPower;

}
