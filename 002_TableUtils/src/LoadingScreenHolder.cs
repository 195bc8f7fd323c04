using UnityEngine;

public class LoadingScreenHolder : MonoBehaviourSingleton<LoadingScreenHolder>
{
    // 요청 후 이 시간(ms)이 지나도 응답이 없으면 대기 화면을 보임
    public static float DelayBeforeShowWaitingTimer = 1000.0f;

    public GameObject LoadingScreen;

    public void Hide()
    {
        if (LoadingScreen != null) LoadingScreen.SetActive(false);
    }
}
