using UnityEngine;
public class AtlasRawImageAttacher : MonoBehaviour { }
