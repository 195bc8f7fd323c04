/*
 * Shows a full-screen guide page whose Init returns a coroutine. A caller can yield on that
 * coroutine until SkipButton is clicked.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class GuideFullScreenPanel : GuideParentPanel
{
    public ExtendButton SkipButton;

    private bool _skip;

    private void Awake()
    {
        Init(MyEnum.GuidePrefabType.FullScreen);
    }

    private void OnEnable()
    {
        SkipButton.OnClickAsObservable()
            .TakeUntilDisable(this)
            .Subscribe(_ => _skip = true);
    }

    public Coroutine Init()
    {
        return StartCoroutine(WaitSkip());
    }

    public IEnumerator WaitSkip()
    {
        // Clearing the flag here means a click made before Init does not end the wait.
        _skip = false;
        while (_skip == false)
        {
            yield return null;
        }
    }
}
