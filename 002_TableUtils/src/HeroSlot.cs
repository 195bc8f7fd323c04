/*
 * Holds the scene references and data for one hero slot (portrait, selection image, star images,
 * hero and slot number) and has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;


public class HeroSlot : MonoBehaviour
{
	[SerializeField] public GameObject      HeroPortrait;
    [SerializeField] public GameObject		_selectedImage;
	[SerializeField] public Image[]			_star;


    public HeroData _heroData;
    public int SlotNumber;
    GameObject _draggingHeroSlot;


    void Start()
    {
    }
}
