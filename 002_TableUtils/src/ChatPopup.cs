using System;
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ChatPopup : PopupBase
{
    public ExtendButton PublicTabButton;
    public ExtendButton GuildTabButton;
    public InputField ChatInputField;
    public ExtendButton SendButton;
    public ExtendButton MacroButton;
    public Transform ChatListContainer;
    public ChatListItemTalk ChatListItemTalkPrefab;
    public GuildChatListItemTalk GuildChatListItemTalkPrefab;
    public ChatListItemMessage ChatListItemMessagePrefab;

    private MyEnum.ChatTabType _chatTabType = MyEnum.ChatTabType.Public;

    protected override void Awake()
    {
        base.Awake();
        ChatListItemTalkPrefab.SetActive(false);
        GuildChatListItemTalkPrefab.SetActive(false);
        ChatListItemMessagePrefab.SetActive(false);
    }

    protected override void ApplyData()
    {
        base.ApplyData();
        if (_data.Length > 0 && _data[0] != null)
        {
            _chatTabType = (MyEnum.ChatTabType)_data[0];
        }
    }

    private void OnEnable()
    {
        if (!_isApplyDataComplete)
        {
            return;
        }
        ChatManager.ReceivePublicChat_Handler += OnReceiveChat;

        PublicTabButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ => ChangeTab(MyEnum.ChatTabType.Public)).AddTo(this);
        GuildTabButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ => ChangeTab(MyEnum.ChatTabType.Guild)).AddTo(this);
        SendButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ => OnEndEditChat(true)).AddTo(this);
        ChatInputField.OnEndEditAsObservable().TakeUntilDisable(this).Subscribe(_ => OnEndEditChat(Input.GetKeyDown(KeyCode.Return))).AddTo(this);
        MacroButton.OnClickAsObservable()
            .TakeUntilDisable(this)
            .Subscribe(_ => MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("ChatMacroPopup", "{ChatMacro}"))
            .AddTo(this);

        if (MonoBehaviourSingleton<MyAccountInfo>.Instance.GuildInfo.Value == null)
        {
            _chatTabType = MyEnum.ChatTabType.Public;
        }
        ChangeTab(_chatTabType);
    }

    private void OnDisable()
    {
        ChatManager.ReceivePublicChat_Handler -= OnReceiveChat;
    }

    // bSend: 보내기 버튼, 매크로, 엔터로 끝난 입력만 보낸다
    public void OnEndEditChat(bool bSend)
    {
        string msg = ChatInputField.text.Trim();
        if (!bSend || string.IsNullOrEmpty(msg))
        {
            return;
        }
        Util.SetInputFieldText(ChatInputField, string.Empty);
        MonoBehaviourSingleton<ChatManager>.Instance.SendChat(_chatTabType, msg);
    }

    private void ChangeTab(MyEnum.ChatTabType chatTabType)
    {
        _chatTabType = chatTabType;
        bool hasGuild = MonoBehaviourSingleton<MyAccountInfo>.Instance.GuildInfo.Value != null;
        PublicTabButton.interactable = chatTabType != MyEnum.ChatTabType.Public;
        GuildTabButton.interactable = hasGuild && chatTabType != MyEnum.ChatTabType.Guild;
        ChatListContainer.DestroyAllChildren();
        foreach (JSONNode jData in MonoBehaviourSingleton<ChatManager>.Instance.GetChats(chatTabType))
        {
            AddChatListItem(jData);
        }
    }

    private void OnReceiveChat(MyEnum.ChatTabType chatTabType, JSONNode jData)
    {
        if (chatTabType == _chatTabType)
        {
            AddChatListItem(jData);
        }
    }

    private void AddChatListItem(JSONNode jData)
    {
        MyEnum.PublicChatType chatType;
        if (!Enum.TryParse(jData["ChatType"].Value, out chatType) || !Util.IsNeedToDisplayChat(chatType))
        {
            return;
        }
        GameObject go;
        if (chatType == MyEnum.PublicChatType.Talk)
        {
            var item = Instantiate(ChatListItemTalkPrefab, ChatListContainer);
            item.Init(jData["Nickname"].Value, jData["Msg"].Value);
            go = item.gameObject;
        }
        else if (chatType == MyEnum.PublicChatType.GuildTalk)
        {
            var item = Instantiate(GuildChatListItemTalkPrefab, ChatListContainer);
            GuildInfo guildInfo = MonoBehaviourSingleton<MyAccountInfo>.Instance.GuildInfo.Value;
            GuildMemberInfo memberInfo = guildInfo != null ? guildInfo.GetGuildMemberInfo(jData["Nickname"].Value) : null;
            item.Init(memberInfo != null ? memberInfo.Role : MyEnum.GuildMemberRoleType.Member.ToString(), jData["Nickname"].Value, jData["Msg"].Value);
            go = item.gameObject;
        }
        else
        {
            var item = Instantiate(ChatListItemMessagePrefab, ChatListContainer);
            InitMessage(item, chatType, jData);
            go = item.gameObject;
        }
        go.SetActive(true);
    }

    private static void InitMessage(ChatListItemMessage item, MyEnum.PublicChatType chatType, JSONNode jData)
    {
        switch (chatType)
        {
        case MyEnum.PublicChatType.GetHeroByComposite: item.InitPublicChat_GetHeroByComposite(jData); break;
        case MyEnum.PublicChatType.GetHeroByEvolve: item.InitPublicChat_GetHeroByEvolve(jData); break;
        case MyEnum.PublicChatType.GetHeroBySomeWhere: item.InitPublicChat_GetHeroBySomeWhere(jData); break;
        case MyEnum.PublicChatType.GetHeroBySummon: item.InitPublicChat_GetHeroBySummon(jData); break;
        case MyEnum.PublicChatType.GetEquipmentBySomeWhere: item.InitPublicChat_GetEquipmentBySomeWhere(jData); break;
        case MyEnum.PublicChatType.GetEquipmentByRandomEvolve: item.InitPublicChat_GetEquipmentByRandomEvolve(jData); break;
        case MyEnum.PublicChatType.GetEquipmentBySummon: item.InitPublicChat_GetEquipmentBySummon(jData); break;
        case MyEnum.PublicChatType.RollingNotice: item.InitPublicChat_RollingNotice(Util.getRollingNoticeMsg(jData["Nickname"].Value, jData["Msg"].Value)); break;
        case MyEnum.PublicChatType.ChannelJoinResult: item.InitPublicChat_ChannelJoinResult(jData["Msg"].Value); break;
        case MyEnum.PublicChatType.GuildMessage: item.InitGuildChat_Message(jData["Msg"].Value); break;
        default: item.InitPublicChat_Message(jData["Msg"].Value); break;
        }
    }
}
