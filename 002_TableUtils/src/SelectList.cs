using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class SelectList : MonoBehaviour
{
    [Serializable]
    public class ListItemData
    {
        public ExtendButton Button;
        public GameObject SelectedObject;
        public bool Use = true;
    }

    public class CanSelectCallbackInfo
    {
        public Action OnYes;
    }

    public ListItemData[] ListItemData_;
    public string CanSelectMessage;
    public string OnSelectMessage;

    private void Awake()
    {
        for (int i = 0; i < ListItemData_.Length; ++i)
        {
            int index = i;
            ListItemData_[i].Button.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => TrySelect(index));
        }
    }

    public void SetUse(int index, bool use)
    {
        ListItemData_[index].Use = use;
        ListItemData_[index].Button.interactable = use;
    }

    public void SelectUiOnly(int index)
    {
        for (int i = 0; i < ListItemData_.Length; ++i)
            ListItemData_[i].SelectedObject.SetActive(i == index);
    }

    private void TrySelect(int index)
    {
        if (!ListItemData_[index].Use)
            return;

        Action select = () =>
        {
            SelectUiOnly(index);
            SendMessageUpwards(OnSelectMessage, index);
        };

        if (string.IsNullOrEmpty(CanSelectMessage))
            select();
        else
            SendMessageUpwards(CanSelectMessage, new object[] { index, new CanSelectCallbackInfo { OnYes = select } });
    }

    private void SendMessageUpwards(string message, object value)
    {
        if (string.IsNullOrEmpty(message))
            return;
        for (Transform t = transform; t != null; t = t.parent)
            t.gameObject.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
    }
}
