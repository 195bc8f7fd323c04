/*
 * A popup announcing the start of a guild war half. ApplyData reads the state type from the first
 * data element. Once _isApplyDataComplete is set, OnEnable runs UpdateUI, which picks the message
 * for the first or second half. UpdateUI also subscribes to both guilds' info, so their marks and
 * names fill in as updates arrive.
 */
using UnityEngine;
using UniRx;

public class GuildWarStartPopup : PopupBase
{
    [SerializeField] public UnityEngine.UI.CustomText Message;
    [SerializeField] public PrefabAttacher MyGuildIconPrefabAttacher;
    [SerializeField] public UnityEngine.UI.CustomText MyGuildName;
    [SerializeField] public PrefabAttacher EnemyGuildIconPrefabAttacher;
    [SerializeField] public UnityEngine.UI.CustomText EnemyGuildName;

    MyEnum.GuildWarStateType _guildWarStateType;

    #region Init & Show & Hide & Apply Data
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void ApplyData()
    {
        // _data[0] must hold a GuildWarStateType value, since it is cast directly.
        _guildWarStateType = (MyEnum.GuildWarStateType)_data[0];

        base.ApplyData();
    }
    #endregion

    #region Unity Event Functions
    private void OnEnable()
    {
        if (_isApplyDataComplete == false)
            return;

        UpdateUI();
    }
    #endregion

    private void UpdateUI()
    {
        // Init message.
        MyGuildName.text = string.Empty;
        // Names are blanked first, so nothing from a previous showing appears before the guild
        // info updates arrive.
        EnemyGuildName.text = string.Empty;

        if(_guildWarStateType == MyEnum.GuildWarStateType.FirstHalf)
        {
            // Looks up the attack team list under the player's own nickname, and its count is the
            // number shown in the first-half message.
            int numberOfDefenceCount = GuildWarManager.Instance.MyGuildAttackTeams_ByNickname[MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value].Count;
            Message.SetText("{GuildWar_FirstHalf_StartMessage}", numberOfDefenceCount);
        }
        else if(_guildWarStateType == MyEnum.GuildWarStateType.SecondHalf)
        {
            float multipler = TableUtils.Tables.GuildWarConfigInfo.GetFloat("LastHalfGameVictoryPointMultiplier");
            Message.SetText("{GuildWar_LastHalf_StartMessage}", multipler);
        }

        // My guild info.
        var jMyGuildData = GuildWarManager.Instance.GetGuildData(GuildWarManager.Instance.MyGuildWarTeamType);
        GuildInfo myGuildInfo = GuildInfoManager.GetGuildInfo(jMyGuildData["GuildId"].Value);
        // Skip(1) ignores the first value GuildInfoUpdated emits, so the mark and name are set
        // only from later emissions. TakeUntilDisable drops the subscription when the popup is
        // disabled.
        myGuildInfo.GuildInfoUpdated.Skip(1).TakeUntilDisable(this).Subscribe(_ =>
        {
            MyGuildIconPrefabAttacher.Get<GuildMarkIcon>().SetByGuildInfo(myGuildInfo);

            MyGuildName.text = myGuildInfo.GuildName;
        }).AddTo(this);

        // Other guild info.
        var jOtherGuildData = GuildWarManager.Instance.GetGuildData(GuildWarManager.Instance.OtherGuildWarTeamType);
        GuildInfo otherGuildInfo = GuildInfoManager.GetGuildInfo(jOtherGuildData["GuildId"].Value);
        otherGuildInfo.GuildInfoUpdated.Skip(1).TakeUntilDisable(this).Subscribe(_ =>
        {
            // An enemy guild with an empty name gets the no-guild mark and the not-found name key.
            if (string.IsNullOrEmpty(otherGuildInfo.GuildName))
            {
                EnemyGuildIconPrefabAttacher.Get<GuildMarkIcon>().SetNoGuild();

                EnemyGuildName.SetText("{NotFoundGuildName}");
            }
            else
            {
                EnemyGuildIconPrefabAttacher.Get<GuildMarkIcon>().SetByGuildInfo(otherGuildInfo);

                EnemyGuildName.text = otherGuildInfo.GuildName;
            }
        }).AddTo(this);
    }
}
