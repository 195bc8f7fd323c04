using UnityEngine;
public class HeroRenderTexturePanel : MonoBehaviour { }
