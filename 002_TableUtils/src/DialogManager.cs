using System;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class DialogManager : MonoBehaviourSingleton<DialogManager>
{
    private const string UIPrefabPath = "Prefabs/UI/";

    public PopupWindow CreatePopup(string popupName, string title = "", object[] data = null, PopupWindow.PopupCreateData popupCreateData = null, bool unique = false)
    {
        string windowName = popupName.Substring(popupName.LastIndexOf('/') + 1);
        if (unique)
            Destroy(windowName);

        PopupWindow popupWindow = Instantiate(Resources.Load<GameObject>(UIPrefabPath + "PopupWindow"), transform).GetComponent<PopupWindow>();
        popupWindow.name = windowName;
        popupWindow.Init(title, popupCreateData);

        GameObject prefab = Resources.Load<GameObject>(popupName.Contains("/") ? popupName : UIPrefabPath + "Popup/" + popupName);
        GameObject popup = Instantiate(prefab, popupWindow.Content);
        popup.name = windowName;
        PopupBase popupBase = popup.GetComponent<PopupBase>();
        if (popupBase != null)
        {
            popup.SetActive(false);
            popupBase.SetData(data);
            popup.SetActive(true);
        }

        return popupWindow;
    }

    public MessageWindow CreateCustomMessage(string title, string message, MessageWindow.TYPE type, Action onConfirmCB = null, Action onCancelCB = null)
    {
        MessageWindow messageWindow = Instantiate(Resources.Load<GameObject>(UIPrefabPath + "MessageWindow"), transform).GetComponent<MessageWindow>();
        messageWindow.Init(title, message, type, onConfirmCB, onCancelCB);
        return messageWindow;
    }

    public MessageWindow CreateMessage(string messageKey, params object[] args)
    {
        return CreateCustomMessage(string.Empty, CustomText.translateTextWithParams("{" + messageKey + "}", args), MessageWindow.TYPE.MB_OK);
    }

    public MessageWindow CreateMessageWithAction(string messageKey, Action onConfirm, Action onCancel = null, params object[] args)
    {
        string message = CustomText.translateTextWithParams("{" + messageKey + "}", args);
        return CreateCustomMessage(string.Empty, message, onConfirm != null ? MessageWindow.TYPE.MB_YESNO : MessageWindow.TYPE.MB_OK, onConfirm, onCancel);
    }

    public static void CreateYesNoPopup(string title, string message, Action onYes)
    {
        Instance.CreateCustomMessage(title, message, MessageWindow.TYPE.MB_YESNO, onYes);
    }

    public static void CreateCommonRewardPopup(string title, string message, JSONNode data, bool rewardAllInClose = false, string addBySomeWhere = "", bool rewardTextConvertCoin = false, Action onClose = null)
    {
        var popupCreateData = new PopupWindow.PopupCreateData(MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON, onClose, rewardAllInClose, rewardTextConvertCoin);
        var rewards = data["Rewards"].Childs.ToList();
        Instance.CreatePopup("CommonRewardSimplePopup", title, new object[] { rewards, CustomText.translateText(message), addBySomeWhere }, popupCreateData);
    }

    public static void CreateCostConfirmPopup(string title, string message, int cost, MyEnum.CostType costType, Action onConfirm, Action onCancel = null)
    {
        Instance.CreatePopup("CostConfirmPopup", title, new object[] { message, cost, costType, onConfirm, onCancel });
    }

    public static void CreateBuyShopProductConfirmPopup(string title, object[] data, PopupWindow.PopupCreateData popupCreateData)
    {
        Instance.CreatePopup("BuyShopProductConfirmPopup", title, data, popupCreateData);
    }

    public static void CreateRankingRewardListPopup(string fixedRankRewardsTableName, string ratedRankRewardsTableName, string title)
    {
        Instance.CreatePopup("RankingRewardListPopup", title, new object[] { fixedRankRewardsTableName, ratedRankRewardsTableName });
    }

    public PopupWindow GetPopupWindow(string popupName)
    {
        return GetComponentsInChildren<PopupWindow>(true).LastOrDefault(popupWindow => popupWindow.name == popupName);
    }

    public void Destroy(string popupName)
    {
        foreach (PopupWindow popupWindow in GetComponentsInChildren<PopupWindow>(true).Where(popupWindow => popupWindow.name == popupName))
            popupWindow.CloseManually();
    }

    public void DestroyAllPopupWindow()
    {
        foreach (PopupWindow popupWindow in GetComponentsInChildren<PopupWindow>(true))
        {
            MonoBehaviourSingleton<PanelLayerManager>.Instance.RemovePanel(popupWindow.gameObject);
            Destroy(popupWindow.gameObject);
        }
        foreach (MessageWindow messageWindow in GetComponentsInChildren<MessageWindow>(true))
        {
            MonoBehaviourSingleton<PanelLayerManager>.Instance.RemovePanel(messageWindow.gameObject);
            Destroy(messageWindow.gameObject);
        }
    }

    public void SetSortingLayerAsTopMostByHierarchyOrder(GameObject target, bool includeChildren)
    {
        target.transform.SetAsLastSibling();
    }

    public bool TrySkipBlockInputAndEffect()
    {
        return false;
    }
}
