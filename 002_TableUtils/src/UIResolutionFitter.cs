/*
 * On Awake, centers this object's RectTransform anchors and pivot, then sizes it to the screen or
 * safe-area dimensions read from ConstVar.
 */
using UnityEngine;

public class UIResolutionFitter : MonoBehaviour
{
    public bool UseSafeArea = true;

    private void Awake()
    {
        Init();
    }

    // 해당 UI의 RecTransform을 현재 Resolution에 맞춰서 기준점과 기준점 크기를 계산 해준다.
    private void Init()
    {
        RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
        // Putting both anchors and the pivot at the center makes the size set below an absolute
        // size centered on the parent.
        rectTransform.anchorMin = new Vector2(.5f,.5f);
        rectTransform.anchorMax = new Vector2(.5f,.5f);
        rectTransform.pivot = new Vector2(.5f,.5f);
        if(UseSafeArea)
        {
            rectTransform.SetWidth(ConstVar.CurrentScreenSafeWidth);
            rectTransform.SetHeight(ConstVar.CurrentScreenSafeHeight);
        }
        else
        {
            rectTransform.SetWidth(ConstVar.CurrentScreenWidth);
            rectTransform.SetHeight(ConstVar.CurrentScreenHeight);
        }
    }
}
