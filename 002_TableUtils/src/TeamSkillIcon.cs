using UnityEngine;
public class TeamSkillIcon : MonoBehaviour { }
