using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

// 길드 포인트 획득 방법: WayToGetGuildPointInfo 의 줄마다 방법과 얻는 포인트.
public class WayToGetGuildPointPopup : PopupBase
{
    public Transform Content;
    public CustomText WayTextPrefab;

    protected override void Awake()
    {
        base.Awake();

        foreach (JSONNode jWay in JSONManager.GetSJObject("WayToGetGuildPointInfo", true).Childs)
        {
            Instantiate(WayTextPrefab, Content).SetText(jWay["Description"].Value, jWay["GuildPoint"].AsInt);
        }
    }
}
