using UnityEngine;
public class SkirmishRankingListItem : MonoBehaviour { }
