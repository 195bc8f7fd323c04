using UnityEngine;
public class RuneListItem : MonoBehaviour { }
