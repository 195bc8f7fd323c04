using UnityEngine;

public class MissionEventParentPanel : MonoBehaviour
{
    public virtual void Init(string timeEventId)
    {
    }

    public virtual void OnShowPanel()
    {
    }
}
