/*
 * On each enable, shows or hides the notice button according to the TimeReward notice condition.
 * It also subscribes the button's click to open the account popup on its TimeReward tab, and the
 * subscription ends when the object is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SimpleJSON;
using UniRx;

public class TimeRewardNotice : MonoBehaviour {
    public ExtendButton NoticeButtonContainer;

    void OnEnable()
    {
        UpdateUI();
        NoticeButtonContainer.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ =>
        {
            // 팝업.
            var popup = new PopupWindow.PopupCreateData(MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON);
            popup._closeType = MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON;
            MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("AccountPopup", "{MasterSetting}", new object[] { MyEnum.AccountPopupTabType.TimeReward }, popup);
        })
        .AddTo(this);
    }

    public void UpdateUI()
    {
        if (Util.CheckNoticeCondition(MyEnum.NoticeConditionType.TimeReward))
        {
            NoticeButtonContainer.SetActive(true);
        }
        else
        {
            NoticeButtonContainer.SetActive(false);
        }
    }
}
