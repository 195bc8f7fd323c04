using UnityEngine;
public class EquipmentIconListItem : MonoBehaviour { }
