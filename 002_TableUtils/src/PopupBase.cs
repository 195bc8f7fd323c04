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

    protected virtual void ApplyData()
    {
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
