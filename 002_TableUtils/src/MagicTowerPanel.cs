using System.Linq;
using SimpleJSON;
using UniRx;
using BestHTTP;

public class MagicTowerPanel : MonoBehaviourSingleton<MagicTowerPanel>
{
    // 서버의 마법탑 정보 { Floor, Rank, Percentile, Nickname, ClearTime ... }
    public JSONNode MagicTowerData = new JSONClass();

    private void OnEnable()
    {
        MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/magic-tower", HTTPMethods.Get).TakeUntilDisable(this)
            .Subscribe(data => MagicTowerData = data, MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError);
    }

    // 층 정보의 적 장비 목록 (EnemyEquipmentIndices) 을 장비 표에서 찾음
    public static JSONNode[] GetEquipmentInfos(JSONNode magicTowerInfo)
    {
        return magicTowerInfo["EnemyEquipmentIndices"].Childs.Select(j => TableUtils.Tables.EquipmentInfo.Get(j.Value)).ToArray();
    }
}
