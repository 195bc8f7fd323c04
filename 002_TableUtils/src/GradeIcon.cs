using System;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class GradeIcon : MonoBehaviour
{
    public AtlasRawImage Icon;
    public GameObject NewMark;

    public void Init(JSONNode gradeInfo, bool isNew = false, Action onBaseLoadComplete = null)
    {
        Singleton<TextureAtlasManager>.Instance.GetImage(TextureAtlasManager.KIND.GRADE, "GuildWarGrade_" + gradeInfo["Index"].Value, Icon);
        NewMark.SetActive(isNew);
        if (onBaseLoadComplete != null)
            onBaseLoadComplete();
    }
}
