using UnityEngine;
public class GuildMarkIcon : MonoBehaviour { }
