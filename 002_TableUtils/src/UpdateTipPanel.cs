/*
 * Cycles through loading-tip prefabs named in the user config entry "UpdateTipPrefabNames",
 * showing one instance at a time under Container. Each activation reloads the names, resets the
 * index and shows the first tip, then a 10-second interval advances to the next. The prev and next
 * buttons step manually and restart that interval. The current tip is destroyed before a new one
 * is created and when the panel is destroyed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

public class UpdateTipPanel : MonoBehaviour
{
    public ExtendButton PrevButton;

    public ExtendButton NextButton;

    public Transform Container;

    private List<string> _prefabNames = new List<string>();

    private CompositeDisposable _disposable = new CompositeDisposable();
    private GameObject _currentTip;
    private int _currentIndex;
    /// <summary>
    /// TakeUntilDestroy ends these subscriptions with the component, so they are made once here and
    /// not on each enable.
    /// </summary>
    private void Awake()
    {
        _currentIndex = -1;

        PrevButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            ShowPrevTip();
            StartAutoNextTip();
        });
        NextButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            ShowNextTip();
            StartAutoNextTip();
        });

        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        ReleaseAll();
    }

    private void OnEnable()
    {
        // -1 so the ShowNextTip call below lands on index 0.
        _currentIndex = -1;
        _prefabNames = TableUtils.Tables.UserConfigInfo.GetArray("UpdateTipPrefabNames").GetAsList().Select(v => v.Value).ToList();

        ShowNextTip();
        StartAutoNextTip();
    }

    private void StartAutoNextTip()
    {
        // Clearing disposes the previous interval, so only one timer runs and each call restarts
        // the 10-second countdown.
        _disposable.Clear();
        Observable.Interval(TimeSpan.FromSeconds(10f)).TakeUntilDestroy(this).Subscribe(_ =>
        {
            ShowNextTip();
        }).AddTo(_disposable);
    }

    private void ReleaseAll()
    {
        if (_currentTip != null)
        {
            Destroy(_currentTip);
        }
    }

    private void PrivateShow(GameObject prefab)
    {
        ReleaseAll();
        _currentTip = Instantiate<GameObject>(prefab);
        _currentTip.transform.SetParent(Container);
        _currentTip.transform.localPosition = Vector3.zero;
        _currentTip.transform.localScale = Vector3.one;
        // Sibling index 0 puts the tip first among Container's children, so later siblings draw
        // over it.
        _currentTip.transform.SetSiblingIndex(0);
    }

    private void ShowNextTip()//显示下一个tip
    {
        while (true)
        {
            // Wraps around: with 3 names, index 2 becomes 3 and is reset to 0.
            ++_currentIndex;
            if (_currentIndex >= _prefabNames.Count)
            {
                _currentIndex = 0;
            }
            string path = "MyUIs/Loading/" + _prefabNames[_currentIndex];
            GameObject loadingTip = (GameObject)MonoBehaviourSingleton<ResourceManager>.Instance.Load(path, MyEnum.RESOURCE_GROUP.USE_INSTANT);
            if (loadingTip != null)
            {
                PrivateShow(loadingTip);
                break;
            }
            // The index stays advanced after a failed load, so the next call moves past the
            // missing prefab.
            Debug.LogError("LoadingTip not found : " + path);
            break;
        }
    }

    private void ShowPrevTip()//显示上一个tip
    {
        while (true)
        {
            --_currentIndex;
            // Wraps backward: with 3 names, index 0 becomes -1 and is reset to 2.
            if (_currentIndex < 0)
            {
                _currentIndex = _prefabNames.Count - 1;
            }
            string path = "MyUIs/Loading/" + _prefabNames[_currentIndex];
            GameObject loadingTip = (GameObject)MonoBehaviourSingleton<ResourceManager>.Instance.Load(path, MyEnum.RESOURCE_GROUP.USE_INSTANT);
            if (loadingTip != null)
            {
                PrivateShow(loadingTip);
                break;
            }
            Debug.LogError("LoadingTip not found : " + path);
            break;
        }
    }
}
