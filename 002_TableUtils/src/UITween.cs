using UnityEngine;

// target 의 localPosition 을 duration 동안 position 으로 옮기는 UI 트윈 (매 프레임 Update 에서 진행)
public class UITween : MonoBehaviour
{
    private Vector3 _from;
    private Vector3 _to;
    private float _duration;
    private float _elapsed;

    public static void MoveToLocalPosition(GameObject target, Vector3 position, float duration)
    {
        foreach (UITween prevTween in target.GetComponents<UITween>())
            Destroy(prevTween);

        UITween tween = target.AddComponent<UITween>();
        tween._from = target.transform.localPosition;
        tween._to = position;
        tween._duration = duration;
    }

    void Update()
    {
        _elapsed += Time.deltaTime;
        float t = _duration > 0f ? Mathf.Clamp01(_elapsed / _duration) : 1f;
        transform.localPosition = Vector3.Lerp(_from, _to, t * (2f - t));
        if (t >= 1f)
            Destroy(this);
    }
}
