using System;
using System.Collections.Generic;
using SimpleJSON;

// 채팅 서버가 없으므로 보낸 대화와 알림을 채널(탭)별로 보관하고 받은 것처럼 알린다.
public class ChatManager : MonoBehaviourSingleton<ChatManager>
{
    private const int MaxChatCount = 100;

    public static event Action<MyEnum.ChatTabType, JSONNode> ReceivePublicChat_Handler;

    private readonly Dictionary<MyEnum.ChatTabType, List<JSONNode>> _chats = new Dictionary<MyEnum.ChatTabType, List<JSONNode>>();

    public List<JSONNode> GetChats(MyEnum.ChatTabType chatTabType)
    {
        List<JSONNode> chats;
        if (!_chats.TryGetValue(chatTabType, out chats))
        {
            chats = new List<JSONNode>();
            _chats.Add(chatTabType, chats);
        }
        return chats;
    }

    public void SendChat(MyEnum.ChatTabType chatTabType, string msg)
    {
        JSONNode jData = CreateChat(chatTabType == MyEnum.ChatTabType.Guild ? MyEnum.PublicChatType.GuildTalk : MyEnum.PublicChatType.Talk);
        jData["Msg"] = msg;
        OnReceiveChat(chatTabType, jData, true);
    }

    public void SendPublicChat_GetHeroBySomeWhere(string getFrom, string heroIndex, int evolveGrade)
    {
        JSONNode jData = CreateChat(MyEnum.PublicChatType.GetHeroBySomeWhere);
        jData["GetFrom"] = getFrom;
        jData["HeroIndex"] = heroIndex;
        jData["EvolveGrade"].AsInt = evolveGrade;
        OnReceiveChat(MyEnum.ChatTabType.Public, jData, true);
    }

    public void SendPublicChat_GetEquipmentBySomeWhere(string getFrom, string equipmentIndex, int evolveGrade)
    {
        JSONNode jData = CreateChat(MyEnum.PublicChatType.GetEquipmentBySomeWhere);
        jData["GetFrom"] = getFrom;
        jData["EquipmentIndex"] = equipmentIndex;
        jData["EvolveGrade"].AsInt = evolveGrade;
        OnReceiveChat(MyEnum.ChatTabType.Public, jData, true);
    }

    public void OnReceiveChat(MyEnum.ChatTabType chatTabType, JSONNode jData, bool bNotify)
    {
        List<JSONNode> chats = GetChats(chatTabType);
        chats.Add(jData);
        if (chats.Count > MaxChatCount)
        {
            chats.RemoveAt(0);
        }
        if (bNotify && ReceivePublicChat_Handler != null)
        {
            ReceivePublicChat_Handler(chatTabType, jData);
        }
    }

    private static JSONNode CreateChat(MyEnum.PublicChatType publicChatType)
    {
        JSONNode jData = new JSONClass();
        jData["ChatType"] = publicChatType.ToString();
        jData["Nickname"] = MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value;
        jData["Language"] = ConstVar.SupportSystemLanguages_AsString[SystemSetting.SystemLanguage];
        return jData;
    }
}
