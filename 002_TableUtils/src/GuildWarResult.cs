/*
 * Turns a guild-war result JSON node into fields the result screen reads, and works out the reward
 * figures. SetData clears all state and copies the top-level values. It then adds computed keys to
 * each entry in Members: total contribution, rank after sorting, a percentage share, and
 * per-member reward amounts. It matches the current account's nickname against Members and
 * GuildMembers to set the reward-panel flags, and counts normal versus lucky loot boxes.
 * IsEnableContributeReward and IsEnableLootReward combine those flags with the current war state,
 * so they only mean something after SetData has run.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;

public class GuildWarResult
{
    public string Id;
    public string OpponentGuildId;
    public bool IsWin;
    public int GuildWarGrade;
    public int GuildWarTrophy;
    public int OldGuildWarGrade;
    public int OldGuildWarTrophy;
    public int VictoryPoint;
    public int WinnerVictoryPoint;
    public List<SimpleJSON.JSONNode> GuildMembers = new List<SimpleJSON.JSONNode>();
    public List<SimpleJSON.JSONNode> Members = new List<SimpleJSON.JSONNode>();

    public int _TotalContributePoint = 0;
    public bool _IsLastGuildWarMember = false;
    public bool _IsShowContributeRewardPanel = false;
    public bool _IsShowLootRewardPanel = false;

    bool _IsEnableContributeReward = false;
    bool _IsEnableLootReward = false;

    public int _TotalMagicGem = 0;
    public int _TotalGuildPoint = 0;
    public int _TotalGuildToken = 0;
    public double _VictoryPointRewardMultiplier = 1;

    public int _TotalNormalCount = 0;
    public int _TotalLuckyCount = 0;

    public int _UnopenedNormalCount = 0;
    public int _UnopenedLuckyCount = 0;

    /// <summary>
    /// Only SetData sets this to true, and only ResetData sets it to false. ClearData leaves it
    /// alone, so it records whether SetData has run since the last reset.
    /// </summary>
    public bool IsSetDataOneMore { get; private set; }

    public void ResetData()
    {
        IsSetDataOneMore = false;
        ClearData();
    }

    /// <summary>
    /// Puts every field except IsSetDataOneMore back to its default, with the multiplier back at 1.
    /// Both lists are cleared in place rather than replaced.
    /// </summary>
    public void ClearData()
    {
        Id = string.Empty;
        OpponentGuildId = string.Empty;
        IsWin = false;
        GuildWarGrade = 0;
        GuildWarTrophy = 0;
        OldGuildWarGrade = 0;
        OldGuildWarTrophy = 0;
        VictoryPoint = 0;
        WinnerVictoryPoint = 0;
        GuildMembers.Clear();
        Members.Clear();
        _TotalContributePoint = 0;
        _IsLastGuildWarMember = false;
        _IsShowContributeRewardPanel = false;
        _IsShowLootRewardPanel = false;
        _IsEnableContributeReward = false;
        _IsEnableLootReward = false;
        _TotalMagicGem = 0;
        _TotalGuildPoint = 0;
        _TotalGuildToken = 0;
        _VictoryPointRewardMultiplier = 1;
        _TotalNormalCount = 0;
        _TotalLuckyCount = 0;
        _UnopenedNormalCount = 0;
        _UnopenedLuckyCount = 0;
    }

    public void SetData(JSONNode jGuildWarResult)
    {
        IsSetDataOneMore = true;

        // Clearing first means any key missing from the JSON keeps its default instead of a value
        // left over from an earlier result.
        ClearData();

        if (jGuildWarResult.ContainsKey("Id"))
            Id = jGuildWarResult["Id"].Value;
        if (jGuildWarResult.ContainsKey("OpponentGuildId"))
            OpponentGuildId = jGuildWarResult["OpponentGuildId"].Value;

        if (jGuildWarResult.ContainsKey("Win"))
            IsWin = jGuildWarResult["Win"].AsBool;

        if (jGuildWarResult.ContainsKey("GuildWarGrade"))
            GuildWarGrade = jGuildWarResult["GuildWarGrade"].AsInt;
        if (jGuildWarResult.ContainsKey("GuildWarTrophy"))
            GuildWarTrophy = jGuildWarResult["GuildWarTrophy"].AsInt;

        if (jGuildWarResult.ContainsKey("OldGuildWarGrade"))
            OldGuildWarGrade = jGuildWarResult["OldGuildWarGrade"].AsInt;
        if (jGuildWarResult.ContainsKey("OldGuildWarTrophy"))
            OldGuildWarTrophy = jGuildWarResult["OldGuildWarTrophy"].AsInt;

        if (jGuildWarResult.ContainsKey("VictoryPoint"))
            VictoryPoint = jGuildWarResult["VictoryPoint"].AsInt;
        if (jGuildWarResult.ContainsKey("WinnerVictoryPoint"))
            WinnerVictoryPoint = jGuildWarResult["WinnerVictoryPoint"].AsInt;

        // When the key is present, the list is replaced by the one GetAsList returns. When it is
        // absent, the emptied list stays, and the loops below run zero times.
        if (jGuildWarResult.ContainsKey("GuildMembers"))
            GuildMembers = jGuildWarResult["GuildMembers"].AsArray.GetAsList();

        if (jGuildWarResult.ContainsKey("Members"))
            Members = jGuildWarResult["Members"].AsArray.GetAsList();

        //==========보상==========

        for (int i = 0, count = Members.Count; i < count; ++i)
        {
            // Each member node gets a new key holding attack plus defence contribution, and that
            // value is added to the guild total.
            JSONNode j = Members[i];
            //받을 수 있는 보상 셋팅
            j["_TotalContribuetPoint"] = j["DefenceContributePoint"].AsInt + j["AttackContributePoint"].AsInt;

            _TotalContributePoint += j["_TotalContribuetPoint"].AsInt;

            // A nickname match with the current account always shows the contribution panel.
            // Claiming is enabled only if ContributeReward is "Enabled" and the member's total is
            // above zero.
            var isMyAccount = j["Nickname"].Value == MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value;

            if (isMyAccount)
            {
                _IsShowContributeRewardPanel = true;
                if (j["ContributeReward"].Value == "Enabled" && j["_TotalContribuetPoint"].AsInt > 0)
                    _IsEnableContributeReward = true;
            }
        }

        // Sorts members from highest to lowest total contribution. List.Sort is not stable, so the
        // order of members with equal totals is unspecified.
        Members.Sort((lhs, rhs) =>
        {
            return rhs["_TotalContribuetPoint"].AsInt - lhs["_TotalContribuetPoint"].AsInt;
        });

        // Looks up the grade-table row for the current GuildWarGrade. The three reward rates below
        // are read from it.
        var lGuildWarGradeRewardInfo = GetGuildWarGradeInfoByRewardGrade();
        _VictoryPointRewardMultiplier = 1;
        if (IsWin)
            _VictoryPointRewardMultiplier = TableUtils.Tables.GuildWarConfigInfo.GetDouble("VictoryPointRewardMultiplierWhenWin");
        else
            _VictoryPointRewardMultiplier = TableUtils.Tables.GuildWarConfigInfo.GetDouble("VictoryPointRewardMultiplierWhenLose");

        // Magic gems scale from WinnerVictoryPoint, while guild points and tokens scale from
        // VictoryPoint. Ceiling rounds any fraction up, so 101 × 0.5 × 1 = 50.5 gives 51.
        _TotalMagicGem = (int)Math.Ceiling(WinnerVictoryPoint * lGuildWarGradeRewardInfo["VictoryPointRewardMagicGemRate"].AsDouble * _VictoryPointRewardMultiplier);
        _TotalGuildPoint = (int)Math.Ceiling(VictoryPoint * lGuildWarGradeRewardInfo["VictoryPointRewardGuildPointRate"].AsDouble * _VictoryPointRewardMultiplier);
        _TotalGuildToken = (int)Math.Ceiling(VictoryPoint * lGuildWarGradeRewardInfo["VictoryPointRewardGuildTokenRate"].AsDouble * _VictoryPointRewardMultiplier);

        for (int i = 0, count = Members.Count; i < count; ++i)
        {
            JSONNode j = Members[i];
            // Rank is 1-based in the sorted order. The percentage uses integer division, so 30 out
            // of a total of 70 gives 3000 / 70 = 42. When the total is zero, the else branch sets
            // it to 0 and no division happens.
            j["_Rank"] = i + 1;

            //퍼센트는 길드원이 넘어온 것에서 계산하고
            if (_TotalContributePoint > 0)
                j["_TotalContribuetPointRate"] = j["_TotalContribuetPoint"].AsInt * 100 / _TotalContributePoint;
            else
                j["_TotalContribuetPointRate"] = 0;


            if (_TotalContributePoint > 0)
            {
                // Each member gets their share of each pool, rounded up. For a pool of 10 split
                // between contributions of 1 and 2, that is ceil(3.33) = 4 and ceil(6.67) = 7,
                // which together add up to 11.
                j["_MagicGem"] = (int)Math.Ceiling(_TotalMagicGem * j["_TotalContribuetPoint"].AsDouble / _TotalContributePoint);
                j["_GuildPoint"] = (int)Math.Ceiling(_TotalGuildPoint * j["_TotalContribuetPoint"].AsDouble / _TotalContributePoint);
                j["_GuildToken"] = (int)Math.Ceiling(_TotalGuildToken * j["_TotalContribuetPoint"].AsDouble / _TotalContributePoint);
            }
            else
            {
                j["_MagicGem"] = 0;
                j["_GuildPoint"] = 0;
                j["_GuildToken"] = 0;
            }
        }

        // The loot-panel flags come from GuildMembers, not Members. The panel shows on a nickname
        // match, and claiming depends only on LootReward being "Enabled".
        foreach (var j in GuildMembers)
        {
            var isMyAccount = j["Nickname"].Value == MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value;

            if (isMyAccount)
            {
                _IsShowLootRewardPanel = true;
                if (j["LootReward"].Value == "Enabled")
                    _IsEnableLootReward = true;
            }
        }

        //일반, 램덤 개수
        var normalLootRewardRandomBoxIndex = (string)TableUtils.Tables.GuildWarGradeInfo.Get(GuildWarGrade.ToString(), "NormalLootRewardRandomBoxIndex");
        // Both box indexes come from the grade row for the current grade and are compared as
        // strings.
        var luckyLootRewardRandomBoxIndex = (string)TableUtils.Tables.GuildWarGradeInfo.Get(GuildWarGrade.ToString(), "LuckyLootRewardRandomBoxIndex");

        for (int i = 0, count = GuildMembers.Count; i < count; ++i)
        {
            JSONNode j = GuildMembers[i];
            var rewardRandomBoxIndex = j["LootRewardRandomBoxIndex"].Value;
            // Any box index that differs from the normal one counts as lucky, including an empty
            // or missing value. Only "Enabled" entries add to the unopened counts, and _IsLuckyBox
            // is stored as the string "True" or "False".
            if (rewardRandomBoxIndex == normalLootRewardRandomBoxIndex)
            {
                ++_TotalNormalCount;

                if (j["LootReward"].Value == "Enabled")
                    _UnopenedNormalCount++;
                j["_IsLuckyBox"] = false.ToString();
            }
            else
            {
                ++_TotalLuckyCount;

                if (j["LootReward"].Value == "Enabled")
                    _UnopenedLuckyCount++;
                j["_IsLuckyBox"] = true.ToString();
            }
        }
    }

    /// <summary>
    /// Returns the whole grade-table row, using GuildWarGrade as a string key.
    /// </summary>
    public JSONNode GetGuildWarGradeInfoByRewardGrade()
    {
        return TableUtils.Tables.GuildWarGradeInfo.Get(GuildWarGrade.ToString());
    }

    /// <summary>
    /// True only when the war is not in the Reward state and SetData enabled the contribution
    /// reward.
    /// </summary>
    public bool IsEnableContributeReward()
    {
        return GuildWarManager.Instance.GuildWarState.Value.GuildWarStateType != MyEnum.GuildWarStateType.Reward && _IsEnableContributeReward;
    }

    /// <summary>
    /// Uses the same state check as IsEnableContributeReward, but against the loot flag that
    /// SetData sets from GuildMembers.
    /// </summary>
    public bool IsEnableLootReward()
    {
        return GuildWarManager.Instance.GuildWarState.Value.GuildWarStateType != MyEnum.GuildWarStateType.Reward && _IsEnableLootReward;
    }
}
