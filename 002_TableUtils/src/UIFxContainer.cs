using UnityEngine;
public class UIFxContainer : MonoBehaviour { }
