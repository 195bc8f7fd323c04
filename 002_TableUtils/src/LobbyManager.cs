using UnityEngine;

// 로비 씬 관리자. 영웅이 준비될 때의 목소리를 낸다.
public class LobbyManager : MonoBehaviourSingleton<LobbyManager>
{
    public void Play2DHeroReadySound(string heroIndex)
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play2D("Sounds/Hero/" + heroIndex + "/Ready");
    }
}
