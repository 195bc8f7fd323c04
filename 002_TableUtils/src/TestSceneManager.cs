// 테스트 씬에만 존재하는 매니저. 생성되어 있으면 (IsCreated) 실제 게임용 연출(InGameSignalPanel, GodHeroes)은 꺼진다.
public class TestSceneManager : MonoBehaviourSingleton<TestSceneManager>
{
}
