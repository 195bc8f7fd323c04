using UnityEngine;
public class CustomLayoutItem : MonoBehaviour { }
