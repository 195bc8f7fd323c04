using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class GuildMarkIconListItem : MonoBehaviour
{
    public ExtendButton Button;
    public PrefabAttacher GuildMarkIconAttacher;
    public GameObject SelectedObject;

    public bool Selected
    {
        get { return SelectedObject.activeSelf; }
        set { SelectedObject.SetActive(value); }
    }

    public void SetData(JSONNode guildMarkIcon)
    {
        GuildMarkIconAttacher.Get<GuildMarkIcon>().SetData(guildMarkIcon);
        Selected = false;
    }
}
