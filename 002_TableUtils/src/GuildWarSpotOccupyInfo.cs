/*
 * Animates the defence teams stationed at a guild war spot and shows how many there are. SetData
 * takes the spot's list of defence teams, fills one master icon per team and hides the leftover
 * icons. It then tweens every icon from its saved start position with staggered delays. The start
 * positions are captured once, so repeated SetData calls can reset icons that earlier tweens have
 * moved.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class GuildWarSpotOccupyInfo : MonoBehaviour
{
    [SerializeField] // Assign at prefab.
    public PrefabAttacher[] MasterIconAttachers;
    [SerializeField] // Assign at prefab.
    public UnityEngine.UI.CustomText OccupyDescText;

    List<Vector2> startPositions = new List<Vector2>();

    #region Unity Event Functions

    void Awake()
    {
        SaveStartPositionOfMasterIcons();
    }

    #endregion

    public void SetData(GuildWarSpot guildWarSpot)
    {
        // The Count guard makes this a no-op after the first capture, so calling it here covers
        // SetData running before Awake without overwriting the positions with moved ones.
        SaveStartPositionOfMasterIcons();

        // Set UI by data.
        List<JSONNode> jDefenceTeams = GuildWarManager.Instance.DefenceTeams_BySpotNUmber[guildWarSpot.SpotNumberAsString];

        const float INTERVAL = 0.2f;
        const float DURATION = 0.7f;
        float totalDelay = 0;
        for (int i = 0; i < MasterIconAttachers.Length; i++)
        {
            var masterIconAttacher = MasterIconAttachers[i];
            masterIconAttacher.transform.localPosition = startPositions[i];

            // Icons past the team count are hidden but are still reset and tweened below.
            if (i >= jDefenceTeams.Count)
            {
                masterIconAttacher.SetActive(false);
            }
            else
            {
                masterIconAttacher.SetActive(true);

                JSONNode jDefenceTeam = jDefenceTeams[i];

                masterIconAttacher.Get<MasterIcon>().Init(jDefenceTeam["Nickname"].Value, jDefenceTeam["Level"].AsInt, jDefenceTeam["Icon"].Value, MyAuthInfo.Provider);
            }

            // Play start tween.
            iTween.Stop(masterIconAttacher.gameObject);

            Util.SetUIAlphaRecursively(masterIconAttacher.gameObject, 0, 0);
            Util.SetUIAlphaRecursively(masterIconAttacher.gameObject, 1, 1);

            // Waiting icons go first in sibling order, and each moves to last when its tween
            // starts. In UI draw order, the icon that has just started moving is therefore drawn
            // above those still waiting.
            masterIconAttacher.gameObject.transform.SetAsFirstSibling();
            // Delays are staggered by INTERVAL: icon 0 waits 1.0 s, icon 1 waits 1.2 s and icon 2
            // waits 1.4 s, each then moving for 0.7 s.
            totalDelay = 1.0f + i * INTERVAL;
            iTween.MoveTo(masterIconAttacher.gameObject, iTween.Hash("position", Vector3.zero, "time", DURATION, "delay", totalDelay, "easetype", "easeOutCubic", "onstarttarget", this.gameObject, "onstartparams", masterIconAttacher.gameObject, "onstart", nameof(OnStartTweenForMasterIcon), "oncompletetarget", this.gameObject, "oncompleteparams", masterIconAttacher.gameObject, "oncomplete", nameof(OnCompleteTweenForMasterIcon)));
        }
        // Enable OccupyDescText.
        if (guildWarSpot.GuildWarSpotType == MyEnum.GuildWarSpotType.Neutral)
            OccupyDescText.SetText("{GuildWar_OccupyDescForNeutral}", jDefenceTeams.Count);
        else
            OccupyDescText.SetText("{GuildWar_OccupyDesc}", jDefenceTeams.Count);
    }

    private void SaveStartPositionOfMasterIcons()
    {
        // Save master icons start position.
        if (startPositions.Count == 0)
        {
            for (int i = 0; i < MasterIconAttachers.Length; i++)
                startPositions.Add(MasterIconAttachers[i].transform.localPosition);
        }
    }

    void OnStartTweenForMasterIcon(GameObject gameObject)
    {
        gameObject.transform.SetAsLastSibling();
    }

    void OnCompleteTweenForMasterIcon(GameObject gameObject)
    {
        Util.SetUIAlphaRecursively(gameObject, 0, 0.6f);
    }
}
