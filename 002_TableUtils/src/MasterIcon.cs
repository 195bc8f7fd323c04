using UnityEngine;
public class MasterIcon : MonoBehaviour { }
