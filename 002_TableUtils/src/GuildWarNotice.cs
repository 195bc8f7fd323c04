/*
 * Shows a guild war notice banner that asks the player to act during the Prepare phase, and hides
 * it at all other times. While enabled, it listens to the account's guild info and to the war data
 * and war state streams. Any emission from the three re-runs UpdateUI, which rebuilds the banner
 * from the current values each time. TakeUntilDisable ends the subscriptions on disable, so each
 * OnEnable subscribes afresh without stacking handlers.
 */
using System;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
public class GuildWarNotice : MonoBehaviour
{
    public Image BackImage;
    public UnityEngine.UI.CustomText NoticeText;

    #region Inherited Unity Event Functions
    void Awake()
    {

    }

    void OnEnable()
    {
        MonoBehaviourSingleton<MyAccountInfo>.Instance.GuildInfo.TakeUntilDisable(this).Subscribe(_ =>
        {
            UpdateUI();
        }).AddTo(this);
        GuildWarManager.Instance.GuildWarData.TakeUntilDisable(this).Subscribe(_ =>
        {
            UpdateUI();
        }).AddTo(this);
        GuildWarManager.Instance.GuildWarState.TakeUntilDisable(this).Subscribe(_ =>
        {
            UpdateUI();
        }).AddTo(this);
    }
    #endregion

    private void UpdateUI()
    {
        // A locked GuildWar menu hides the banner before any war state is read.
        if (MonoBehaviourSingleton<MenuConfigManager>.Instance.CheckUnlockCondition("GuildWar") == false)
        {
            BackImage.SetActive(false);
            return;
        }

        GuildWarState guildWarState = GuildWarManager.Instance.GuildWarState.Value;
        // Stays empty unless a case below picks a key, and an empty key hides the banner at the
        // end. So a player without a guild, or any state other than Prepare, shows nothing.
        string noticeTextKey = string.Empty;
        if (string.IsNullOrEmpty(MonoBehaviourSingleton<MyAccountInfo>.Instance.GuildInfo.Value.GuildId) == false)
        {
            switch (guildWarState.GuildWarStateType)
            {
                case MyEnum.GuildWarStateType.Ready:
                    break;
                case MyEnum.GuildWarStateType.Prepare:
                    // Once applications are completed, the notice targets members who still have
                    // to pick a team. Before that, it targets members passing
                    // IsRoleAuthorityMoreThan(ViceMaster), who choose the members.
                    if (GuildWarManager.Instance.IsApplicationCompleted == true)
                    {
                        if (GuildWarManager.Instance.AmIGuildWarMember && !GuildWarManager.Instance.IsTeamSelectCompleted)
                        {
                            // If i'm a guildwar member and yet seleted team, let's select team.
                            noticeTextKey = "{GuildWar_Notice_SelectTeams}";
                        }
                    }
                    else
                    {
                        // The member is found by the account's nickname, and a null result gives
                        // no notice.
                        var guildMemberInfo = MonoBehaviourSingleton<MyAccountInfo>.Instance.GuildInfo.Value.GetGuildMemberInfo(MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value);
                        if (guildMemberInfo != null && guildMemberInfo.IsRoleAuthorityMoreThan(MyEnum.GuildMemberRoleType.ViceMaster))
                        {
                            noticeTextKey = "{GuildWar_Notice_SelectMembers}";
                        }
                    }
                    break;
                case MyEnum.GuildWarStateType.Match:
                    break;
                case MyEnum.GuildWarStateType.FirstHalf:
                    break;
                case MyEnum.GuildWarStateType.Break:
                    break;
                case MyEnum.GuildWarStateType.SecondHalf:
                    break;
                case MyEnum.GuildWarStateType.Reward:
                    break;
                default:
                    break;
            }
        }

        if (string.IsNullOrEmpty(noticeTextKey))
        {
            BackImage.SetActive(false);
        }
        else
        {
            BackImage.SetActive(true);
            // The key string itself, braces included, is assigned as the text.
            NoticeText.text = noticeTextKey;
        }
    }
}
