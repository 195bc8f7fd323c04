using UnityEngine;
public class AttendanceShopInstantRewardItem : MonoBehaviour { }
