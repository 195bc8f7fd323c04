using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 목록은 세로로 쌓인다 (EpisodePanel이 VerticalLayoutGroup의 간격을 읽음).
[RequireComponent(typeof(VerticalLayoutGroup))]
public class CustomLayoutManager : MonoBehaviour
{
    private const string UIPrefabPath = "Prefabs/UI/";

    public Transform ItemContainer;
    public GameObject ItemPrefab;

    private readonly List<Component> _usingItems = new List<Component>();
    private readonly List<Component> _releasedItems = new List<Component>();

    public int ItemCount
    {
        get { return _usingItems.Count; }
    }

    protected virtual void Awake()
    {
        // 쌓는 것은 ItemContainer 의 항목들: 목록 자신의 자식(스크롤, 컨테이너)은 쌓지 않는다.
        VerticalLayoutGroup layout = GetComponent<VerticalLayoutGroup>();
        if (layout != null && ItemContainer != transform && layout.enabled)
        {
            if (ItemContainer.GetComponent<LayoutGroup>() == null)
                ItemContainer.gameObject.AddComponent<VerticalLayoutGroup>().spacing = layout.spacing;
            layout.enabled = false;
        }
        if (ItemPrefab != null && ItemPrefab.transform.parent != null)
            ItemPrefab.SetActive(false);
    }

    public virtual T Get<T>(bool createNew = true) where T : Component
    {
        T item = (T)_releasedItems.Find(released => released is T);
        if (item != null)
        {
            _releasedItems.Remove(item);
        }
        else
        {
            GameObject prefab = ItemPrefab != null && ItemPrefab.GetComponent<T>() != null ? ItemPrefab : Resources.Load<GameObject>(UIPrefabPath + typeof(T).Name);
            item = Instantiate(prefab, ItemContainer).GetComponent<T>();
        }

        item.transform.SetAsLastSibling();
        item.gameObject.SetActive(createNew);
        _usingItems.Add(item);
        return item;
    }

    public T GetUsingItemByIndex<T>(int index) where T : Component
    {
        return index >= 0 && index < _usingItems.Count ? _usingItems[index] as T : null;
    }

    public virtual void Release<T>(T item) where T : Component
    {
        if (!_usingItems.Remove(item))
            return;
        item.gameObject.SetActive(false);
        _releasedItems.Add(item);
    }

    public virtual void ReleaseAll()
    {
        foreach (Component item in _usingItems.ToArray())
            Release(item);
    }

    public virtual void Clear()
    {
        foreach (Component item in _usingItems)
            Destroy(item.gameObject);
        foreach (Component item in _releasedItems)
            Destroy(item.gameObject);
        _usingItems.Clear();
        _releasedItems.Clear();
    }

    public void ResetScrollPosition()
    {
        ScrollRect scrollRect = GetComponentInParent<ScrollRect>();
        if (scrollRect != null)
            scrollRect.normalizedPosition = new Vector2(0f, 1f);
    }
}
