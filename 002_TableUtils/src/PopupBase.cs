using UnityEngine;

public class PopupBase : MonoBehaviour
{
    protected object[] _data;
    protected bool _isApplyDataComplete;

    protected virtual void Awake()
    {
    }

    public void SetData(object[] data)
    {
        _data = data ?? new object[0];
        ApplyData();
        _isApplyDataComplete = true;
    }

    // 하위 팝업은 base.ApplyData() 다음부터 데이터가 적용된 것으로 본다.
    protected virtual void ApplyData()
    {
        _isApplyDataComplete = true;
    }

    protected void ClosePopup()
    {
        PopupWindow popupWindow = GetComponentInParent<PopupWindow>(true);
        if (popupWindow != null)
            popupWindow.OnClickCloseButton();
        else
            Destroy(gameObject);
    }
}
