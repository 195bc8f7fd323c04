using UnityEngine;

public class UICanvas : MonoBehaviourSingleton<UICanvas>
{
    public static Canvas _Canvas
    {
        get
        {
            Canvas canvas = Instance.GetComponent<Canvas>();
            return canvas != null ? canvas : Instance.gameObject.AddComponent<Canvas>();
        }
    }

    // 월드 좌표를 카메라 화면 좌표로 바꿔 캔버스 위 UI 를 그 자리에 놓음
    public static void WorldToCanvasPoint(ref RectTransform rectTransform, Camera camera, Vector3 worldPosition)
    {
        Vector3 screenPoint = camera.WorldToScreenPoint(worldPosition);
        rectTransform.position = new Vector3(screenPoint.x, screenPoint.y, 0f);
    }
}
