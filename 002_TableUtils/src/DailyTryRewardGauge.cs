using UnityEngine;
public class DailyTryRewardGauge : MonoBehaviour { }
