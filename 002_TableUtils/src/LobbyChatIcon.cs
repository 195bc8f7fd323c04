/*
 * Shows the newest public chat as a single preview item under SimpleChatInfo and removes it a few
 * seconds later. Awake subscribes to ChatManager's public chat event, and OnDestroy unsubscribes.
 * Each event goes to AddNewChat, which parses ChatType, builds an item from the matching prefab,
 * records it and restarts the DelayedDestroy coroutine. _lastAddedData and _lastAddedTime are
 * shared with OnEnable, so that after the object was inactive it either waits out the remaining
 * display time or clears a stale preview.
 */
using SimpleJSON;
using System.Collections;
using UnityEngine;
using UniRx;

public class LobbyChatIcon : MonoBehaviour
{
	/// <summary>
	/// Seconds a preview stays visible, and the default duration for AddNewChat.
	/// </summary>
	private const float _displayDuration = 5f;
	
	/// <summary>
	/// Talk text longer than this is cut to this many characters plus "...", so a 25-character
	/// message shows as 20 characters and then "...".
	/// </summary>
	private const int _minChatLength = 20;

	public GameObject SimpleChatInfo; 
	public GameObject ChatListItemTalkPrefab;
	public GameObject ChatListItemGetPrefab;
	public GameObject ChatListItemMessagePrefab;
	public GameObject ChatListItemFoundSecretCampaignPrefab;

	public GameObject GuildChatListItemTalkPrefab;
	public GameObject GuildChatListItemMessagePrefab;
	
	/// <summary>
	/// Payload of the preview currently shown; null means no removal is pending.
	/// </summary>
	private JSONNode _lastAddedData;
	/// <summary>
	/// Server time of the last preview, used by OnEnable to work out how much display time is left.
	/// </summary>
	private System.DateTime _lastAddedTime;
	
	private void Awake()
	{
		// Subscribing in Awake rather than OnEnable lets chats arrive while the object is
		// inactive; the item is still built, and the timer is left for OnEnable to start.
		ChatManager.ReceivePublicChat_Handler += OnReceivePublicChat;
	}
	
	private void OnDestroy()
	{
		ChatManager.ReceivePublicChat_Handler -= OnReceivePublicChat;
	}
	
	private void OnEnable()
	{
		if ((TimeManager.GetServerNow() - _lastAddedTime).TotalSeconds < _displayDuration)
		{
			if (_lastAddedData != null)
			{
				// Resumes only the remaining time: a preview added 2 seconds ago waits 3 more. The
				// string form is used so that StopCoroutine("DelayedDestroy") in AddNewChat can
				// cancel it.
				StartCoroutine("DelayedDestroy", _displayDuration - ((float)(TimeManager.GetServerNow() - _lastAddedTime).TotalSeconds));
			}
		}
		else
		{
			// The preview is already older than the display time, so it is removed at once.
			SimpleChatInfo.transform.DestroyAllChildren();
			_lastAddedData = null;
		}
	}
	
	private void OnReceivePublicChat(MyEnum.ChatTabType chatTabType, JSONNode jData)
	{
		AddNewChat(jData);
	}
	
