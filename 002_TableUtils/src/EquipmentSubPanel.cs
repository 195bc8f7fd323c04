using UnityEngine;
public class EquipmentSubPanel : MonoBehaviour { }
