using UnityEngine;
public class SummonTempleMileageReward : MonoBehaviour { }
