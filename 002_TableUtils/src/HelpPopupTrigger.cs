using UnityEngine;
public class HelpPopupTrigger : MonoBehaviour { }
