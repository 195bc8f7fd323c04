using UnityEngine;
public class PropertyNameLayout : MonoBehaviour { }
