using UnityEngine;
public class HeroIcon : MonoBehaviour { }
