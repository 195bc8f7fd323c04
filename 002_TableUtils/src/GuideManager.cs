using System.Collections.Generic;
using UnityEngine;

public class GuideManager : MonoBehaviourSingleton<GuideManager>
{
    private readonly HashSet<string> _occurredEvents = new HashSet<string>();
    private GameObject _focusedButton;

    // 가이드가 기다리는 이벤트(패널 열림/닫힘 등)가 일어났음을 알림
    public void OnWaitEvent(string eventName)
    {
        _occurredEvents.Add(eventName);
    }

    public void CheckAndStartMainGuide(string eventName)
    {
        OnWaitEvent(eventName);
    }

    public bool IsButtonLocked()
    {
        return IsButtonFocused();
    }

    public bool IsButtonFocused()
    {
        return _focusedButton != null;
    }

    public void DestroyFocusedButton()
    {
        if (_focusedButton != null)
            Destroy(_focusedButton);
        _focusedButton = null;
    }
}
