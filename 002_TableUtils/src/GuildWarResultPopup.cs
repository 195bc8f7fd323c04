/*
 * Result popup for a finished guild war. When its data is applied it reads GuildWarManager's
 * result and writes a summary line with the trophy change. It then shows the victory or defeat
 * image, sets the grade icon for the reward grade and prints the new trophy total. The opponent's
 * name is filled in from GuildInfoManager updates, so that part of the summary may appear after
 * the rest.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Linq;
using SimpleJSON;
using UniRx;

public class GuildWarResultPopup : PopupBase
{
    public Image                VictoryImage;
    public Image                DefeatImage;
    public CustomText           ResultInfo;
    public PrefabAttacher       GradeInfoAttacher;

    public CustomText           GuildWarTrophy;

    // Set
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void ApplyData()
    {
        updateUI();
    }

    void updateUI()
    {
        GuildWarResult result = GuildWarManager.Instance.GuildWarResultData.Value;
        
        var jGuildWarGradeInfo = result.GetGuildWarGradeInfoByRewardGrade();
        // Signed trophy change; on a defeat it is shown as its absolute value, so a change of -30
        // reads 30.
        var changedTrophy = result.GuildWarTrophy - result.OldGuildWarTrophy;

        // With no opponent id a win uses the by-default text and a loss leaves the summary blank.
        if (string.IsNullOrEmpty(result.OpponentGuildId))
        {
            if (result.IsWin)
            {
                ResultInfo.SetText("{GuildWarResultVictoryByDefaultInfo}", changedTrophy.toGN());
            }
            else
            {
                ResultInfo.SetText(string.Empty);
            }
        }
        else
        {
            GuildInfo opponentGuildInfo = GuildInfoManager.GetGuildInfo(result.OpponentGuildId);
            // Reacts to at most the first two updates of the opponent's info and stops when the
            // popup is destroyed; an empty name falls back to the translated not-found text.
            opponentGuildInfo.GuildInfoUpdated.Take(2).TakeUntilDestroy(this).Subscribe(_ =>
            {
                var guildName = opponentGuildInfo.GuildName;
                if (string.IsNullOrEmpty(guildName))
                {
                    guildName = Util.GetTs("{NotFoundGuildName}");
                }

                if (result.IsWin)
                {
                    ResultInfo.SetText("{GuildWarResultVictoryInfo}", guildName, changedTrophy.toGN());
                }
                else
                {
                    ResultInfo.SetText("{GuildWarResultDefeatInfo}", guildName, Mathf.Abs(changedTrophy).toGN());
                }
            }).AddTo(this);
        }
        
        VictoryImage.SetActive(result.IsWin);
        DefeatImage.SetActive(! result.IsWin);

        if (result.IsWin)
        {
            MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite("MyUIs/BattleScene/victory", VictoryImage, MyEnum.RESOURCE_GROUP.USE_INSTANT);
        }
        else
        {
            MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite("MyUIs/BattleScene/defeated", DefeatImage, MyEnum.RESOURCE_GROUP.USE_INSTANT);
        }

        GradeInfoAttacher.Get<GradeIcon>().Init( jGuildWarGradeInfo, isNew: true, onBaseLoadComplete: null );

        GuildWarTrophy.SetText(result.GuildWarTrophy.toGN());
    }
}
