/*
 * Each frame, a press of Escape walks a fixed priority chain of UI states, and the first state
 * that matches consumes the key and returns. The order decides which screen reacts when several
 * are open. If nothing matches, the chain ends by opening a quit confirmation. The
 * bShowMessageQuit flag records whether that confirmation is pending: ShowMessageQuit sets it and
 * its callbacks clear it. In tutorial battles and guide-locked states, a second Escape hides the
 * current panel instead of opening another prompt.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;

public partial class CustomEventSystem
{
    /// <summary>
    /// Set by ShowMessageQuit and cleared by the confirm, cancel or error callback. Only the
    /// tutorial and locked-guide branches read it.
    /// </summary>
    bool bShowMessageQuit = false;

	public void Update ()
	{
		if (Input.GetKeyDown (KeyCode.Escape)) {
			// The open pause panel is checked first so Escape resumes play. The closed case near
			// the end of the chain opens pause, so Escape toggles it.
			if (MonoBehaviourSingleton<Battle_Panel_Play>.IsCreated () && MonoBehaviourSingleton<Battle_Panel_Play>.Instance.PausePanel_.Root.activeSelf) {
				MonoBehaviourSingleton<Battle_Panel_Play>.Instance.PausePanel_.ContinueButton.onClick.Invoke ();
				return;
			}
			// A displaying talk box takes Escape before any guide, tooltip or panel handling.
			if (MonoBehaviourSingleton<TalkBox>.IsCreated() && MonoBehaviourSingleton<TalkBox>.Instance.IsDisplaying()) {
				MonoBehaviourSingleton<TalkBox>.Instance.OnEscape();
				return;
			}
            // In a tutorial battle Escape never pauses or closes battle panels. The first press
            // shows the quit prompt, and a press while it is pending hides the current panel.
            if (MonoBehaviourSingleton<Battle_Panel_Play>.IsCreated() && MonoBehaviourSingleton<MyRoomInfo>.IsCreated()
			    && MonoBehaviourSingleton<MyRoomInfo>.Instance.GameMode == MyEnum.GAME_MODE.Tutorial) {
                if (!bShowMessageQuit)
                {
                    ShowMessageQuit();
                }
                else
                {
                    MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel();
                }
                return;
			}
			// Same two-step behaviour as the tutorial case while the guide keeps buttons locked.
			if (MonoBehaviourSingleton<GuideManager>.Instance.IsButtonLocked ()) {
                if (!bShowMessageQuit)
                {
                    ShowMessageQuit();
                }
                else
                {
                    MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel();
                }
                return;
            }
            if (MonoBehaviourSingleton<GuideManager>.Instance.IsButtonFocused ()) {
				MonoBehaviourSingleton<GuideManager>.Instance.DestroyFocusedButton ();
				return;
			}
			// RemoveAllTooltip's return value decides whether Escape was used up; if no tooltip
			// was removed, the chain continues.
			if (MonoBehaviourSingleton<TooltipManager>.Instance.RemoveAllTooltip ()) {
				return;
			}
			if (MonoBehaviourSingleton<NavigationPanel>.Instance != null
			         && MonoBehaviourSingleton<NavigationPanel>.Instance.gameObject.activeSelf) {
                // Only the Close and Opened states react; any other state falls through to the
                // later checks.
                if (MonoBehaviourSingleton<NavigationPanel>.Instance.State == NavigationPanel.StateType.Close
                         || MonoBehaviourSingleton<NavigationPanel>.Instance.State == NavigationPanel.StateType.Opened){
                    // A synthetic pointer click is sent to CloseButton, so its click handlers run
                    // as if it were tapped.
                    ExecuteEvents.Execute(
                    MonoBehaviourSingleton<NavigationPanel>.Instance.CloseButton,
                            new PointerEventData(EventSystem.current),
                              ExecuteEvents.pointerClickHandler);
                    return;
				}
			}	
            if (MonoBehaviourSingleton<PanelLayerManager>.IsCreated ()) {
                var curPanel = MonoBehaviourSingleton<PanelLayerManager>.Instance.GetCurrentPanel();
                if (curPanel != null)
                {
                    var popupWindow = curPanel.GetComponent<PopupWindow>();
                    if (popupWindow != null)
                    {
                        // These popups are matched by name suffix and are never closed by Escape;
                        // the quit prompt is offered instead.
                        if (popupWindow.name.EndsWith("WorldMaintenancePopup")
                            || popupWindow.name.EndsWith("WorldWaitingPopup"))
                        {
                            ShowMessageQuit();
                            return;
                        }
                    }
                }
            }
            // The dialog manager may use this press to skip a blocking input or effect, which
            // stops the chain.
            if (MonoBehaviourSingleton<DialogManager>.IsCreated() && MonoBehaviourSingleton<DialogManager>.Instance.TrySkipBlockInputAndEffect()) {
                return;
            }
            if (MonoBehaviourSingleton<PanelLayerManager>.IsCreated())
            {
                // 编队界面有时候 Key Back Receiver 是 Null，导致没法靠 Key Back Handler 关闭。
                GameObject curPanel = MonoBehaviourSingleton<PanelLayerManager>.Instance.GetCurrentPanel();
                if (null != curPanel)
                {
                    // Only popup and message windows are hidden here. If HideCurrentPanel returns
                    // false, the chain continues to the battle and feature panels below.
                    if (null != curPanel.GetComponent<PopupWindow>() || null != curPanel.GetComponent<MessageWindow>())
                    {
                        if (MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel())
                            return;
                    }
                }
            }
            // The world-map exit is tried before the plain exit, so it wins when both buttons are
            // active; the bid panel follows the same order.
            if (MonoBehaviourSingleton<Battle_Panel_Result>.IsCreated () && MonoBehaviourSingleton<Battle_Panel_Result>.Instance._exitToWorldMapButton.IsActive ()) {
				MonoBehaviourSingleton<Battle_Panel_Result>.Instance._exitToWorldMapButton.onClick.Invoke ();
				return;
			}
			if (MonoBehaviourSingleton<Battle_Panel_Result>.IsCreated () && MonoBehaviourSingleton<Battle_Panel_Result>.Instance._exitButton.IsActive ()) {
				MonoBehaviourSingleton<Battle_Panel_Result>.Instance._exitButton.onClick.Invoke ();
				return;
			}
			if (MonoBehaviourSingleton<Battle_Panel_Bid>.IsCreated () && MonoBehaviourSingleton<Battle_Panel_Bid>.Instance.ExitToWorldMapButton.IsActive ()) {
				MonoBehaviourSingleton<Battle_Panel_Bid>.Instance.ExitToWorldMapButton.onClick.Invoke ();
				return;
			}
			if (MonoBehaviourSingleton<Battle_Panel_Bid>.IsCreated () && MonoBehaviourSingleton<Battle_Panel_Bid>.Instance.ExitButton.IsActive ()) {
				MonoBehaviourSingleton<Battle_Panel_Bid>.Instance.ExitButton.onClick.Invoke ();
				return;
			}
			if (MonoBehaviourSingleton<WaitingPanel>.IsCreated () && MonoBehaviourSingleton<WaitingPanel>.Instance.gameObject.activeSelf) {
				MonoBehaviourSingleton<WaitingPanel>.Instance.CancelButton.onClick.Invoke ();
				return;
			}
			if (MonoBehaviourSingleton<CastleAttackPanel>.IsCreated () && MonoBehaviourSingleton<CastleAttackPanel>.Instance.gameObject.activeSelf) {
				MonoBehaviourSingleton<CastleAttackPanel>.Instance.GiveUpButton.onClick.Invoke ();
				return;
			}
			if (MonoBehaviourSingleton<CastleAttackResultPanel>.IsCreated () && MonoBehaviourSingleton<CastleAttackResultPanel>.Instance.gameObject.activeSelf) {
				MonoBehaviourSingleton<CastleAttackResultPanel>.Instance.ExitButton.onClick.Invoke ();
				return;
			}
			if (MonoBehaviourSingleton<RaidGameReadyPanel>.IsCreated () && MonoBehaviourSingleton<RaidGameReadyPanel>.Instance.gameObject.activeSelf) {
				MonoBehaviourSingleton<RaidGameReadyPanel>.Instance.GlobalBackwardButton.onClick.Invoke ();
				return;
			}
			// The summon result panel is skipped while the hero summon success panel is active, so
			// Escape never reaches the result panel while the success panel shows.
			if (!(MonoBehaviourSingleton<HeroSummonSuccessPanel>.IsCreated () && MonoBehaviourSingleton<HeroSummonSuccessPanel>.Instance.gameObject.activeSelf)
			    && MonoBehaviourSingleton<SummonResultPanel>.IsCreated () && MonoBehaviourSingleton<SummonResultPanel>.Instance.gameObject.activeSelf) {
				MonoBehaviourSingleton<SummonResultPanel>.Instance.GlobalBackwardButton.onClick.Invoke ();
				return;
			}
            if (MonoBehaviourSingleton<RandomArenaPanel>.IsCreated() 
                        && MonoBehaviourSingleton<RandomArenaPanel>.Instance.RandomArenaRewardPanel.gameObject.activeSelf) {
                MonoBehaviourSingleton<RandomArenaPanel>.Instance.RandomArenaRewardPanel.OnBackward();
                return;
            }
            // Reached only when the pause panel is closed, because the open case returned at the
            // top of the chain.
            if (MonoBehaviourSingleton<Battle_Panel_Play>.IsCreated () && !MonoBehaviourSingleton<Battle_Panel_Play>.Instance.PausePanel_.Root.activeSelf) {
				MonoBehaviourSingleton<Battle_Panel_Play>.Instance._topButtons.PauseButton.onClick.Invoke ();
				return;
			}
			// TryToClick reports whether the global back button handled the press.
			if (MonoBehaviourSingleton<GlobalBackwardButton>.IsCreated () && MonoBehaviourSingleton<GlobalBackwardButton>.Instance.TryToClick ()) {
                return;
            }
            // Nothing above consumed Escape, so the quit prompt is the default.
            ShowMessageQuit();
        }
	}

    /// <summary>
    /// The flag is set before either prompt opens. Stove accounts use StoveHandler's exit popup: a
    /// result quits and an error only clears the flag. The subscription ends when this component is
    /// disabled and is disposed with it. Other accounts get a "ConfirmFinalExit" dialog whose
    /// confirm action quits and whose cancel action clears the flag.
    /// </summary>
    private void ShowMessageQuit()
    {
        this.bShowMessageQuit = true;

        if (MyAuthInfo.IsStoveAccountType())
        {
            MonoBehaviourSingleton<StoveHandler>.Instance.ShowExitPopup_AsObservable()
                .TakeUntilDisable(this)
                .Subscribe(
                    new System.Action<JSONNode>( (JSONNode jResult) =>
                    {
                        bShowMessageQuit = false;
                        Quit();
                    }),
                    new System.Action<System.Exception>((System.Exception e) =>
                    {
                        bShowMessageQuit = false;
                    }))
                .AddTo(this);
        }
        else
        {
            MonoBehaviourSingleton<DialogManager>.Instance.CreateMessageWithAction(
                "ConfirmFinalExit", () =>
                {
                    bShowMessageQuit = false;
                    Quit();
                }, () =>
                {
                    bShowMessageQuit = false;
                });
        }
    }

    /// <summary>
    /// Both confirm paths in ShowMessageQuit end here, after clearing the flag.
    /// </summary>
    private void Quit()
    {
        Util.ApplicationQuit();
    }
}
