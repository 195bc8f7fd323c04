using UnityEngine;
public class PrefabAttacher : MonoBehaviour { }
