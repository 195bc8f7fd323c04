/*
 * One slot of a guild war hero team that holds at most one hero icon and lets that hero be dragged
 * onto another slot. Init sets the slot index, the flags passed on to icons the slot creates, and
 * the required promotion grade, then empties the slot. AddHero makes a new icon from the prefab
 * using the given icon's HeroData and leaves the source icon in place. A drag creates a floating
 * copy under the canvas, kept in the static _itemBeingDragged, and hides the original. OnDrop on
 * the target slot asks SelectedHeroList.SwitchHero to swap the heroes, and OnEndDrag on the source
 * slot restores the original if the copy is still there.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SimpleJSON;

public class GuildWarEmptySlot : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler
{
    #region Serialize Fields

    public GuildWarGameReadyHeroIcon GuildWarGameReadyHeroIconPrefab;

    public CustomText RequiredHeroPromotionGradeText;
    #endregion

    #region Fields

    /// <summary>
    /// Static and shared by every slot, so the target slot's OnDrop can see the copy started by the
    /// source slot, and only one drag copy exists at a time.
    /// </summary>
    public static GuildWarGameReadyHeroIcon _itemBeingDragged;

    public GuildWarGameReadyHeroIcon GuildWarGameReadyHeroIcon { get; private set; }

    public int SlotIndex { get; private set; }

    // 요구 영웅 승급 등급
    int _requiredHeroPromotionGrade;

    bool _enableSubscribeToHeroData;
    bool _isAddedHeroStatByHeroCollectionSet;

    #endregion

    #region Properties

    /// <summary>
    /// A value above zero shows the requirement text. Zero or less hides it, and CanAdd then
    /// accepts any hero with grade zero or higher.
    /// </summary>
    public int RequireHeroPromotionGrade
    {
        get { return _requiredHeroPromotionGrade; }
        set
        {
            _requiredHeroPromotionGrade = value;

            if (_requiredHeroPromotionGrade > 0)
            {
                RequiredHeroPromotionGradeText.SetText("{Jungle_RequirePromotionGrade}", _requiredHeroPromotionGrade);
                RequiredHeroPromotionGradeText.SetActive(true);
            }
            else
            {
                RequiredHeroPromotionGradeText.SetActive(false);
            }
        }
    }

    #endregion

    #region Public Methods

    public bool IsEmpty()
    {
        return GuildWarGameReadyHeroIcon == null;
    }

    public void Init(int slotIndex, bool enableSubscribeToHeroData = true, bool isAddedHeroStatByHeroCollectionSet = true)
    {
        SlotIndex = slotIndex;
        _enableSubscribeToHeroData = enableSubscribeToHeroData;
        _isAddedHeroStatByHeroCollectionSet = isAddedHeroStatByHeroCollectionSet;
        
        if (MonoBehaviourSingleton<GameReadyPanel>.Instance.GameMode == MyEnum.GAME_MODE.Jungle)
        {
            string jungleMapIndex = MonoBehaviourSingleton<GameReadyPanel>.Instance.GetJungleMapIndex();

            // In Jungle mode, the requirement is the entry at this slot index in the current map's
            // RequiredHeroPromotionGrade array from JungleMapInfo.
            RequireHeroPromotionGrade = TableUtils.Tables.JungleMapInfo.Get(jungleMapIndex, "RequiredHeroPromotionGrade")[slotIndex].AsInt;
        }
        else
        {
            RequireHeroPromotionGrade = 0;
        }

        // Init always leaves the slot empty, destroying any icon it held.
        RemoveHero();
    }

    /// <summary>
    /// Example: with a requirement of 3, a grade-2 hero is refused, a grade-3 hero is accepted, and
    /// an occupied slot refuses every hero.
    /// </summary>
    public bool CanAdd(int heroPromotionGrade)
    {
        if (GuildWarGameReadyHeroIcon != null)
            return false;

        if (heroPromotionGrade < RequireHeroPromotionGrade)
            return false;

        return true;
    }

    public bool AddHero(GuildWarGameReadyHeroIcon gameReadyHeroIcon, Vector3 tweenFromWorldPosition)
    {
        if (!CanAdd(gameReadyHeroIcon.HeroData.PromotionGrade.Value))
            return false;

        // The icon is instantiated as a child of this slot and pinned to its top-left corner.
        GuildWarGameReadyHeroIcon = Instantiate(GuildWarGameReadyHeroIconPrefab, transform);
        GuildWarGameReadyHeroIcon.SetActive(true);
        GuildWarGameReadyHeroIcon.GetComponent<RectTransform>().SetLeftTopPosition(Vector2.zero);
        GuildWarGameReadyHeroIcon.SetData(GuildWarGameReadyHeroIcon.IconLocation.SelectedList, gameReadyHeroIcon.HeroData, _enableSubscribeToHeroData, _isAddedHeroStatByHeroCollectionSet);
        GuildWarGameReadyHeroIcon.UpdateDisplayedItem();

        // An exact (0,0,0) position means "no tween", so the icon simply appears in place.
        if (tweenFromWorldPosition != default(Vector3))
            GuildWarGameReadyHeroIcon.InitForTween(tweenFromWorldPosition);

        return true;
    }

    public void RemoveHero()
    {
        if (GuildWarGameReadyHeroIcon != null)
        {
            // Destroying the icon's GameObject and clearing the reference are both needed, because
            // IsEmpty and CanAdd check only the reference.
            Destroy(GuildWarGameReadyHeroIcon.gameObject);
            GuildWarGameReadyHeroIcon = null;
        }
    }
    #endregion

    #region CallbackMethods

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (GuildWarGameReadyHeroIcon == null)
            return;

        // Destroy Prev
        if (_itemBeingDragged != null)
        {
            Destroy(_itemBeingDragged.gameObject);
            _itemBeingDragged = null;
        }

        // The copy is parented to the UI canvas so it can move freely over the slot layout.
        _itemBeingDragged = Instantiate(GuildWarGameReadyHeroIconPrefab, UICanvas._Canvas.transform).GetComponent<GuildWarGameReadyHeroIcon>();
        _itemBeingDragged.SetActive(true);
        _itemBeingDragged.SetData(GuildWarGameReadyHeroIcon.IconLocation.SelectedList, GuildWarGameReadyHeroIcon.HeroData, _enableSubscribeToHeroData, _isAddedHeroStatByHeroCollectionSet);
        _itemBeingDragged.UpdateDisplayedItem();

        // Turning off raycast blocking lets the pointer reach the slot under the copy, so that
        // slot receives OnDrop.
        _itemBeingDragged.CanvasGroup.blocksRaycasts = false;

        GuildWarGameReadyHeroIcon.gameObject.SetActive(false);   // Set invisible original object
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (_itemBeingDragged == null)
            return;

        // The copy is offset half its width left and half its height up from the pointer's world
        // point, using the conversions in SystemSetting.
        Vector2 itemSize = _itemBeingDragged.GetComponent<RectTransform>().GetSize();

        // Move to Mouse Pos
        Vector3 mousePos = new Vector3
        (
            SystemSetting.GetWorldX(Input.mousePosition.x) - itemSize.x / 2f,
            SystemSetting.GetWorldY(Input.mousePosition.y) + itemSize.y / 2f,
            0
        );

        _itemBeingDragged.GetComponent<RectTransform>().position = mousePos;
    }

    /// <summary>
    /// Unity sends OnDrop to the target before OnEndDrag to the source. After a successful swap the
    /// copy is already destroyed, so this method returns early; otherwise it restores the original.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (_itemBeingDragged == null)
            return;

        // If Original Item Exists, Set Visible
        var prevSlot = eventData.pointerDrag.GetComponent<GuildWarEmptySlot>();
        if (prevSlot.GuildWarGameReadyHeroIcon != null)
        {
            prevSlot.GuildWarGameReadyHeroIcon.gameObject.SetActive(true);
            prevSlot.GuildWarGameReadyHeroIcon.Tween(_itemBeingDragged.GetComponent<RectTransform>().position);
        }

        // Destroy Item Being Dragged
        Destroy(_itemBeingDragged.gameObject);
        _itemBeingDragged = null;
    }

    public void OnDrop(PointerEventData eventData)
    {
        if (_itemBeingDragged == null)
            return;

        // Swith Heroes
        if (!MonoBehaviourSingleton<GuildWarGameReadyPanel>.Instance.SelectedHeroList.SwitchHero(eventData.pointerDrag.GetComponent<GuildWarEmptySlot>(), this, _itemBeingDragged.GetComponent<RectTransform>().position))
            return;

        // Destroy Item Being Dragged
        Destroy(_itemBeingDragged.gameObject);
        _itemBeingDragged = null;
    }
    #endregion
}
