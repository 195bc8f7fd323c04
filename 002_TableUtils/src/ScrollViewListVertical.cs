using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScrollViewListVertical : MonoBehaviour
{
    public ScrollRect ScrollRect;
    public GameObject ItemPrefab;

    private readonly List<GameObject> _listItems = new List<GameObject>();
    private float _scrollTarget = -1f;
    private float _scrollSpeed;

    public void Init(int columnCount, int itemCount)
    {
        foreach (GameObject listItem in _listItems)
            Destroy(listItem);
        _listItems.Clear();

        Transform content = ScrollRect.content != null ? ScrollRect.content : transform;
        for (int i = 0; i < itemCount; i++)
        {
            GameObject listItem = Instantiate(ItemPrefab, content);
            listItem.SetActive(false);
            _listItems.Add(listItem);
        }
    }

    public GameObject GetListItem(int index)
    {
        return _listItems[index];
    }

    public void Scroll(float normalizedPosition, float duration)
    {
        _scrollTarget = 1f - normalizedPosition;
        _scrollSpeed = duration > 0f ? 1f / duration : float.MaxValue;
    }

    private void Update()
    {
        if (_scrollTarget < 0f)
            return;
        ScrollRect.verticalNormalizedPosition = Mathf.MoveTowards(ScrollRect.verticalNormalizedPosition, _scrollTarget, _scrollSpeed * Time.deltaTime);
        if (Mathf.Approximately(ScrollRect.verticalNormalizedPosition, _scrollTarget))
            _scrollTarget = -1f;
    }
}
