/*
 * Shows one guild-war team's panel on the map: the guild's mark and name, its victory points, an
 * estimated victory points per minute, and a gauge of progress toward the configured maximum. Init
 * resets the per-spot-type counters and tints the gauge by a style team. SetData then fills
 * everything from GuildWarManager's current state and the spot tables. Init clears _scores while
 * SetData only appends to it, so Init is meant to run before each SetData. Clicking the button
 * opens a score tooltip for the team last passed to SetData.
 */
using System.Collections.Generic;
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class GuildWarMapScore : MonoBehaviour
{
    public ExtendButton Button;
    public PrefabAttacher GuildMarkIconAttacher;
    public CustomText    GuildNameText;
    public CustomText    ScoreText;
    public CustomText    ScorePerMinutesText;
    public Image         GaugeImage;

    MyEnum.GuildWarTeamType _guildWarTeamTypeForOwner;
    /// <summary>
    /// Count of held spots per spot type, indexed by the integer value of MyEnum.GuildWarSpotType
    /// and refilled by SetData.
    /// </summary>
    List<int>               _scores = new List<int>();

    private void Awake()
    {
        Button.OnClickAsObservable()
              .TakeUntilDestroy(this)
              .Subscribe(_ =>
              {
                  MonoBehaviourSingleton<TooltipManager>.Instance.DisplayTooltipGuildWarScore(_guildWarTeamTypeForOwner, gameObject);
              })
              .AddTo(this);
    }

    public void Init(MyEnum.GuildWarTeamType guildWarTeamTypeForStyle)
    {
        _scores.Clear();

        var GwTeamColor = ConstVar.GuildWarTeamColor[ (int)guildWarTeamTypeForStyle ];
        GaugeImage.color = GwTeamColor;
    }

    public void SetData(MyEnum.GuildWarTeamType guildWarTeamTypeForOwner)
    {
        _guildWarTeamTypeForOwner = guildWarTeamTypeForOwner;

        GuildWarState gvGuildWarState = GuildWarManager.Instance.GuildWarState.Value;

        var jGuildData = GuildWarManager.Instance.GetGuildData(_guildWarTeamTypeForOwner);
        GuildInfo guildInfo = GuildInfoManager.GetGuildInfo(jGuildData["GuildId"].Value);
        // Name and mark are redrawn whenever the guild info reports an update, until this object
        // is disabled; an empty name shows the no-guild mark and a translated not-found text.
        guildInfo.GuildInfoUpdated.TakeUntilDisable(this).Subscribe(_ =>
        {
            if (string.IsNullOrEmpty(guildInfo.GuildName))
            {
                GuildMarkIconAttacher.Get<GuildMarkIcon>().SetNoGuild();
                GuildNameText.SetText("{NotFoundGuildName}");
            }
            else
            {
                GuildMarkIconAttacher.Get<GuildMarkIcon>().SetByGuildInfo(guildInfo);
                GuildNameText.text = guildInfo.GuildName;
            }
        });
        ScoreText.text = jGuildData["VictoryPoint"].Value;

        for (int i = 0; i < ConstVar.GuildWarSpotTypeCount; ++i)
        {
            _scores.Add(0);
        }
        var listSpotNodes = GuildWarManager.Instance.SpotDatas_ByGuildWarTeamType[ _guildWarTeamTypeForOwner ];
        // Isolated spots are skipped, so they add nothing to the per-minute estimate.
        foreach (var jSpotData in listSpotNodes)
        {
            var spotNumber = jSpotData["SpotNumber"].Value;
            if (GuildWarManager.Instance.IsIsolatedSpot(_guildWarTeamTypeForOwner, spotNumber))
            {
                continue;
            }

            var spotType = TableUtils.Tables.GuildWarSpotInfo.Get(spotNumber)["Type"].Value;

            _scores[ (int)ConstVar.GuildWarSpotTypes_ByString[ spotType ] ]++;
        }

        // Sum over spot types other than None of count times VictoryPointPerMinute: two spots
        // worth 5 plus one worth 10 gives 2*5 + 1*10 = 20, and in the second half a multiplier of
        // 2 would show 40.
        int scorePerMinutes = 0;
        var jGuildWarSpotTypeInfoTable = TableUtils.Tables.GuildWarSpotTypeInfo.GetTable();

        foreach (string key in jGuildWarSpotTypeInfoTable.Keys)
        {
            MyEnum.GuildWarSpotType spotType = ConstVar.GuildWarSpotTypes_ByString[ key ];
            if (spotType == MyEnum.GuildWarSpotType.None)
                continue;

            var jSotInfo = jGuildWarSpotTypeInfoTable[ key ];

            scorePerMinutes += _scores[ (int)ConstVar.GuildWarSpotTypes_ByString[ key ] ] *
                               jSotInfo["VictoryPointPerMinute"].AsInt;
        }

        //마지막 경기에 한에서 증폭하여 출력
        if (gvGuildWarState.GuildWarStateType == MyEnum.GuildWarStateType.SecondHalf)
        {
            scorePerMinutes *= TableUtils.Tables.GuildWarConfigInfo.GetInt("LastHalfGameVictoryPointMultiplier");
        }
        if (ScorePerMinutesText != null)
            ScorePerMinutesText.SetText("{GuildWar_VictoryPointPerMinute}", scorePerMinutes);

        var victoryPoint    = jGuildData["VictoryPoint"].AsFloat;
        var maxVictoryPoint = TableUtils.Tables.GuildWarConfigInfo.GetFloat("MaxGuildWarVictoryPoint");
        // Ratio capped at 1, so 750 of 1000 fills 0.75 and 1200 of 1000 fills the whole gauge.
        GaugeImage.fillAmount = Mathf.Min(victoryPoint / maxVictoryPoint, 1f);
    }
}
