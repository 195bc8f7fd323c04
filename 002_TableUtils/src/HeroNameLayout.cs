using UnityEngine;
public class HeroNameLayout : MonoBehaviour { }
