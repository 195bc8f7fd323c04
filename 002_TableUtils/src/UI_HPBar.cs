using UnityEngine;
public class UI_HPBar : MonoBehaviour { }
