public class BattleMap : MonoBehaviourSingleton<BattleMap>
{
    // 팀(A/B) + 열(1: 전열 ~)
    public string[] Positions = { "A1", "A2", "A3", "A4", "A5", "A6", "A7", "B1", "B2", "B3", "B4", "B5", "B6", "B7" };

    // 스테이지의 영웅들은 이 프리팹으로 맵 위에 만들어진다
    public Hero HeroPrefab;
}
