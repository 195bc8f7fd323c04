using UnityEngine;
public class GuildRankingListItem : MonoBehaviour { }
