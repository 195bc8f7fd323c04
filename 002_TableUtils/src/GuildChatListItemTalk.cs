using UnityEngine;
using UnityEngine.UI;

public class GuildChatListItemTalk : MonoBehaviour
{
    public CustomText RoleText;
    public CustomText NicknameText;
    public CustomText TalkText;

    public void Init(string role, string nickname, string talk)
    {
        RoleText.text = Util.FormatTranslationString("GuildMemberRole_" + role);
        NicknameText.text = nickname;
        TalkText.text = talk;
    }
}
