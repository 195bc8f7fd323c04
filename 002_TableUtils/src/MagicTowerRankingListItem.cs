using UnityEngine;
public class MagicTowerRankingListItem : MonoBehaviour { }
