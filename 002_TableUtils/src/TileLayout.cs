using UnityEngine;

public class TileLayout : MonoBehaviour {
	//매프레임마다 레이아웃을 체크하지 않기때문에
	//리스트 컨텐츠가 업데이트 될때는 UpdateLayout이라는 메소드를 수동으로 호출해서 레이아웃을 갱신한다.
	public uint Column;	//한줄에 아이템 갯수.
	public Vector2 ItemSpace; // spacing between items
	public Vector2 ItemSize;

	
    public int ItemCount { get; set; }
    public bool CachedItem { get; set; }

	public void Clear()
	{
		ItemCount = 0;
	}

	// 해당 인덱스의 아이템이 이아이템 리스트에 이너게이트 리스트에 존재 하는지..
	public bool HasItem(int index)
	{
		return index < transform.childCount;
	}

	
	// 마지막 아이템.
	public GameObject GetLastItem()
	{
		if (ItemCount == 0)
			return null;

		return GetItem(ItemCount - 1);
	}
	

	// 해당 인덱스의 아이템을 반환.
	public GameObject GetItem(int index)
	{
        if (HasItem(index))
        {

            return transform.GetChild(index).gameObject;
        }
        else
            return null;
	}
	
	// 마지막에 아이템 추가.
	public void AddItem(GameObject goItem)
	{

        goItem.transform.SetParent(transform, false);
        goItem.transform.localScale = Vector3.one;

        // Uses ItemCount as the new item's index, so it must run before the increment.
        goItem.GetComponent<RectTransform>().SetLeftTopPosition(GetLastChildPosition());
        ItemCount++;
	}

	

	// 레이아웃 갱신~, 생선된 cell의 위치를 지정하고 컨테이너의 크기를 수정함.
	public void UpdateLayout()
	{
        // 래핑된 셀을 화면 밖으로 이동시킴.
        for (int i = ItemCount; i < this.transform.childCount; i++)
        {
            if (CachedItem)
            {
                // Hidden children stay in place, so HasItem and GetItem still find them.
                this.transform.GetChild(i).gameObject.transform.localScale = Vector3.zero;
            }
            else
            {
				Destroy(this.transform.GetChild(i).gameObject);
            }
        }

        // The size spans the last column and row in use, plus one ItemSize. For 5 items and Column
        // 3, that is two horizontal steps and one vertical step.
        gameObject.GetComponent<RectTransform>().SetSize(
            new Vector2((ItemSize.x + ItemSpace.x) * System.Math.Min(System.Math.Max(ItemCount - 1, 0), Column - 1),
            (ItemSize.y + ItemSpace.y) * (System.Math.Max(ItemCount - 1, 0) / Column)) + ItemSize);

        ResetScrollPosition();
	}

    public void ResetScrollPosition()
    {
        gameObject.transform.localPosition = Vector2.zero;
    }

    public void DestroyAllChildren()
    {
        transform.DestroyAllChildren();
    }

	Vector2 GetLastChildPosition()
	{
        // Fills rows left to right, with rows going down from the top. With Column 3, the fifth
        // item (ItemCount 4) goes to column 1, row 1.
        return new Vector2(
            (ItemSize.x + ItemSpace.x) * (ItemCount % Column),
            -((ItemSize.y + ItemSpace.y) * (ItemCount / Column)));
	}


}
