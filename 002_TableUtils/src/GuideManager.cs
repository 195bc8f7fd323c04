using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

// 가이드: 가이드 표(GuideInfo)의 가이드는 시작 이벤트(StartEvent)에서 첫 단계부터 시작한다. 단계마다 표가 정한 가이드 패널
// (Prefab: FullScreen, FocusBtn, LockBtn)을 열어 글(Text)을 보이고 누를 버튼(Button: 가이드 태그나 이름)을 가리킨다.
// 그 버튼을 누르면 단계가 끝나고, 다음 단계는 그 버튼이 화면에 나올 때(WaitEvent 가 있으면 그 이벤트 뒤에) 열린다.
// 마지막 단계가 끝난 가이드는 끝난 가이드로 기억한다.
public class GuideManager : MonoBehaviourSingleton<GuideManager>
{
    private readonly HashSet<string> _occurredEvents = new HashSet<string>();
    private GameObject _focusedButton;     // 지금 단계의 가이드 패널
    private MyEnum.GuidePrefabType _focusedPrefabType;
    private JSONNode _guide;               // 진행 중인 가이드
    private int _step;
    private IDisposable _pressSubscription;

    // 가이드가 기다리는 이벤트(패널 열림/닫힘 등)가 일어났음을 알림
    public void OnWaitEvent(string eventName)
    {
        _occurredEvents.Add(eventName);
    }

    public void CheckAndStartMainGuide(string eventName)
    {
        OnWaitEvent(eventName);
        if (_guide != null)
            return;

        _guide = JSONManager.GetSJObject("GuideInfo", true).Childs
            .FirstOrDefault(guide => guide["StartEvent"].Value == eventName && !MonoBehaviourSingleton<MyAccountInfo>.Instance.GetBool(FinishedKey(guide)));
        _step = 0;
        ShowStep();
    }

    private void Update()
    {
        if (_guide != null && _focusedButton == null)
            ShowStep();
    }

    private static string FinishedKey(JSONNode guide)
    {
        return "GuideFinished_" + guide["Index"].Value;
    }

    private void ShowStep()
    {
        if (_guide == null)
            return;

        JSONArray steps = _guide["Steps"].AsArray;
        if (_step >= steps.Count)
        {
            MonoBehaviourSingleton<MyAccountInfo>.Instance.SetBool(FinishedKey(_guide), true);
            _guide = null;
            return;
        }

        JSONNode step = steps[_step];
        if (step.ContainsKey("WaitEvent") && !_occurredEvents.Contains(step["WaitEvent"].Value))
            return;

        var prefabType = (MyEnum.GuidePrefabType)Enum.Parse(typeof(MyEnum.GuidePrefabType), step["Prefab"].Value);
        string buttonName = step["Button"].Value;
        ExtendButton button = FindObjectsOfType<ExtendButton>()
            .FirstOrDefault(b => b.gameObject.activeInHierarchy && b.interactable && (b._guideTag == buttonName || b.name == buttonName));
        if (button == null && prefabType != MyEnum.GuidePrefabType.FullScreen)
            return;

        string path = ResourceManager.GetGuidePrefabPath(prefabType);
        GameObject panel = Instantiate((GameObject)MonoBehaviourSingleton<ResourceManager>.Instance.Load(path), MonoBehaviourSingleton<DialogManager>.Instance.transform);
        panel.name = path.Substring(path.LastIndexOf('/') + 1);
        switch (prefabType)
        {
            case MyEnum.GuidePrefabType.FocusBtn:
                GuideFocusButtonPanel focusButtonPanel = panel.GetComponent<GuideFocusButtonPanel>();
                focusButtonPanel.SetFinger(button.gameObject, false);
                focusButtonPanel.Init(step["Text"].Value, 0f, 0f, null, 0);
                break;
            case MyEnum.GuidePrefabType.LockBtn:
                GuideLockButtonPanel lockButtonPanel = panel.GetComponent<GuideLockButtonPanel>();
                lockButtonPanel.SetFinger(button.gameObject, false);
                lockButtonPanel.Init(step["Text"].Value, 0f, 0f, null, 0);
                break;
            default:
                button = panel.GetComponent<GuideFullScreenPanel>().SkipButton;
                break;
        }

        _focusedButton = panel;
        _focusedPrefabType = prefabType;
        if (_pressSubscription != null)
            _pressSubscription.Dispose();
        _pressSubscription = button.OnClickAsObservable().Take(1).Subscribe(_ => DestroyFocusedButton());
    }

    public bool IsButtonLocked()
    {
        return IsButtonFocused() && _focusedPrefabType == MyEnum.GuidePrefabType.LockBtn;
    }

    public bool IsButtonFocused()
    {
        return _focusedButton != null;
    }

    // 지금 단계를 끝낸다: 가이드 패널을 닫고 다음 단계로
    public void DestroyFocusedButton()
    {
        if (_pressSubscription != null)
            _pressSubscription.Dispose();
        _pressSubscription = null;
        if (_focusedButton != null)
            Destroy(_focusedButton);
        _focusedButton = null;
        if (_guide != null)
            _step++;
    }
}
