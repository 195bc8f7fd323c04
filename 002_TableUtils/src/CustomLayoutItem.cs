using UnityEngine;

public class CustomLayoutItem : MonoBehaviour
{
    public CanvasGroup CanvasGroup;

    protected virtual void Awake()
    {
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }
}
