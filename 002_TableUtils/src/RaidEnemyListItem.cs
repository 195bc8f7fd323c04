using UnityEngine;
public class RaidEnemyListItem : MonoBehaviour { }
