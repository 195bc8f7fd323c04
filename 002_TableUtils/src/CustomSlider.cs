using UnityEngine;
public class CustomSlider : MonoBehaviour { }
