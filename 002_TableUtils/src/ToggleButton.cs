using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ToggleButton : ExtendButton
{
    public GameObject OnObject;
    public GameObject OffObject;
    public UnityEvent OnChanged = new UnityEvent();

    private bool _isOn;

    public bool IsOn
    {
        get { return _isOn; }
        set
        {
            _isOn = value;
            OnObject.SetActive(value);
            OffObject.SetActive(!value);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        onClick.AddListener(() =>
        {
            IsOn = !IsOn;
            OnChanged.Invoke();
        });
    }
}
