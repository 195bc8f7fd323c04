using System.Collections;
using UnityEngine;

// 팝업이 열릴 때 커지고 닫힐 때 작아지는 연출. SetActive 는 연출 시간을 반환한다.
public class PopupAnimation : MonoBehaviour
{
    public float Duration = 0.2f;

    private Coroutine _coroutine;

    public float SetActive(bool active)
    {
        if (_coroutine != null)
            StopCoroutine(_coroutine);

        Vector3 from = active ? Vector3.zero : transform.localScale;
        _coroutine = StartCoroutine(Scale(from, active ? Vector3.one : Vector3.zero));
        return Duration;
    }

    IEnumerator Scale(Vector3 from, Vector3 to)
    {
        float elapsed = 0f;
        transform.localScale = from;
        while (elapsed < Duration)
        {
            yield return null;
            elapsed += Time.unscaledDeltaTime;
            transform.localScale = Vector3.Lerp(from, to, elapsed / Duration);
        }
        transform.localScale = to;
        _coroutine = null;
    }
}
