using UnityEngine;
public class SelectList : MonoBehaviour { }
