using UnityEngine;
public class PromotionMaterialIcon : MonoBehaviour { }
