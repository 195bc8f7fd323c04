// 월드맵(로비) 화면: 위에 놓인 알림들은 이 패널이 포커스를 받을 때 스스로 갱신한다.
public class WorldMapPanel : MonoBehaviourSingleton<WorldMapPanel>
{
    public LobbyChatIcon LobbyChatIcon_;
    public SpecialQuestInfoInWorldMap SpecialQuestInfoInWorldMap_;
    public BackgroundPlayStatus BackgroundPlayStatus_;
}