	private void AddNewChat(JSONNode jData, float duration = _displayDuration)
	{
		if (!jData.ContainsKey("ChatType"))
		{
			return;
		}
		// A ChatType string that matches no enum member makes Enum.Parse throw, so nothing is
		// shown for that chat.
		MyEnum.PublicChatType publicChatTypeEnum = (MyEnum.PublicChatType)System.Enum.Parse(typeof(MyEnum.PublicChatType), jData["ChatType"].Value);
		if (!Util.IsNeedToDisplayChat(publicChatTypeEnum))
		{
			return;
		}
		// Only one preview exists at a time; the previous item is removed before the new one is
		// built.
		SimpleChatInfo.transform.DestroyAllChildren();
		GameObject go;
		switch (publicChatTypeEnum)
		{
		case MyEnum.PublicChatType.Talk:
			go = Instantiate(ChatListItemTalkPrefab);
			string talk = (string)jData["Msg"];
			if (talk.Length > _minChatLength)
			{
				talk = talk.Substring(0, _minChatLength);
				talk += "...";
			}
			go.GetComponent<ChatListItemTalk>().Init(jData["Nickname"].Value, talk);
			break;
		case MyEnum.PublicChatType.Message:
			go = Instantiate(ChatListItemMessagePrefab);
			go.GetComponent<ChatListItemMessage>().InitPublicChat_Message(jData["Msg"].Value);
			break;
		case MyEnum.PublicChatType.GetHeroByComposite:
			go = Instantiate(ChatListItemMessagePrefab);
			go.GetComponent<ChatListItemMessage>().InitPublicChat_GetHeroByComposite(jData);
			break;
		case MyEnum.PublicChatType.GetHeroByEvolve:
			go = Instantiate(ChatListItemMessagePrefab);
			go.GetComponent<ChatListItemMessage>().InitPublicChat_GetHeroByEvolve(jData);
			break;
		case MyEnum.PublicChatType.GetHeroBySomeWhere:
			go = Instantiate(ChatListItemMessagePrefab);
			go.GetComponent<ChatListItemMessage>().InitPublicChat_GetHeroBySomeWhere(jData);
			break;
		case MyEnum.PublicChatType.GetHeroBySummon:
			go = Instantiate(ChatListItemMessagePrefab);
			go.GetComponent<ChatListItemMessage>().InitPublicChat_GetHeroBySummon(jData);
			break;
		case MyEnum.PublicChatType.GetEquipmentBySomeWhere:
			go = Instantiate(ChatListItemMessagePrefab);
			go.GetComponent<ChatListItemMessage>().InitPublicChat_GetEquipmentBySomeWhere(jData);
			break;
		case MyEnum.PublicChatType.GetEquipmentByRandomEvolve:
			go = Instantiate(ChatListItemMessagePrefab);
			go.GetComponent<ChatListItemMessage>().InitPublicChat_GetEquipmentByRandomEvolve(jData);
			break;
		case MyEnum.PublicChatType.GetEquipmentBySummon:
			go = Instantiate(ChatListItemMessagePrefab);
			go.GetComponent<ChatListItemMessage>().InitPublicChat_GetEquipmentBySummon(jData);
			break;
		case MyEnum.PublicChatType.RollingNotice:
			go = Instantiate(ChatListItemMessagePrefab);
			go.GetComponent<ChatListItemMessage>().InitPublicChat_RollingNotice(Util.getRollingNoticeMsg(jData["Nickname"].Value, jData["Msg"].Value));
			break;
		case MyEnum.PublicChatType.ChannelJoinResult:
			go = Instantiate(ChatListItemMessagePrefab);
			go.GetComponent<ChatListItemMessage>().InitPublicChat_ChannelJoinResult(jData["Msg"].Value);
			break;
		case MyEnum.PublicChatType.GuildTalk:
			go = Instantiate(GuildChatListItemTalkPrefab);
			string guildTalk = (string)jData["Msg"];
			if (guildTalk.Length > _minChatLength)
			{
				guildTalk = guildTalk.Substring(0, _minChatLength);
				guildTalk += "...";
			}
			string nickname = jData["Nickname"].Value;
			// The sender's guild role is looked up by nickname in the player's own guild info.
			GuildMemberInfo guildMemberInfo = MonoBehaviourSingleton<MyAccountInfo>.Instance.GuildInfo.Value.GetGuildMemberInfo(nickname);
			go.GetComponent<GuildChatListItemTalk>().Init(guildMemberInfo.Role, nickname, guildTalk);
			break;
			
		case MyEnum.PublicChatType.GuildMessage:
			go = Instantiate(GuildChatListItemMessagePrefab);
			go.GetComponent<ChatListItemMessage>().InitGuildChat_Message(jData["Msg"].Value);
			break;

		// Unknown types still show something: the raw JSON is displayed and an error is logged.
		default:
			go = Instantiate(ChatListItemMessagePrefab);
			go.GetComponent<ChatListItemMessage>().InitPublicChat_Message(jData.ToString());
			Debug.LogError("Invalid PublicChatType in LobbyChatIcon : " + jData.ToString());
			break;
		}
		// Passing false keeps the prefab's local layout instead of preserving its world position.
		go.transform.SetParent(SimpleChatInfo.transform, false);
		go.transform.localScale = Vector3.one;
		RectTransform rectTransform = go.GetComponent<RectTransform>();
		rectTransform.SetRightTopPosition(Vector2.zero);
		_lastAddedData = jData;
		_lastAddedTime = TimeManager.GetServerNow();
		// Coroutines cannot be started on an inactive object, so the timer is started only when
		// active; otherwise OnEnable starts it from _lastAddedTime.
		if (gameObject.activeInHierarchy)
		{
			// Cancels the older timer so that it cannot delete the new item early.
			StopCoroutine("DelayedDestroy");
			StartCoroutine("DelayedDestroy", duration);
		}
	}
	
	private IEnumerator DelayedDestroy(float duration)
	{
		// WaitForSeconds counts scaled game time, while OnEnable measures elapsed server time.
		yield return new WaitForSeconds(duration);
		SimpleChatInfo.transform.DestroyAllChildren();
		_lastAddedData = null;
	}
}
