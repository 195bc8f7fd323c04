/*
 * Shows one skirmish history entry: the opponent's icon, nickname, combat power, elapsed time, win
 * or loss, and rank change. It can also fetch and start that match's replay. Init picks whichever
 * of UserA and UserB is not the local player and stores the replay id. OnClickReplay later
 * requests the replay with that id and hands the response to MyReplayInfo.
 */
using System;
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

using Text = UnityEngine.UI.Text;

public class SkirmishHistoryListItem : MonoBehaviour
{
    public MasterIcon MasterIcon;
    public Text Nickname;
    public Text CombatPowerText;
    public Text Time;
    public ExtendButton ReplyButton;
    public GameObject WinIcon;
    public GameObject LoseIcon;
    public GameObject UpArrow;
    public GameObject DownArrow;
    public Text RankUpVariation;
    public Text RankDownVariation;

    /// <summary>
    /// Stays empty until Init reads a ReplayId; OnClickReplay does nothing while it is empty.
    /// </summary>
    string _replayId = string.Empty;

    public void Init(JSONNode jHistory)
    {
        if (jHistory == null)
            return;

        var jUser = jHistory["UserA"];
        // UserA is shown by default; when UserA's nickname matches the local account, UserB is the
        // opponent instead.
        if (jUser["Nickname"].Value == MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value)
            jUser = jHistory["UserB"];

        _replayId = jHistory["ReplayId"].Value;

        MasterIcon.InitAsMercenary(jUser["Nickname"].Value, jUser["Level"].AsInt, jUser["Icon"].Value);
        Nickname.text = jUser["Nickname"].Value;
        Time.text = TimeManager.GetTimeGapStringFrom(jHistory["CreatedAt"].Value);

        if (jHistory["Win"].AsBool)
        {
            WinIcon.SetActive(true);
            LoseIcon.SetActive(false);
        }
        else
        {
            WinIcon.SetActive(false);
            LoseIcon.SetActive(true);
        }

        // A negative variation means the rank number fell, which is shown as a move up: -3 shows 3
        // with the up arrow, +3 shows 3 with the down arrow, and 0 hides both arrows.
        if (jHistory["RankVariation"].AsInt < 0)
        {
            RankUpVariation.text = Math.Abs(jHistory["RankVariation"].AsInt).ToString();
            UpArrow.SetActive(true);
            DownArrow.SetActive(false);
        }
        else if (jHistory["RankVariation"].AsInt > 0)
        {
            RankDownVariation.text = Math.Abs(jHistory["RankVariation"].AsInt).ToString();
            UpArrow.SetActive(false);
            DownArrow.SetActive(true);
        }
        else
        {
            UpArrow.SetActive(false);
            DownArrow.SetActive(false);
        }

        // The field may be unassigned, so combat power is written only when it is set.
        if (CombatPowerText != null)
        {
            CombatPowerText.text = jUser["CombatPower"].Value;
        }
    }

    public void OnClickReplay()
    {
        if (string.IsNullOrEmpty(_replayId))
            return;

        // TakeUntilDisable drops the response if the item is disabled before it arrives; request
        // errors go to the network manager's shared handler.
        MonoBehaviourSingleton<HTTPNetworkManager>
            .Instance.Request("/user/replay/" + _replayId, BestHTTP.HTTPMethods.Get, MyEnum.TapjoyWhence.NoTrack)
            .TakeUntilDisable(this)
            .Subscribe(data =>
                {
                    if (data["Stage"]["UserA"]["Nickname"] == MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname)
                    {
                        data["RoomType"] = "Skirmish";
                    }
                    else
                    {
                        data["RoomType"] = "Skirmish";
                    }
                    MonoBehaviourSingleton<MyReplayInfo>.Instance.OnReplayResult(data, false, string.Empty);
                },
                MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError);
    }

}
