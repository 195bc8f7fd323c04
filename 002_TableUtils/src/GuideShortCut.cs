/*
 * Popup that closes itself, or, via the shortcut button, hands the "QuickMenuIndex" value from the
 * JSON in its first data item to QuestInfoButton and then closes. ApplyData stores that JSON, and
 * OnEnable subscribes both buttons.
 */
using System;
using SimpleJSON;
using UniRx;
using UnityEngine.UI;
using UnityEngine;

public class GuideShortCut : PopupBase
{
    #region UnityMethod
    private void OnEnable()
    {
        // Until data is applied, no button subscriptions are made; TakeUntilDisable drops them on
        // disable, so each enable subscribes once.
        if (!_isApplyDataComplete)
        {
            return;
        }
        CloseButton
            .OnClickAsObservable()
            .TakeUntilDisable(this)
            .Subscribe(_ => ClosePopup());

        ShortCutButton.OnClickAsObservable()
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                // Without the key, clicking does nothing and the popup stays open.
                if (!jGuideSubInfoParams.ContainsKey("QuickMenuIndex"))
                {
                    return;
                }
                // If processing throws, the exception is swallowed and the popup stays open.
                try
                {
                    QuestInfoButton.ProcessQuickMenuInfo(jGuideSubInfoParams["QuickMenuIndex"]);

                    ClosePopup();
                }
                catch
                {
                    //ignored
                }
            });
    }
    #endregion UnityMethod

    #region MethodA
    protected override void ApplyData()
    {
        base.ApplyData();
        // The first data item must be a JSONNode, or this cast throws.
        jGuideSubInfoParams = (JSONNode)_data[0];
    }
    #endregion MethodA

    #region MemberVariables
    public ExtendButton CloseButton;
    public ExtendButton ShortCutButton;

    private JSONNode jGuideSubInfoParams;
    #endregion MemberVariables
}
