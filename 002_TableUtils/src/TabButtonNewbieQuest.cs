using UnityEngine;

public class TabButtonNewbieQuest : TabButton
{
    public GameObject LockContainer;
    public GameObject AllRewardedObject;

    // 잠김 상태가 바뀌었으면 true
    public bool SetLock(bool isLock)
    {
        bool isChanged = LockContainer.activeSelf != isLock;
        LockContainer.SetActive(isLock);
        return isChanged;
    }

    public void SetAllRewarded(bool isAllRewarded)
    {
        AllRewardedObject.SetActive(isAllRewarded);
    }

    public override bool TrySelect()
    {
        if (LockContainer.activeSelf)
        {
            MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("NewbieQuest_Locked");
            return false;
        }
        return true;
    }
}
