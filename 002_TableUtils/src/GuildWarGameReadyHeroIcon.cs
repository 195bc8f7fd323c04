/*
 * Drives one hero tile on the guild war game-ready screen, used both in the pickable hero list and
 * in the selected-hero list. The owner calls SetData, which hides the tile, then
 * UpdateDisplayedItem, which builds or reuses the child HeroIcon and add-on, recomputes
 * ButtonState_ and fades the tile back in. Whether the tile is greyed out depends on two inputs,
 * the local _selected flag and ButtonState_, and both routes end in _refreshAlphaCover. Every
 * change in the panel's selected-hero count re-runs UpdateButtonState, and clicks are forwarded to
 * GuildWarGameReadyPanel.OnClickHeroIcon.
 */
using System;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using SimpleJSON;

public class GuildWarGameReadyHeroIcon : CustomLayoutItem, IDisplayedListItem {

    public HeroIcon HeroIconPrefab;
    public HeroIconAddOnForGuildWarGameReady GameReadyHeroIconAddOnPrefab;

    public ExtendButton Button;

    [HideInInspector]
    public HeroIcon HeroIcon;
    [HideInInspector]
    public HeroIconAddOnForGuildWarGameReady GameReadyHeroIconAddOn;

    /// <summary>
    /// Why a HeroList tile may not be picked; Selectable is 0 and the blocked reasons follow as 1
    /// to 4.
    /// </summary>
    public enum ButtonState : int {
        Selectable = 0,
        Uninteractable_Duplicated_HeroIndex,    // 選択済のヒーローとIndexが同じ
        Uninteractable_Full_MyHeroSlot,
        Uninteractable_BlockedHeroByEvolveGrade,
        Uninteractable_NotEnoughPromotionGrade
    }

    public ButtonState ButtonState_ { get; set; }

    /// <summary>
    /// Which list the tile sits in; None (0) is the state after Clear.
    /// </summary>
    public enum IconLocation : int {
        None = 0,
        HeroList,
        SelectedList
    }
    [HideInInspector]
    public IconLocation IconLocation_;

    /// <summary>
    /// Local selection flag; each change pushes Selected onto the HeroIcon and refreshes the grey
    /// cover.
    /// </summary>
    private ReactiveProperty<bool> _selected = new ReactiveProperty<bool>(false);

    /// <summary> 選択リスト用 </summary>
    public HeroData HeroData;
    public string HeroId {
        get {
            return HeroData.HeroId;
        }
    }
    public string HeroIndex {
        get {
            return HeroData.HeroIndex;
        }
    }

    private Transform _prevParent;
    private bool _enableSubscribeToHeroData;
    private bool _isAddedHeroStatByHeroCollectionSet;
    /// <summary>
    /// A value equal to the zero vector means no tween; any other value makes UpdateDisplayedItem
    /// slide the tile from there.
    /// </summary>
    private Vector3 _moveFromWorldPosition = new Vector3();

    //--------------------------------------------
    // Init
    //--------------------------------------------
    protected override void Awake() {
        base.Awake();
        // Before the first UpdateDisplayedItem, HeroIcon is still null, so this notification is
        // dropped; the forced re-notify at the end of UpdateDisplayedItem applies it later.
        _selected.TakeUntilDestroy(this).Subscribe(selected => {
            if (HeroIcon == null) return;
            HeroIcon.Selected = selected;
            _refreshAlphaCover();
        }).AddTo(this);

        // UniRx ReactiveProperty sends its current value on subscribe, so this also sets an
        // initial button state, and it runs again each time the selected count changes.
        MonoBehaviourSingleton<GuildWarGameReadyPanel>.Instance.SelectedHeroList.SelectedHeroCount.TakeUntilDestroy(this).Subscribe(_ => {
            UpdateButtonState();
        }).AddTo(this);

    }

