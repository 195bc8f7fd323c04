using UnityEngine;
public class GuildMarkIconListItem : MonoBehaviour { }
