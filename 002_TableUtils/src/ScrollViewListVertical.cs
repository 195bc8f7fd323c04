using UnityEngine;
public class ScrollViewListVertical : MonoBehaviour { }
