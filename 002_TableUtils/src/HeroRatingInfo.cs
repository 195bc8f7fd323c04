/*
 * Shows one labelled hero rating as text truncated to one decimal and as a star bar whose full
 * strip is rating/5 of the empty strip, so 3.87 shows "3.8" and fills 77.4% of the width.
 */
using System;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UniRx;


public class HeroRatingInfo : MonoBehaviour
{
    [SerializeField] public CustomText Name;
    [SerializeField] public CustomText Rating;
    [SerializeField] public RectTransform EmptyStar;
    [SerializeField] public RectTransform FullStar;


    public void Init(string name, float rating)
    {
        Name.SetText(name);
        Rating.SetText(Math.Truncate(rating * 10) / 10d + "");
        FullStar.SetWidth(EmptyStar.GetWidth() * rating / 5f);
    }
}
