/*
 * A toggleable rating button that holds a numeric value, shows its checked state by activating a
 * marker object, and while enabled passes that value to an optional click callback.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class RatingButton : MonoBehaviour
{
    public Button Button;
    public GameObject CheckedGameObejct;
    public int Value { get; private set; }
    
    private Action<int> _onClicked;

    public bool IsChecked()
    {
        return CheckedGameObejct.gameObject.activeSelf;
    }

    public void SetCheck(bool bCheck)
    {
        CheckedGameObejct.SetActive(bCheck);
    }

    public void Init(int value, bool bCheck, Action<int> onClicked = null)
    {
        Value = value;
        SetCheck(bCheck);
        _onClicked = onClicked;
    }

    private void OnEnable()
    {
        // The subscription ends on disable and is remade on each enable, so handlers do not pile
        // up.
        Button.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ =>
        {
            if (_onClicked != null)
                _onClicked(Value);
        }).AddTo(this);
    }
}
