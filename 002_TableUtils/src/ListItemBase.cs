using UnityEngine;
using UnityEngine.UI;

// 스크롤 목록의 아이템. EnableCulling 이면 매 프레임 스크롤 뷰포트 밖에 있는 동안 그리지 않는다(cull).
public class ListItemBase : MonoBehaviour
{
    private bool _enableCulling;
    private ScrollRect _scrollRect;
    private readonly Vector3[] _itemCorners = new Vector3[4];
    private readonly Vector3[] _viewportCorners = new Vector3[4];

    public bool EnableCulling
    {
        get { return _enableCulling; }
        set
        {
            _enableCulling = value;
            if (!value)
                SetCull(false);
        }
    }

    void LateUpdate()
    {
        if (!_enableCulling)
            return;

        if (_scrollRect == null)
            _scrollRect = GetComponentInParent<ScrollRect>();
        if (_scrollRect == null)
            return;

        RectTransform viewport = _scrollRect.viewport != null ? _scrollRect.viewport : _scrollRect.GetComponent<RectTransform>();
        ((RectTransform)transform).GetWorldCorners(_itemCorners);
        viewport.GetWorldCorners(_viewportCorners);

        bool outside = _itemCorners[2].x < _viewportCorners[0].x || _itemCorners[0].x > _viewportCorners[2].x
            || _itemCorners[2].y < _viewportCorners[0].y || _itemCorners[0].y > _viewportCorners[2].y;
        SetCull(outside);
    }

    void SetCull(bool cull)
    {
        foreach (CanvasRenderer canvasRenderer in GetComponentsInChildren<CanvasRenderer>(true))
            canvasRenderer.cull = cull;
    }
}
