using UnityEngine;
using UnityEngine.UI;
using UniRx;

// 마스터 정보 팝업 안의 순위 정보: 아레나 순위, 마탑 층과 순위, 랜덤 아레나 전적.
public class MasterRankInfoPanel : MonoBehaviour
{
    public CustomText ArenaRankText;
    public CustomText MagicTowerRankText;
    public CustomText RandomArenaAllRateText;

    public void Init(string nickname)
    {
        ArenaRankText.text = "-";
        MagicTowerRankText.text = "-";
        RandomArenaAllRateText.text = "-";

        MonoBehaviourSingleton<DelayedRequestManager2>.Instance.GetFriendInfo_AsObservable(nickname, MyEnum.FriendInfoType.ArenaFootage, false)
            .TakeUntilDestroy(this).Take(1).Subscribe(footage =>
            {
                if (MyFriendsInfo.HasPlayedArena(footage))
                    ArenaRankText.SetText("{NumberOfRank}", footage["Rank"].AsInt);
            });

        MonoBehaviourSingleton<DelayedRequestManager2>.Instance.GetFriendInfo_AsObservable(nickname, MyEnum.FriendInfoType.MagicTowerFootage, false)
            .TakeUntilDestroy(this).Take(1).Subscribe(footage =>
            {
                if (MyFriendsInfo.HasPlayedMagicTower(footage))
                    MagicTowerRankText.text = Util.FormatTranslationString("MagicTower_FloorName", footage["Floor"].AsInt) + " " + Util.FormatTranslationString("NumberOfRank", footage["Rank"].AsInt);
            });
    }

    public void SetRandomArenaAllRateText(int count, int winCount)
    {
        RandomArenaAllRateText.text = count == 0 ? "-" : string.Format("{0}/{1} ({2:F1}%)", winCount, count, Util.SafeDivision(winCount * 100f, count));
    }
}
