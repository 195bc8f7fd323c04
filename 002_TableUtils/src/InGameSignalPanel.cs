/*
 * Runs a quick-signal panel for battles with more than one user-controlled ally. The player picks
 * a signal from a list, and it is sent as a game chat message. Incoming signal chats appear as a
 * fading icon and translated message, in either the local player's slot or another player's slot,
 * chosen by comparing the sender's nickname. Awake builds one button per enum value and wires the
 * open, close and cooldown behaviour. OnEnable and OnDisable attach to static battle events that
 * decide visibility: the panel shows when an ally hero waits for orders and hides when orders
 * begin or a skill order response arrives.
 */
using MyEnum;
using SimpleJSON;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class InGameSignalPanel : MonoBehaviour
{
    [System.Serializable]
    public struct EtcContainer_
    {
        public GameObject _object;
        public GameObject MyIconContainer;
        public Image MyIcon;
        public CustomText MyMessage;
        public GameObject OtherIconContainer;
        public Image OtherIcon;
        public CustomText OtherMessage;
        public ExtendButton OpenListButton;
    }

    // Serialize
    public ExtendButton FullScreenBlock;
    public GameObject InGameSignalContainer;
    public GameObject InGameSignalPrefab;
    /// <summary>
    /// Indexed by the integer value of InGameSignalType both when building buttons and when showing
    /// received signals, so it must hold one sprite per enum value, in enum order.
    /// </summary>
    public Sprite[] InGameSignalIcons;
    public EtcContainer_ EtcContainer;

    public GameObject UIFX_SignalPositive;
    public GameObject UIFX_SignalNegative;


    void Awake()
    {
        // 테스트 씬에서는 작동하지 않음!
        if (TestSceneManager.IsCreated())
        {
            gameObject.SetActive(false);
            return;
        }
        // 전투에 영웅 한마리만 등장하는 경우 이 기능은 사용하지 않음.
        if (!MyRoomInfo.Instance.MoreThanOneAllyIsUser)
        {
            gameObject.SetActive(false);
            return;
        }

        // Everything starts hidden; only a wait-order event for an ally hero shows the container.
        _hideAll();

        EtcContainer.OpenListButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            // FullScreenBlock doubles as the open signal list, so clicking the block anywhere
            // closes it again.
            FullScreenBlock.SetActive(true);
        });

        FullScreenBlock.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            FullScreenBlock.SetActive(false);
        });

        foreach (InGameSignalType i in Enum.GetValues(typeof(InGameSignalType)))
        {
            // The handler below captures this copy, so each button sends its own signal type.
            var thisType = i;
            var newObj = Instantiate(InGameSignalPrefab);
            newObj.transform.SetParent(InGameSignalContainer.transform);

            var newObjBtn = newObj.GetComponent<ExtendButton>();
            // 쿨타임
            newObjBtn.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
            {
                // Cooldown: any signal disables the list button for InGameSignalCoolDownSeconds
                // from the config table; with 3, the button is re-enabled 3 seconds later. The
                // timer is tied to the button's lifetime, so it stops if the button is destroyed
                // first.
                EtcContainer.OpenListButton.interactable = false;
                float cd = TableUtils.Tables.GameConfigInfo.GetFloat("InGameSignalCoolDownSeconds");
                Observable.Timer(TimeSpan.FromSeconds(cd)).TakeUntilDestroy(EtcContainer.OpenListButton).Subscribe(__ =>
                {
                    EtcContainer.OpenListButton.interactable = true;
                });

                SendGameChat_InGameSignal(thisType);
                FullScreenBlock.SetActive(false);
            });
            // The prefab needs children named "Icon" and "Message", or Find returns null here.
            newObj.transform.Find("Icon").GetComponent<Image>().overrideSprite = InGameSignalIcons[(int)i];
            newObj.transform.Find("Message").GetComponent<CustomText>().SetText(
               CustomText.translateTextWithoutBracket("InGameSignal_" + i.ToString())
                );
        }
    }


    #region Connection
    void OnEnable()
    {
        Battle_Panel_Play.OnBeforeSkillOrderResponse_Handler += OnBeforeSkillOrderResponse;
        BattleProgressManager.MicroCmds_BeginOrder_Handler += OnMicroCmdsBeginOrder;
        BattleProgressManager.WaitOrder_Handler += OnWaitOrder;
        BattleProgressManager.ReceiveGameChat_Handler += OnReceiveGameChat;
    }
    void OnDisable()
    {
        Battle_Panel_Play.OnBeforeSkillOrderResponse_Handler -= OnBeforeSkillOrderResponse;
        BattleProgressManager.MicroCmds_BeginOrder_Handler -= OnMicroCmdsBeginOrder;
        BattleProgressManager.WaitOrder_Handler -= OnWaitOrder;
        BattleProgressManager.ReceiveGameChat_Handler -= OnReceiveGameChat;
    }

    void OnMicroCmdsBeginOrder(JSONNode microCmd) { _hideAll(); }
    void OnBeforeSkillOrderResponse() { _hideAll(); }
    void _hideAll()
    {
        FullScreenBlock.SetActive(false);
        EtcContainer._object.SetActive(false);
        EtcContainer.MyIconContainer.SetActive(false);
        EtcContainer.OtherIconContainer.SetActive(false);
    }
    void OnWaitOrder(Hero hero)
    {
        // For a null or enemy hero, only the list and container are hidden, while the icon slots
        // keep whatever signal is currently fading.
        if (hero == null || hero.Alliance == MyEnum.ALLIANCE_TYPE.ENEMY)
        {
            FullScreenBlock.SetActive(false);
            EtcContainer._object.SetActive(false);
            return;
        }

        _hideAll();
        EtcContainer._object.SetActive(true);
    }

    void OnReceiveGameChat(GameChatType gameChatType, string senderNickname, JSONNode jData)
    {
        if (gameChatType != GameChatType.InGameSignal)
            return;
        string InGameSignalTypeString = jData["InGameSignalType"].Value;
        // Enum.Parse throws if the received string is not a name in InGameSignalType.
        InGameSignalType InGameSignalType = (InGameSignalType)Enum.Parse(typeof(InGameSignalType), InGameSignalTypeString);

        // The local player's own signal comes back through chat and lands in the My slot.
        if (senderNickname == MyAccountInfo.Instance.Nickname.Value)
        {
            EtcContainer.MyIconContainer.SetActive(true);
            float fadeDelay = TableUtils.Tables.GameConfigInfo.GetFloat("InGameSignal_FadeDelay");
            // The slot is shown first and then faded out using InGameSignal_FadeDelay from the
            // config table.
            Util.FadeOut(EtcContainer.MyIconContainer.gameObject, fadeDelay);

            EtcContainer.MyIcon.overrideSprite = InGameSignalIcons[(int)InGameSignalType];
            EtcContainer.MyMessage.SetText(CustomText.translateTextWithoutBracket("InGameSignal_" + InGameSignalType.ToString()));

        }
        else
        {
            EtcContainer.OtherIconContainer.SetActive(true);
            float fadeDelay = TableUtils.Tables.GameConfigInfo.GetFloat("InGameSignal_FadeDelay");
            Util.FadeOut(EtcContainer.OtherIconContainer.gameObject, fadeDelay);

            EtcContainer.OtherIcon.overrideSprite = InGameSignalIcons[(int)InGameSignalType];
            EtcContainer.OtherMessage.SetText(CustomText.translateTextWithoutBracket("InGameSignal_" + InGameSignalType.ToString()));

        }
    }
    void SendGameChat_InGameSignal(InGameSignalType type)
    {
        // The payload is a single key holding the enum name, which OnReceiveGameChat reads back
        // and parses.
        JSONNode jData = new JSONClass();
        jData["InGameSignalType"] = type.ToString();
        MonoBehaviourSingleton<BattleProgressManager>.Instance.SendGameChat(MyEnum.GameChatType.InGameSignal, jData);
    }

    #endregion Connection
}
