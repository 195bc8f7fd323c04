/*
 * Displays the account's ancient gem value, formatted by Util.toGN, updating while enabled and
 * stopping on disable.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class AncientGemInfo : MonoBehaviour
{
    public Text _text;

    private void OnEnable()
    {
        MonoBehaviourSingleton<MyAccountInfo>.Instance.AncientGem
            .TakeUntilDisable(this)
            .SubscribeToText(_text, Util.toGN)
            .AddTo(this);
    }
}
