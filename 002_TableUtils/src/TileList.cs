/*
 * Lays out child items in a top-left-anchored grid with ColumnCount columns, reusing existing
 * children before instantiating the prefab. A typical pass calls Clear, then GetItem for indices
 * in order, then UpdateLayout. ItemCount is the shared state: GetItem increments it, and new items
 * are positioned from it, so requests should follow index order. UpdateLayout hides children past
 * ItemCount and resizes the container to fit.
 */
using UnityEngine;
using UnityEngine.UI;

//실시간으로 보여지는 타일이다.
public class TileList : MonoBehaviour {
	public Vector2		ItemSpace; // spacing between items
    public RectOffset Padding;//왼,오,상,하
    public GameObject	ItemPrefab;
    public ScrollRect ParentScrollRect;
    /// <summary>
    /// Init turns 0 into 1, because the layout math divides and takes the remainder by this value.
    /// </summary>
    public uint ColumnCount = 1;
    public Vector3 ItemScale = Vector3.one;
    [HideInInspector]
    public Vector2 ItemSize;
    RectTransform rtTileList;
    public int ItemCount
    {
        get;
        private set;
    }

    /// <summary>
    /// A 200x100 prefab with ItemScale 0.5 gives an ItemSize of 100x50.
    /// </summary>
    public void Init()
    {
        if (ColumnCount == 0)
        {
            ColumnCount = 1;
            Debug.LogError("ColumnCount can not be 0");
        }

        RectTransform rtItemPrefab = ItemPrefab.GetComponent<RectTransform>();
        ItemSize.x = rtItemPrefab.GetWidth() * ItemScale.x;
        ItemSize.y = rtItemPrefab.GetHeight() * ItemScale.y;

        rtTileList = GetComponent<RectTransform>();
    }

    void Awake()
    {
        Init();
    }
    	
    // 아이템 리스트를 비운다.
	public void Clear()
	{
	    // Children are kept for reuse rather than destroyed. The loop stops at the first child
	    // without TileListItemBase.
	    for (int i = 0; i < this.transform.childCount; ++i)
	    {
	        TileListItemBase item = this.transform.GetChild(i).GetComponent<TileListItemBase>();
	        if (item == null)
	            break;

	        item.Clear();
	    }
		ItemCount = 0;
	}



    // 해당 인덱스의 아이템이 이아이템 리스트에 이너게이트 리스트에 존재 하는지..
    public bool HasItem(int index)
    {
        // Only checks that a child exists at that index; the child's visibility is not considered.
        return index < transform.childCount;
    }

    // 해당 인덱스의 아이템을 반환.

    public T GetItem<T>(int index, bool isItemCountUp = true)
    {
        return GetItem(index, isItemCountUp).GetComponent<T>();
    }

    public GameObject GetItem(int index, bool isItemCountUp = true)
    {
        GameObject objectReturn = null;
        if (HasItem(index))
        {
            objectReturn = transform.GetChild(index).gameObject;
            // A reused child keeps its position and gets unit scale here; UpdateLayout later sets
            // visible children to ItemScale.
            if (isItemCountUp)
            {
                ItemCount++;
                objectReturn.transform.localScale = Vector3.one;
            }
        }
        else
        {
            objectReturn = Instantiate(ItemPrefab);
            Transform tr = objectReturn.transform;
            tr.SetParent(transform, false);
            tr.localScale = ItemScale;
            RectTransform rt = objectReturn.GetComponent<RectTransform>();

            rt.anchorMin = new Vector2(0, 1);
            rt.anchorMax = new Vector2(0, 1);

            // The position is computed from ItemCount before the increment, so the new item goes
            // into the next grid cell.
            rt.SetLeftTopPosition(GetLastChildPosition(), rtTileList);
            ItemCount++;
        }

        return objectReturn;
    }

    // 마지막 아이템.
    public GameObject GetLastItem()
    {
        if (ItemCount == 0)
            return null;

        // Passing false reads the item without raising ItemCount.
        return GetItem(ItemCount - 1, false);
    }

    // 레이아웃 갱신~, 생선된 cell의 위치를 지정하고 컨테이너의 크기를 수정함.
    public void UpdateLayout()
    {
        // 래핑된 셀을 화면 밖으로 이동시킴.
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform tr = transform.GetChild(i);
            // Children past ItemCount are scaled to zero and have culling disabled, which hides
            // them without destroying them.
            bool isVisible = (i < ItemCount);
            tr.transform.localScale = (isVisible) ? ItemScale : Vector3.zero;

            ListItemBase listItem = tr.gameObject.GetComponent<ListItemBase>();
            if (listItem != null)
                listItem.EnableCulling = isVisible;
        }

        
        // With ItemSize 100x50, spacing 10x5, zero padding, 3 columns and 5 items, the width is
        // 110*3-10 = 320 and the height is 55*ceil(5/3)-5 = 105.
        Vector2 vecContainerSize =
            new Vector2(Padding.left + Padding.right + (ItemSize.x + ItemSpace.x) * Mathf.Min(ItemCount, ColumnCount),
            Padding.top + Padding.bottom + (ItemSize.y + ItemSpace.y) * Mathf.Ceil(((float)ItemCount / ColumnCount))
            ) - ItemSpace; ;
        GetComponent<RectTransform>().SetSize(vecContainerSize);
    }

    public void ResetScrollPosition()
    {
        gameObject.transform.localPosition = Vector2.zero;
    }

    public void DestroyAllChildren()
    {
        transform.DestroyAllChildren();
    }

    public void SetActive(bool bActive)
    {
        // When a scroll rect is assigned, its object is toggled so the whole scroll view shows or
        // hides.
        if (ParentScrollRect == null)
            gameObject.SetActive(bActive);
        else
            ParentScrollRect.gameObject.SetActive(bActive);
    }

    /// <summary>
    /// The column is ItemCount % ColumnCount and the row is ItemCount / ColumnCount. With 4 items,
    /// 3 columns and the sizes above, the result is (110, -55) before padding; y is negative
    /// because the grid grows downward from the top anchor.
    /// </summary>
    Vector2 GetLastChildPosition()
    {
        return new Vector2(
            Padding.left + (ItemSize.x + ItemSpace.x) * (ItemCount % ColumnCount),
            -Padding.top - ((ItemSize.y + ItemSpace.y) * (ItemCount / ColumnCount)));
    }
}
