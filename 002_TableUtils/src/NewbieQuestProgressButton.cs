using UnityEngine;
public class NewbieQuestProgressButton : MonoBehaviour { }
