/*
 * Raid act tab that stores its act number and unlock-condition name, and refuses selection while
 * its lock overlay is shown, reporting why through a dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using SimpleJSON;
using UniRx;

public class TabButtonRaid : TabButton
{
    private int _raidAct;
    public int RaidAct
    {
        get { return _raidAct; }
        set { _raidAct = value; }
    }

    private string _unlockConditionGameName;
    public GameObject LockContainer;
    public Image SelectedImage;

    void OnEnable()
    {
    }

    public void InitOnce(string index, string unlockConditionGameName)
    {
        // int.Parse throws when the index is not numeric.
        _raidAct = int.Parse(index);
        _unlockConditionGameName = unlockConditionGameName;
    }


    /// <summary>
    /// Returns true only when the lock state actually changes, so a repeated call with the same
    /// value returns false.
    /// </summary>
    public bool SetLock(bool isLock)
    {
        var isActiveChange = false;

        if (LockContainer.activeSelf != isLock)
        {
            isActiveChange = true;
        }

        LockContainer.SetActive(isLock);
        return isActiveChange;
    }

    public bool IsSelectable()
    {
        if (LockContainer.activeSelf)
            return false;

        return true;
    }

    public override bool TrySelect()
    {
        if (!IsSelectable())
        {
            // 선행 Act이 클리어되지 않아서 잠김에 대한 메시지
            MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("RaidLocked", _unlockConditionGameName);
            return false;
        }

        return true;
    }
}
