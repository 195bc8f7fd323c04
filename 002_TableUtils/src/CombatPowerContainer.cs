using UnityEngine;
public class CombatPowerContainer : MonoBehaviour { }
