/*
 * Shows a multiplier such as "x1.5" and picks the icon sprite by using the type's int value as an
 * array index.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeEventRateUpIcon : MonoBehaviour {

    public Sprite[] TimeEventRateUpTypeSprite;

    public CustomText RateUpText;
    public Image RateUpIconImage;

    public void SetRate(MyEnum.TimeEventRateUpType hotTimeEventRateType, float rate)
    {
        RateUpText.text = string.Format("x{0}", rate.ToString("0.##"));
        RateUpIconImage.sprite = TimeEventRateUpTypeSprite[(int)hotTimeEventRateType];
    }
}
