using UnityEngine;
public class SummonButtonGroupListItemTimeEvent : MonoBehaviour { }
