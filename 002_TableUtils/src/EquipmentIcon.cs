using UnityEngine;
public class EquipmentIcon : MonoBehaviour { }
