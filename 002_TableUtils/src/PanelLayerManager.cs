using System;
using System.Collections.Generic;
using UnityEngine;

public class PanelLayerManager : MonoBehaviourSingleton<PanelLayerManager>
{
    private const string PanelPrefabPath = "Prefabs/UI/Panel/";

    private static readonly Dictionary<MyEnum.PanelType, string> _panelNames = new Dictionary<MyEnum.PanelType, string>
    {
        { MyEnum.PanelType.TranscendenceSuccess, "HeroTranscendenceSuccessPanel" },
        { MyEnum.PanelType.BattlePlay, "Battle_Panel_Play" },
        { MyEnum.PanelType.BattleResult, "Battle_Panel_Result" },
    };

    public static event Action<GameObject, bool> FocusHandler;
    public static event Action<GameObject, bool> UnfocusHandler;

    private readonly List<PanelSettingInfo> _panelSettingInfos = new List<PanelSettingInfo>();
    private readonly Dictionary<MyEnum.PanelType, GameObject> _panels = new Dictionary<MyEnum.PanelType, GameObject>();

    public void ShowPanel(MyEnum.PanelType panelType, Action onShown = null, params object[] args)
    {
        ShowScenePanel(GetPanel(panelType), onShown, args);
    }

    // 씬이 패널 레이어 아래에 가진 패널(PanelType 이 없는 것)도 같은 방식으로 보인다.
    public void ShowScenePanel(GameObject panel, Action onShown = null, params object[] args)
    {
        NotifyUnfocus(false);
        _panelSettingInfos.RemoveAll(info => info.CurrentPanel == panel);

        panel.SendMessage("ApplyData", args, SendMessageOptions.DontRequireReceiver);
        panel.transform.SetAsLastSibling();
        panel.SetActive(true);
        panel.SendMessage("OnEnableAfter_ByPanelLayerManager", null, SendMessageOptions.DontRequireReceiver);
        _panelSettingInfos.Add(new PanelSettingInfo(panel, true));

        if (onShown != null)
            onShown();

        NotifyFocus(false);
    }

    public bool HideCurrentPanel(bool focusNext = true)
    {
        if (_panelSettingInfos.Count == 0)
            return false;

        GameObject panel = GetCurrentPanel();
        var popupWindow = panel != null ? panel.GetComponent<PopupWindow>() : null;
        var messageWindow = panel != null ? panel.GetComponent<MessageWindow>() : null;

        NotifyUnfocus(true);
        _panelSettingInfos.RemoveAt(_panelSettingInfos.Count - 1);

        if (popupWindow != null)
            popupWindow.OnClickCloseButton();
        else if (messageWindow != null)
            messageWindow.Close(null);
        else if (panel != null)
            panel.SetActive(false);

        if (focusNext)
            NotifyFocus(false);
        return true;
    }

    public void HideTopOrAllSpecificPanels(GameObject panel)
    {
        if (GetCurrentPanel() == panel)
        {
            HideCurrentPanel();
            return;
        }

        _panelSettingInfos.RemoveAll(info => info.CurrentPanel == panel);
        panel.SetActive(false);
    }

    public void RemoveSpecificPanels_Except(MyEnum.PanelType panelType)
    {
        GameObject except = GetPanel(panelType);
        foreach (PanelSettingInfo info in _panelSettingInfos.ToArray())
        {
            if (info.CurrentPanel == except || !info.IsCurrentPanelFullScreen)
                continue;

            _panelSettingInfos.Remove(info);
            if (info.CurrentPanel != null)
                info.CurrentPanel.SetActive(false);
        }
    }

    public void HideAllPopupWindows()
    {
        while (_panelSettingInfos.Count > 0 && !GetCurrentPanelSettingInfo().IsCurrentPanelFullScreen)
            HideCurrentPanel(false);

        NotifyFocus(false);
    }

    public void AddPopupWindow(GameObject popupWindow)
    {
        NotifyUnfocus(false);
        _panelSettingInfos.Add(new PanelSettingInfo(popupWindow, false));
        NotifyFocus(false);
    }

    public void RemovePanel(GameObject panel)
    {
        bool wasCurrent = GetCurrentPanel() == panel;
        if (_panelSettingInfos.RemoveAll(info => info.CurrentPanel == panel) > 0 && wasCurrent)
            NotifyFocus(false);
    }

    public GameObject GetCurrentPanel()
    {
        PanelSettingInfo info = GetCurrentPanelSettingInfo();
        return info != null ? info.CurrentPanel : null;
    }

    public PanelSettingInfo GetCurrentPanelSettingInfo()
    {
        return _panelSettingInfos.Count > 0 ? _panelSettingInfos[_panelSettingInfos.Count - 1] : null;
    }

    public PanelSettingInfo GetPrevPanelSettingInfo()
    {
        return _panelSettingInfos.Count > 1 ? _panelSettingInfos[_panelSettingInfos.Count - 2] : null;
    }

    private GameObject GetPanel(MyEnum.PanelType panelType)
    {
        GameObject panel;
        if (_panels.TryGetValue(panelType, out panel) && panel != null)
            return panel;

        string panelName;
        if (!_panelNames.TryGetValue(panelType, out panelName))
            panelName = panelType + "Panel";

        Type type = Type.GetType(panelName);
        Type singletonType = type != null && typeof(MonoBehaviour).IsAssignableFrom(type) ? typeof(MonoBehaviourSingleton<>).MakeGenericType(type) : null;
        if (singletonType != null && singletonType.IsAssignableFrom(type) && (bool)singletonType.GetMethod("IsCreated").Invoke(null, null))
        {
            panel = ((Component)singletonType.GetProperty("Instance").GetValue(null, null)).gameObject;
        }
        else
        {
            panel = Instantiate(Resources.Load<GameObject>(PanelPrefabPath + panelName), transform);
            panel.name = panelName;
        }

        return _panels[panelType] = panel;
    }

    private void NotifyFocus(bool hidingAllPanels)
    {
        if (FocusHandler != null && GetCurrentPanel() != null)
            FocusHandler(GetCurrentPanel(), hidingAllPanels);
    }

    private void NotifyUnfocus(bool hidingAllPanels)
    {
        if (UnfocusHandler != null && GetCurrentPanel() != null)
            UnfocusHandler(GetCurrentPanel(), hidingAllPanels);
    }
}
