using UnityEngine;
public class CurrencyRewardInBattleResult : MonoBehaviour { }
