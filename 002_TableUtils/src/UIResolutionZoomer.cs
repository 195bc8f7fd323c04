/*
 * On Awake, records the RectTransform's starting size, then scales it uniformly to fill the full
 * screen while keeping its aspect ratio.
 */
using UnityEngine;

public class UIResolutionZoomer : MonoBehaviour
{
    private float _initWidth;
    private float _initHeight;

    private void Awake()
    {
        _initWidth = GetComponent<RectTransform>().GetWidth();
        _initHeight = GetComponent<RectTransform>().GetHeight();
        Init();
    }

    // 해당 UI의 RecTransform을 현재 Resolution에 맞춰서 비율을 유지한 채 크기를 확대/축소 해준다.
    private void Init()
    {
        // This local constant turns the safe area off, so the full screen size is used.
        bool useSafeArea = false;
        float currentScreenHeight = useSafeArea ? ConstVar.CurrentScreenSafeHeight : ConstVar.CurrentScreenHeight;
        float currentScreenWidth = useSafeArea ? ConstVar.CurrentScreenSafeWidth : ConstVar.CurrentScreenWidth;

        float initRatio = _initHeight / _initWidth;
        float ratio = currentScreenHeight / currentScreenWidth;

        float zoomScale = 1;
        // Example: a 1080x1920 design (ratio 1.78) on a 1080x2400 screen (ratio 2.22) takes the
        // else branch, scale 2400/1920 = 1.25, giving 1350x2400.
        if (ratio == initRatio)
        {
            // 비율이 같을 때
        }
        else if (ratio < initRatio)
        {
            // Width가 기준일때
            zoomScale = currentScreenWidth / _initWidth;
        }
        else
        {
            // Height가 기준일때
            zoomScale = currentScreenHeight / _initHeight;
        }

        RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
        rectTransform.SetWidth(_initWidth * zoomScale);
        rectTransform.SetHeight(_initHeight * zoomScale);
    }
}
