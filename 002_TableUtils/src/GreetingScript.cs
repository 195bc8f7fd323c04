using UnityEngine;
public class GreetingScript : MonoBehaviour { }
