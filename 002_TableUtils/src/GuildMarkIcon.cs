using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class GuildMarkIcon : MonoBehaviour
{
    public Image MarkImage;
    public CustomText GuildNameText;

    public JSONNode GuildMarkInfo { get; private set; }

    public void SetData(JSONNode guildMarkInfo)
    {
        GuildMarkInfo = guildMarkInfo;
        MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite(guildMarkInfo["ImageName"].Value, MarkImage);
        MarkImage.SetActive(true);
    }

    public void SetByGuildInfo(GuildInfo guildInfo)
    {
        GuildNameText.text = guildInfo.GuildName;
        MarkImage.SetActive(true);
    }

    public void SetNoGuild()
    {
        GuildNameText.SetText("{NoGuild}");
        MarkImage.SetActive(false);
    }

    public void Clear()
    {
        GuildMarkInfo = null;
        GuildNameText.text = string.Empty;
        MarkImage.SetActive(false);
    }
}
