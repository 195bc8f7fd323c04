using UnityEngine;
public class ToggleButton : MonoBehaviour { }
