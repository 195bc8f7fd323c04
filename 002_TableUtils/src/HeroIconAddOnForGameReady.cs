using UnityEngine;
public class HeroIconAddOnForGameReady : MonoBehaviour { }