    private void OnEnable() {
        // TakeUntilDisable ends this subscription on disable, so each enable adds exactly one live
        // click handler.
        Button.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ => {
            MonoBehaviourSingleton<GuildWarGameReadyPanel>.Instance.OnClickHeroIcon(this);
        }).AddTo(this);
    }

    private void OnDestroy() {
        /* Pool先で非activeになった後に情報を移すため、OnDisableでの破棄処理は行わない */
        if (GameReadyHeroIconAddOn != null) {
            GameReadyHeroIconAddOn.ForceDispose();
        }
    }

    /// <summary>
    /// 指定位置から移動してきたように見せる
    /// </summary>
    public void InitForTween(Vector3 fromWorldPosition) {
        // Only stores the start point; the move runs on the next UpdateDisplayedItem and uses this
        // value until it is replaced.
        _moveFromWorldPosition = fromWorldPosition;
    }
    /// <summary>
    /// 指定位置から移動してきたように見せる
    /// </summary>
    public void Tween(Vector3 fromWorldPosition) {
        // If the tile is already at the start point, nothing moves and the parent is not changed.
        if (fromWorldPosition != GetComponent<RectTransform>().position) {
            float tweetTime = 0.3f;
            // 所属を一旦別の親にすることで全表示を行う
            // はみ出して表示されてしまう可能性もあるが、これしか方法がない
            Vector3 pos = GetComponent<RectTransform>().position;
            GetComponent<RectTransform>().position = fromWorldPosition;
            _prevParent = gameObject.transform.parent;
            // Moving the tile under the root canvas lets it be drawn outside its list's bounds
            // during the 0.3 s slide.
            gameObject.transform.SetParent(UICanvas._Canvas.transform);
            // iTween calls OnTweenMoveUpdate by name every frame with the interpolated position,
            // then calls OnTweenMoveComplete.
            iTween.ValueTo(gameObject, iTween.Hash("from", fromWorldPosition, "to", pos, "time", tweetTime, "onupdate", "OnTweenMoveUpdate", "oncomplete", "OnTweenMoveComplete", "easetype", "easeoutquart"));
        }
    }
    private void OnTweenMoveUpdate(Vector3 newPosition) {
        GetComponent<RectTransform>().position = newPosition;
    }

    private void OnTweenMoveComplete() {
        // 親を戻す    
        gameObject.transform.SetParent(_prevParent);
    }


    private void _refreshAlphaCover() {
        if (HeroIcon == null) {
            return;
        }
        // The tile is covered when it is selected or blocked for any reason; for example, an
        // unselected tile in Uninteractable_Full_MyHeroSlot is still covered.
        if (HeroIcon.Selected == true || ButtonState_ != ButtonState.Selectable) {
            HeroIcon.AlphaCover = true;
        } else {
            HeroIcon.AlphaCover = false;
        }
    }

    public void SetData(IconLocation iconLocation, HeroData heroData, bool enableSubscribeToHeroData = true, bool isAddedHeroStatByHeroCollectionSet = true) {
        HeroData = heroData;
        IconLocation_ = iconLocation;

        // The tile stays invisible until UpdateDisplayedItem sets alpha back to 1, so SetData has
        // to be followed by that call.
        CanvasGroup.alpha = 0;
        _enableSubscribeToHeroData = enableSubscribeToHeroData;
        _isAddedHeroStatByHeroCollectionSet = isAddedHeroStatByHeroCollectionSet;
    }

    public void Clear() {
        HeroData = null;
        IconLocation_ = IconLocation.None;
        // Clears the selection through the reactive flag so the cover updates too; ButtonState_
        // and the child icons are kept for reuse.
        UnselectThisHero();

        CanvasGroup.alpha = 0;
    }

    public void UpdateDisplayedItem() {
        UpdateButtonState();

        if (HeroIcon == null) {
            // Each child icon is created once per tile and reused across SetData and Clear cycles.
            HeroIcon = Instantiate(HeroIconPrefab, transform);
        }
        // Tapping the icon and its tooltip work only in the selected list; in the hero list,
        // clicks come through the outer Button.
        HeroIcon.Button.enabled = IconLocation_ == IconLocation.SelectedList;
        HeroIcon.EnableClickTooltip = IconLocation_ == IconLocation.SelectedList;
        HeroIcon.EnableSubscribeToHeroData = _enableSubscribeToHeroData;
        HeroIcon.Init(HeroData, MyEnum.HEROICON_TYPE.ONLY_ILEP, _enableSubscribeToHeroData, _isAddedHeroStatByHeroCollectionSet);

        if (GameReadyHeroIconAddOn == null) {
            GameReadyHeroIconAddOn = Instantiate(GameReadyHeroIconAddOnPrefab, transform);
        }
        //HeroDataが代入されたタイミングではUpdateHeroReinforceRankで空になるため、ここで再度セットとInitを行う。
        GameReadyHeroIconAddOn.HeroData = HeroData;
        GameReadyHeroIconAddOn.InitForGameReady();

        // 移動を行う
        if (_moveFromWorldPosition != new Vector3()) {
            Tween(_moveFromWorldPosition);
        }

        // Re-sends the unchanged value so a HeroIcon that was just created gets Selected and the
        // alpha cover.
        _selected.SetValueAndForceNotify(_selected.Value);
        CanvasGroup.alpha = 1.0f;
    }

    private void SetButtonState(ButtonState state) {
        ButtonState_ = state;
        _refreshAlphaCover();
    }

    //--------------------------------------------
    // Methods
    //--------------------------------------------

    /// <summary>
    /// 状態によって、ボタンが押された時の挙動を決める関数。
    /// </summary>
    public void UpdateButtonState() {
        /* ボタンの初期状態 */
        SetButtonState(ButtonState.Selectable);
        // Only HeroList tiles can be blocked; SelectedList and None tiles stay Selectable. The
        // checks run in priority order, so a full slot wins over a duplicate index, which wins
        // over promotion grade.
        if (IconLocation_ == IconLocation.HeroList) {

            System.Func<bool> checkIsEnoughHeroPromotionGrade = () => {
                var value = 0;
                if (value == -1 || HeroData.PromotionGrade.Value < value) {
                    return false;
                } else {
                    return true;
                }
            };

            /* 以下、状態を変更する */
            if (MonoBehaviourSingleton<GuildWarGameReadyPanel>.Instance.SelectedHeroList.SelectedHeroCount.Value >=
                MonoBehaviourSingleton<GuildWarGameReadyPanel>.Instance.SelectedHeroList.MAX_SELECTABLE_HERO_COUNT) {
                SetButtonState(ButtonState.Uninteractable_Full_MyHeroSlot);

            } else if (MonoBehaviourSingleton<GuildWarGameReadyPanel>.Instance.SelectedHeroList.IsHeroIndexExist(HeroData.HeroIndex)) {
                // 渡されたソートインデックスを持つキャラが、選択リストに居ない時（＝選択処理） && 渡されたソートインデックスを持つキャラが、HeroListに複数体いる時（重複する）
                SetButtonState(ButtonState.Uninteractable_Duplicated_HeroIndex);
            
            } else if (!checkIsEnoughHeroPromotionGrade.Invoke()) {
                SetButtonState(ButtonState.Uninteractable_NotEnoughPromotionGrade);
            }

        }
    }

    /// <summary>
    /// Setting the same value again does not notify, so calling this twice is harmless.
    /// </summary>
    public void SelectThisHero() {
        _selected.Value = true;
    }
    public void UnselectThisHero() {
        _selected.Value = false;
    }
    public bool IsSelectable() {
        // Buttonの状態がSelectableであり、Selectedがfalse（リストの未選択状態、もしくは、このオブジェクトが未選択の場合）を選択可能とする。
        if (ButtonState_ == GuildWarGameReadyHeroIcon.ButtonState.Selectable && _selected.Value == false) {
            return true;
        } else {
            return false;
        }
    }
}
