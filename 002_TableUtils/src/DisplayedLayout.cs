/*
 * Tracks layout items whose content has not been refreshed yet, and refreshes each one once it
 * overlaps a vertical window around the scroll viewport. Items join the pending list when Get
 * hands them out or AddToUpdateList passes them in. They leave it when released, cleared or
 * refreshed. While enabled, scroll changes run UpdateDisplayedItems through two frame-throttled
 * subscriptions, and OnEnable also runs it once directly.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class DisplayedLayout : CustomLayoutManager
{
    public ScrollRect ScrollRect;
    public RectTransform ItemContainerRect;
    public int										ThrottleFrameCount						= 1;
    public float									MaskMagnificationRate					= 1.0f;
    /// <summary>
    /// Pending rects. An item added twice is refreshed once for each entry.
    /// </summary>
    private List<RectTransform>						_listItemRectsToUpdate					= new List<RectTransform>();
    private List<int>								_listItemIndicesToRemove				= new List<int>();
    private float _maskTopY;
    private float _maskBottomY;
    private float _listItemPivotY;
    private float _listItemPivotHeight;
	
    protected override void Awake()
    {
        base.Awake();
        ItemContainerRect = ItemContainer.GetComponent<RectTransform>();

        var rectTransformItemPrefab = ItemPrefab.GetComponent<RectTransform>();
        var itemPrefabHeight = rectTransformItemPrefab.GetHeight();

        _listItemPivotHeight = itemPrefabHeight * rectTransformItemPrefab.pivot.y;
        _listItemPivotY = itemPrefabHeight - _listItemPivotHeight;
	}

    public override T Get<T>(bool active = true)
    {
        var item = base.Get<T>(active);
        _listItemRectsToUpdate.Add(item.GetComponent<RectTransform>());

        return item;
	}

    public override void Release<T>(T item)
    {
        _listItemRectsToUpdate.Remove(item.GetComponent<RectTransform>());
        base.Release(item);
	}

    public override void ReleaseAll()
    {
        _listItemRectsToUpdate.Clear();
        base.ReleaseAll();
	}

    public void AddToUpdateList(CustomLayoutItem customLayoutItem)
    {
        _listItemRectsToUpdate.Add(customLayoutItem.GetComponent<RectTransform>());
	}

    private void OnEnable()
    {
        // ThrottleFirstFrame reacts to the first scroll event and then ignores events for
        // ThrottleFrameCount frames, while ThrottleFrame fires once events stop for that many
        // frames, so both the start and the end of a scroll are handled. TakeUntilDisable ends
        // both, so re-enabling does not stack subscriptions.
        this.ScrollRect.OnValueChangedAsObservable().ThrottleFirstFrame(ThrottleFrameCount).TakeUntilDisable(this).Subscribe(data =>
        {
            UpdateDisplayedItems();
			}).AddTo(this);

        this.ScrollRect.OnValueChangedAsObservable().ThrottleFrame(ThrottleFrameCount).TakeUntilDisable(this).Subscribe(data =>
        {
            UpdateDisplayedItems();
			}).AddTo(this);

        UpdateDisplayedItems();
	}
    public void ForceRebuildLayoutImmediate()
    {
        var layoutGroup = ItemContainer.GetComponent<LayoutGroup>();
        if (layoutGroup == null)
            return;
        // Toggling the group marks its layout dirty before the immediate rebuild. Without a
        // LayoutGroup nothing is rebuilt.
        layoutGroup.enabled = false;
        layoutGroup.enabled = true;
        LayoutRebuilder.ForceRebuildLayoutImmediate(ItemContainerRect);
	}
    public void UpdateDisplayedItems()
    {
        if (_listItemRectsToUpdate.Count == 0)
            return;

        var maskHeight		= ScrollRect.viewport.GetHeight();
        var scaledUpHeight 	= maskHeight * MaskMagnificationRate;
        // Half the extra height of the magnified mask: a viewport 1000 high at rate 1.2 gives 1200
        // and an offset of 100.
        var scaledOffsetY	= (scaledUpHeight - maskHeight) * 0.5f;

        // Window edges in container space: with that offset and the container at local y 300, top
        // is 100 - 300 = -200 and bottom is -200 - 1100 = -1300.
        _maskTopY 		= scaledOffsetY - ItemContainerRect.localPosition.y;
        _maskBottomY	= _maskTopY - (maskHeight + scaledOffsetY);

        _listItemIndicesToRemove.Clear();

        for (int i = 0; i < _listItemRectsToUpdate.Count; ++i)
        {
            var rectItem 	= _listItemRectsToUpdate[i];
            var topY		= GetPositionTopY(rectItem);
            var bottomY		= topY - rectItem.GetHeight();

            // Items wholly above or below the window stay pending for a later pass.
            if (bottomY > _maskTopY || topY < _maskBottomY)
                continue;

            var displayedItem = _listItemRectsToUpdate[i].gameObject.GetComponent<IDisplayedListItem>();

            if (displayedItem != null)
                displayedItem.UpdateDisplayedItem();

            _listItemIndicesToRemove.Add(i);
        }

        if (_listItemIndicesToRemove.Count > 0)
        {
            // Removes from the highest index down, so each removal leaves the indices still to be
            // removed unshifted.
            for (int i = _listItemIndicesToRemove.Count - 1; i >= 0; --i)
                _listItemRectsToUpdate.RemoveAt(_listItemIndicesToRemove[i]);
        }

        _listItemIndicesToRemove.Clear();
	}	
    /// <summary>
    /// Turns a child's pivot-based local y into the y of its top edge, measured from the
    /// container's top edge. With container pivot y 1, a child 100 high with pivot y 0.5 at local y
    /// -250 gives -250 + 0 + 50 = -200.
    /// </summary>
    private float GetPositionTopY(RectTransform rtChild)
    {
        var parentHeight	= ItemContainerRect.GetHeight();

        // 부모 pivot - 얼마나 각도가 떨어져 있는지..
        var parentPivot = ItemContainerRect.pivot;
        var selfPivot 	= rtChild.pivot;
        var pivot2Diff 	= parentPivot - selfPivot;

        // 부모 pivot - 중심점으로했을때 대상.
        var currentTopY		=	rtChild.localPosition.y;

        return currentTopY + parentHeight * (parentPivot.y - 1f) + rtChild.GetHeight() * (1f - selfPivot.y);
    }
    public override void Clear()
    {
        base.Clear();
        _listItemIndicesToRemove.Clear();
        _listItemRectsToUpdate.Clear();
	}
}
