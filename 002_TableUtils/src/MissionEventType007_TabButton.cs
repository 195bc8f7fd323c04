/*
 * A tab button for a mission event day that carries three indicator objects: alarm, lock and
 * all-rewarded. Their active states serve as the tab's state and all start off in Awake. While
 * locked, selection is refused with a message.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionEventType007_TabButton : TabButton
{
    public GameObject _alarm;
    public GameObject _lock;
    public GameObject _allRewarded;

    public bool IsAlarmOn()
    {
        return this._alarm.activeSelf;
    }

    protected override void Awake()
    {
        base.Awake();
        _alarm.SetActive(false);
        _lock.SetActive(false);
        _allRewarded.SetActive(false);
    }

    public void SetAlarm(bool bActive)
    {
        _alarm.SetActive(bActive);
    }

    public bool IsLock()
    {
        return _lock.activeSelf;
    }

    /// <summary>
    /// Returns true only when the lock state actually changes, so callers can act on transitions
    /// alone.
    /// </summary>
    public bool SetLock(bool bActive)
    {
        if (_lock.activeSelf != bActive)
        {
            _lock.SetActive(bActive);
            return true;
        }
        return false;
    }

    public void SetAllRewarded(bool bActive)
    {
        _allRewarded.SetActive(bActive);
    }

    /// <summary>
    /// A locked tab shows the day-locked message and refuses selection.
    /// </summary>
    public override bool TrySelect()
    {
        if (_lock.activeSelf)
        {
            MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("MissionEventType007_DayLocked");
            return false;
        }
        return true;
    }
}
