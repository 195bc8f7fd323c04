using UnityEngine;
public class PropertyIcon : MonoBehaviour { }
