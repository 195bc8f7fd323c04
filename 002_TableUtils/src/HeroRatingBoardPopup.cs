/*
 * Shows a scrollable board of user ratings for one hero, with a pinned section above a paged list.
 * The pinned section holds the user's own post and up to three liked best posts. ApplyData reads
 * the hero index and runs _init, which loads the portrait and header, fetches the pinned data and
 * then the first page; OnEnable wires the scroll, write, sort and filter handlers through
 * UpdateUI. Every reload goes through _requestData, which either builds a local one-item page for
 * the Mine filter or posts a paged query to the server, and _addListItem then trims, fills and
 * repositions the normal list. _listCurrent mirrors the normal list's order and supplies the
 * cursor entry for the next page in either direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class HeroRatingBoardPopup : PopupBase
{
    /// <summary>
    /// The numeric value is sent as the request's Direction field; MoreForward pages are appended
    /// after the last shown entry and MoreBackward pages are placed before the first.
    /// </summary>
    public enum Direction
    {
        MoreForward  = -1,
        MoreBackward = 1,
    }

    /// <summary>
    /// Current mode of the board: CreateAt and Scroe are server-side sort orders, while Mine shows
    /// only the user's own post and never pages.
    /// </summary>
    public enum SortFilterType
    {
        CreateAt = 0,
        Scroe,
        Mine,
    }

    public IgnoreRaycastRawImage HeroLargePortraitImage;
    public HeroNameLayout        HeroNamelayout;
    public HeroRatingInfoSet     HeroRatingInfoSet;
    public Button                WriteButton;
    public ExtendButton          SortButtonCreatedAt;
    public ExtendButton          SortButtonScore;
    public ExtendButton          FilterButtonMine;
    public GameObject            EmptyMessage;

    public HeroRatingBoardListItem HeroRatingBoardListItemPrefab;
    public ScrollRect              ListItemScrollRect;
    public Transform               TotalItemContainer;
    public Transform               AlwaysTopItemContainer;
    public Transform               NormalItemContainer;

    /// <summary>
    /// How many best posts are requested for the pinned section; fewer can appear because entries
    /// without likes are dropped.
    /// </summary>
    static readonly int BEST_COUNT = 3;
    /// <summary>
    /// Cap on normal-list children, checked before each paged add; the surplus is trimmed from the
    /// end opposite to where the new page goes.
    /// </summary>
    static readonly int MAX_ITEM_COUNT = 200;
    /// <summary>
    /// Page size sent as Count with each list request.
    /// </summary>
    static readonly int ONE_PAGE_COUNT = 20;

    string _heroIndex = null;
    /// <summary>
    /// True while a paged list request is in flight; the scroll handler won't start another one
    /// while it is set.
    /// </summary>
    bool   _waitRequestGetList = false;
    /// <summary>
    /// Entries shown in the normal list, in display order from the top; the first and last entries
    /// are the cursors for backward and forward paging.
    /// </summary>
    List<JSONNode>                 _listCurrent = new List<JSONNode>();
    HeroRatingBoardListItemPool    _itemPool    = null;
    /// <summary>
    /// Resource path of the loaded portrait, kept so OnDestroy can unload it.
    /// </summary>
    string                         _heroTalkPortraitName       = string.Empty;
    /// <summary>
    /// Changes are observed in UpdateUI to reload the list; a UniRx ReactiveProperty only notifies
    /// when the value actually changes.
    /// </summary>
    ReactiveProperty<SortFilterType> _sortFilterType = new ReactiveProperty<SortFilterType>(SortFilterType.CreateAt);

    /// <summary>
    /// The user's own post, or null; it counts as existing only when it has a non-empty Id.
    /// </summary>
    JSONNode                   _myContent             = null;
    /// <summary>
    /// Everything added to the pinned section (own post plus best entries), used to keep those
    /// posts out of the normal list.
    /// </summary>
    List<JSONNode>             _listAlwaysTopContent  = new List<JSONNode>();
    /// <summary>
    /// Best posts from the last best request that have at least one like.
    /// </summary>
    List<JSONNode>             _listBest3Content      = new List<JSONNode>();

    protected override void Awake()
    {
        base.Awake();
        // The template is deactivated, so every copy made from it starts hidden and is shown only
        // after init has filled it.
        HeroRatingBoardListItemPrefab.SetActive(false);
        // The pool hands out normal-list items under NormalItemContainer; pinned items are
        // instantiated directly and never pooled.
        _itemPool = new HeroRatingBoardListItemPool(HeroRatingBoardListItemPrefab, NormalItemContainer);
        EmptyMessage.SetActive(false);
    }

    protected override void ApplyData()
    {
        base.ApplyData();

        // The first popup argument must be the hero index string.
        _heroIndex = (string)_data[0];
        _init();
    }

    void OnEnable()
    {
        // The handlers are rebuilt on each enable, and each chain ends at TakeUntilDisable, so
        // disabling and re-enabling doesn't stack duplicate handlers.
        UpdateUI();
    }

    private void OnDestroy()
    {
        if (HeroLargePortraitImage.texture != null && MonoBehaviourSingleton<ResourceManager>.IsCreated())
        {
            MonoBehaviourSingleton<ResourceManager>.Instance.Unload(_heroTalkPortraitName, false);
        }
    }

    void UpdateUI()
    {
        // Nothing is wired until the popup's data has been applied.
        if (!_isApplyDataComplete)
        {
            return;
        }

        // 스크롤
        ListItemScrollRect.GetComponent<ScrollRect>()
            .OnValueChangedAsObservable()
            .Where(pos => pos.y > 1.2f || pos.y < -0.1f)
            .ThrottleFirst(TimeSpan.FromSeconds(2))
            .TakeUntilDisable(this)
            .Subscribe(pos =>
            {
                Debug.Log("===" + pos.ToString() + ", " + _waitRequestGetList.ToString());
                // Mine shows a single local entry, so overscroll never pages.
                if (_sortFilterType.Value == SortFilterType.Mine)
                {
                    return;
                }

                // Events reach here only when the normalized y is beyond 1.2 or below -0.1, and at
                // most once per two seconds. Pulling past the top loads entries before the first
                // one; pulling past the bottom loads entries after the last one.
                if (pos.y > 1.1f && _waitRequestGetList == false)
                {
                    _requestData(false, Direction.MoreBackward);
                    Debug.Log("===ThrottleFirstFrame ---- : " + pos.ToString());
                }
                else if (pos.y < -0.1f && _waitRequestGetList == false)
                {
                    _requestData(false, Direction.MoreForward);
                    Debug.Log("===ThrottleFirstFrame ++++ : " + pos.ToString());
                }
            })
            .AddTo(this);

        // 작성
        WriteButton.OnClickAsObservable()
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                if (string.IsNullOrEmpty(_heroIndex))
                {
                    return;
                }

                // Configured minimum level for writing; below it the user gets a message and the
                // editor doesn't open.
                int iNeededLevel = JSONManager.GetSJObject("UserConfigInfo")["MinUserLevelForWritingRatingBoard"]["Value"].AsInt;
                if (MonoBehaviourSingleton<MyAccountInfo>.Instance.Level.Value < iNeededLevel)
                {
                    // 레벨이 부족합니다.
                    MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage( "HeroRating_NotEnoughLevel", iNeededLevel );
                    return;
                }

                if (!MonoBehaviourSingleton<MyAccountInfo>.Instance.IsEnableHeroRaingWrite(_heroIndex))
                {
                    // 내가 소유한 영웅만 평가할 수 있습니다.
                    MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("HeroRating_Write_NotOwnedHero");
                    return;
                }

                // A post with an Id means the user has already rated this hero, so the board
                // switches to Mine to show that post instead of opening the editor.
                if (_myContent != null && !string.IsNullOrEmpty(_myContent["Id"].Value))
                {
                    // 이미 평가하셨습니다.
                    _sortFilterType.Value = SortFilterType.Mine;
                    MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("AlreadyExistHeroRating");
                    
                    return;
                }

                // 작성
                PopupWindow.PopupCreateData Data = new PopupWindow.PopupCreateData(MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON);
                Data._closeType = MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON;
                // On a successful write, the new post becomes _myContent and the pinned section is
                // rebuilt. If Mine is already active, setting it again would not notify, so the
                // list is reloaded explicitly; otherwise the switch to Mine reloads the list
                // through the mode subscription.
                Action<JSONNode> writeSuccessCallback = (jData) =>
                {
                    _myContent = jData;
                    _updateAlwaysTopContent();

                    if (_sortFilterType.Value == SortFilterType.Mine)
                    {
                        _requestData(true, Direction.MoreForward);
                    }
                    _sortFilterType.Value = SortFilterType.Mine;
                };
                // The write popup receives the hero index and the callback as its parameters, in
                // this order.
                object[] param =
                {
                    _heroIndex,
                    writeSuccessCallback
                };

                MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("HeroRatingBoardWritePopup", "{HeroRatingBoardWrite}", param, Data);
            })
            .AddTo(this);

        // 정렬 - 생성일시
        SortButtonCreatedAt.OnClickAsObservable()
            .TakeUntilDisable(this)
            .Subscribe(_ => {
                // Clicking the button of the mode already active sets the same value and so causes
                // no reload.
                _sortFilterType.Value = SortFilterType.CreateAt;
            })
            .AddTo(this);

        // 정렬 - 점수
        SortButtonScore.OnClickAsObservable()
            .TakeUntilDisable(this)
            .Subscribe(_ => {
                _sortFilterType.Value = SortFilterType.Scroe;
            })
            .AddTo(this);

        // 필터
        FilterButtonMine.OnClickAsObservable()
            .TakeUntilDisable(this)
            .Subscribe(_ => {
                _sortFilterType.Value = SortFilterType.Mine;
            })
            .AddTo(this);

        // 모드 변경
        _sortFilterType.Skip(1)
            .TakeUntilDisable(this)
            .Subscribe((_) => {
            // Skip(1) drops the value the property emits on subscription, so only real mode
            // changes relabel the buttons and reload the list from its start.
            _updateSortButton();
            _requestData(true, Direction.MoreForward);
        });
    }

    void _init()
    {
        _loadLargePortrait();
        HeroNamelayout.Init( new HeroData(_heroIndex) );
        HeroRatingInfoSet.Init( _heroIndex );

        // Each time data is applied, the board restarts in CreateAt mode with matching labels.
        _sortFilterType.Value = SortFilterType.CreateAt;
        _updateSortButton();
        // The first page is requested only after both the own post and the best posts have
        // arrived, so __addListItemNormal can already skip pinned posts.
        _requestAlwaysTopData().Subscribe(_ =>
        {
            _requestData(true);
        }).AddTo(this);
    }

    IObservable<JSONNode[]> _requestAlwaysTopData()
    {
        // WhenAll waits for both requests; the Do step then rebuilds the pinned section and shows
        // its container if it has children.
        return Observable.WhenAll(new List<IObservable<JSONNode>>() { _requestMyData(), _requestBest3Data() })
            .Do(_ =>
            {
                _updateAlwaysTopContent();
                if (AlwaysTopItemContainer.childCount > 0)
                {
                    AlwaysTopItemContainer.SetActive(true);
                }
            });
    }

    void _updateAlwaysTopContent()
    {
        _listAlwaysTopContent.Clear();
        // Pinned items are recreated from data on every rebuild rather than reused.
        AlwaysTopItemContainer.DestroyAllChildren();

        string myId = string.Empty; // 중복 방지용
        HeroRatingBoardListItem myItem = null;
        // The own post goes first in both the list and the container.
        if (_myContent != null && string.IsNullOrEmpty(_myContent["Id"].Value) == false)
        {
            _listAlwaysTopContent.Add(_myContent);

            myId = _myContent["Id"].Value;
            myItem = Instantiate(HeroRatingBoardListItemPrefab, AlwaysTopItemContainer);
            myItem.init(_myContent, _onItemDeleteSuccess, _onChangeLike);
            myItem.SetActive(true);
        }

        for (int i = 0; i < _listBest3Content.Count; i++)
        {
            JSONNode jData = _listBest3Content[i];
            _listAlwaysTopContent.Add(jData);

            // An entry with an empty Id stays in _listAlwaysTopContent but gets no item.
            if (string.IsNullOrEmpty(jData["Id"]))
            {
                continue;
            }

            // If the user's own post is also a best post, its existing item is marked as best
            // instead of adding a second copy. For example, own Id "a" and best Ids "a","b" yield
            // two items, with the own post first.
            if (!string.IsNullOrEmpty(myId) && myId == jData["Id"].Value && myItem != null)
            {
                // 내 글이 best3 에 들어가있다.
                _myContent["_IsBest"] = true.ToString();
                myItem.SetBest(true);
            }
            else
            {
                // The _IsBest flag is written into the entry's JSON before init receives it.
                jData["_IsBest"] = true.ToString();
                HeroRatingBoardListItem item = Instantiate(HeroRatingBoardListItemPrefab, AlwaysTopItemContainer);
                item.init(jData, _onItemDeleteSuccess, _onChangeLike);
                item.SetActive(true);
            }
        }
    }

    IObservable<JSONNode> _requestMyData()
    {
        // Fetches the user's own post for this hero and stores it; request errors are passed to
        // the manager's ProcessRequestError.
        return MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/user/hero/rating/" + _heroIndex, HTTPMethods.Get, null, true, false, true)
            .Do(jData =>
            {
                _myContent = jData;
            }, MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError);
    }
    
    IObservable<JSONNode> _requestBest3Data()
    {
        // Asks for BEST_COUNT entries sorted by Score, with the same Direction value and starting
        // score as the first forward page of the Scroe list.
        JSONNode request = new JSONClass();
        request["Index"] = _heroIndex;
        request["Count"] = BEST_COUNT;
        request["Direction"] = -1;
        request["Sort"] = "Score";
        request["Score"] = "100000000";
           
        return MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/hero/rating/list", HTTPMethods.Post, request, true, false, true)
            .Do(jData =>
            {
                _listBest3Content.Clear();
                foreach (JSONNode node in jData.AsArray)
                {
                    // Only entries with a positive Like count are kept, so zero to three best
                    // posts can be pinned.
                    if (node["Like"].AsInt > 0)
                    {
                        _listBest3Content.Add(node);
                    }
                }
            }, MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError);
    }

    void _requestData(bool bInit, Direction direction = Direction.MoreForward)
    {
        // Nothing is requested before ApplyData has set the hero index.
        if (_heroIndex == null)
        {
            return;
        }

        // Mine mode never calls the server. It wraps _myContent in a one-element array, or uses an
        // empty array when there is no post, and feeds it through the same list path.
        if (_sortFilterType.Value == SortFilterType.Mine)
        {
            JSONArray arr = new JSONArray();
            if (_myContent != null && _myContent.ContainsKey("Id"))
            {
                arr[0] = _myContent;
            }
            _addListItem(bInit, arr, direction);
            return;
        }

        // The cursor is the last shown entry for forward paging and the first one for backward
        // paging; on an initial load or an empty list, a fixed bound is used instead.
        JSONNode baseContent = _getBaseContent(direction);
        JSONNode request = new JSONClass();
        request["Index"] = _heroIndex;
        request["Count"] = ONE_PAGE_COUNT;
        request["Direction"] = (int)direction;
        switch (_sortFilterType.Value)
        {
            case SortFilterType.CreateAt:
                request["Sort"] = "CreatedAt";
                if (baseContent != null && !bInit)
                {
                    // Time paging continues from the cursor's CreatedAt; the initial bound is a
                    // far-future time for forward and a far-past time for backward.
                    request["At"] = baseContent["CreatedAt"];
                }
                else
                {
                    request["At"] = (direction == Direction.MoreForward) ? "2099-01-01T00:00:00.000Z" : "1999-01-01T00:00:00.000Z";
                }
                break;
            case SortFilterType.Scroe:
                request["Sort"] = "Score";
                if (baseContent != null && !bInit)
                {
                    // Score paging works the same way, using the cursor's Score or a large
                    // positive or negative bound.
                    request["Score"] = baseContent["Score"];
                }
                else
                {
                    request["Score"] = (direction == Direction.MoreForward) ? "100000000" : "-100000000";
                }
                break;
            default:
                // Mine is handled above, so no request is made for any other value.
                return;
        }
                
        // The flag is cleared once the returned page has been added.
        _waitRequestGetList = true;
        MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/hero/rating/list", HTTPMethods.Post, request, false, false, true)
            .Subscribe(jData =>
            {
                _addListItem(bInit, jData.AsArray, direction);
                _waitRequestGetList = false;
            }).AddTo(this);
    }

    JSONNode _getBaseContent(Direction direction)
    {
        if (direction == Direction.MoreForward)
        {
            return _getLastContent();
        }

        return _getFirstContent();
    }

    JSONNode _getLastContent()
    {
        if (_listCurrent.Count > 0)
        {
            return _listCurrent[_listCurrent.Count - 1];
        }
        return null;
    }
    JSONNode _getFirstContent()
    {
        if (_listCurrent.Count > 0)
        {
            return _listCurrent[0];
        }
        return null;
    }

    void _updateSortButton()
    {
        // Only the active mode's label gets the ▼ marker.
        switch (_sortFilterType.Value)
        {
            case SortFilterType.CreateAt:
                SortButtonCreatedAt.LabelText.text = "{HeroRatingListSort_CreatedAt} ▼";
                SortButtonScore.LabelText.text     = "{HeroRatingListSort_Score}";
                FilterButtonMine.LabelText.text    = "{HeroRatingListSort_Mine}";
                break;
            case SortFilterType.Scroe:
                SortButtonCreatedAt.LabelText.text = "{HeroRatingListSort_CreatedAt}";
                SortButtonScore.LabelText.text     = "{HeroRatingListSort_Score} ▼";
                FilterButtonMine.LabelText.text    = "{HeroRatingListSort_Mine}";
                break;
            case SortFilterType.Mine:
                SortButtonCreatedAt.LabelText.text = "{HeroRatingListSort_CreatedAt}";
                SortButtonScore.LabelText.text     = "{HeroRatingListSort_Score}";
                FilterButtonMine.LabelText.text    = "{HeroRatingListSort_Mine} ▼";
                break;
        }
    }

    void _onItemDeleteSuccess(HeroRatingBoardListItem deletedItem)
    {
        bool needUpdateAlwaysTop = false;
        // Items in the pinned container don't come from the pool, so only normal-list items are
        // returned to it.
        string deletedItemId = deletedItem.Id;

        // 상단고정 아이템이면 하단 리스트에 없다.
        if (deletedItem.transform.parent != AlwaysTopItemContainer.transform)
        {
            _itemPool.Return(deletedItem);
        }

        // Deleting the user's own post clears _myContent; otherwise a matching best post is
        // removed. Either case rebuilds the pinned section, which drops the deleted item.
        if (_myContent != null && _myContent["Id"].Value == deletedItemId)
        {
            // 내가 삭제함
            _myContent = null;
            needUpdateAlwaysTop = true;
        }
        else
        {
            for (int i = 0; i < _listBest3Content.Count; i++)
            {
                JSONNode jData = _listBest3Content[i];
                if (jData["Id"].Value == deletedItemId)
                {
                    // Best3 글이 삭제됨
                    _listBest3Content.RemoveAt(i);
                    needUpdateAlwaysTop = true;
                    break;
                }
            }
        }

        if (needUpdateAlwaysTop)
        {
            _updateAlwaysTopContent();
        }
    }
    void _onChangeLike(HeroRatingBoardListItem changedItem)
    {
        // changedItem 은 항상 최신 정보이다.
        if (_myContent != null && _myContent["Id"].Value == changedItem.Id)
        {
            _myContent = changedItem.JData;
        }
        else
        {
            for (int i = 0; i < _listBest3Content.Count; i++)
            {
                if (_listBest3Content[i]["Id"].Value == changedItem.Id)
                {
                    _listBest3Content[i] = changedItem.JData;
                    break;
                }
            }
        }

        // 상단 고정도 갱신한다.
        for (int i = 0; i < AlwaysTopItemContainer.childCount; i++)
        {
            HeroRatingBoardListItem item = AlwaysTopItemContainer.GetChild(i).GetComponent<HeroRatingBoardListItem>();
            if (item.Id == changedItem.Id)
            {
                item.SetVoteInfo(changedItem.VoteState, changedItem.Like, changedItem.Dislike);
                break;
            }
        }
    }

    void _addListItem(bool bInit, JSONArray jContents, Direction direction)
    {
        // -1 means no reposition after the add.
        int ScrollPosno = -1;

        if (bInit)
        {
            // An initial load returns every normal item to the pool and clears _listCurrent. The
            // loop ends only because Return takes each item out of NormalItemContainer.
            while (NormalItemContainer.childCount > 0)
            {
                HeroRatingBoardListItem item = NormalItemContainer.GetChild(0).GetComponent<HeroRatingBoardListItem>();
                _itemPool.Return(item);
            }
            _listCurrent.Clear();

            // In Mine mode the own post appears in the normal list, so the pinned section is
            // hidden.
            if (_sortFilterType.Value == SortFilterType.Mine)
            {
                AlwaysTopItemContainer.SetActive(false);
            }
            else
            {
                AlwaysTopItemContainer.SetActive(AlwaysTopItemContainer.childCount > 0);
            }
        }
        else if (jContents.Count <= 0 && direction == Direction.MoreBackward)
        {
            // An empty backward page means the top has been reached, so the pinned section, which
            // forward trimming hides, is shown again if it has items.
            AlwaysTopItemContainer.SetActive(AlwaysTopItemContainer.childCount > 0);
        }

        if (direction == Direction.MoreForward)
        {
            // Trimming uses the count before the new page is added, so the list can hold up to
            // MAX_ITEM_COUNT plus one page. For example, 215 items before a forward add lose the
            // first 15, leaving 200; ScrollPosno becomes 200 if the page has entries, or 199 if it
            // is empty. The pinned section is hidden because the list's true top is no longer
            // shown.
            int exceedNum = NormalItemContainer.childCount - MAX_ITEM_COUNT;
            if (exceedNum > 0)
            {
                for (int i = 0; i < exceedNum; i++)
                {
                    if (NormalItemContainer.childCount <= 0)
                        break;

                    HeroRatingBoardListItem item = NormalItemContainer.GetChild(0).GetComponent<HeroRatingBoardListItem>();
                    _itemPool.Return(item);

                    _listCurrent.RemoveAt(0);
                }

                AlwaysTopItemContainer.SetActive(false);

                if (jContents.Count > 0)
                {
                    ScrollPosno = NormalItemContainer.childCount;
                }
                else
                {
                    ScrollPosno = NormalItemContainer.childCount - 1;
                }
            }

            __addListItemNormal(bInit, jContents, direction);
        }
        else
        {
            // Backward adds trim from the bottom instead, and when the page has entries the view
            // is repositioned to child 0.
            int exceedNum = NormalItemContainer.childCount - MAX_ITEM_COUNT;

            if (exceedNum > 0)
            {
                for (int i = 0; i < exceedNum; i++)
                {
                    if (NormalItemContainer.childCount <= 0)
                        break;

                    int idx = (NormalItemContainer.childCount - 1);
                    HeroRatingBoardListItem item = NormalItemContainer.GetChild(idx).GetComponent<HeroRatingBoardListItem>();
                    _itemPool.Return(item);

                    _listCurrent.RemoveAt(_listCurrent.Count - 1);
                }

                if (jContents.Count > 0)
                {
                    ScrollPosno = 0;
                }
            }

            __addListItemNormal(bInit, jContents, direction);
        }

        if (bInit)
        {
            // An initial load scrolls to the top by putting the content at y 0.
            TotalItemContainer.localPosition = TotalItemContainer.localPosition.SetY(0f);
        }
        else
        {
            if (ScrollPosno >= 0)
            {
                SetScrollPosition(ScrollPosno, direction);
            }
        }

        // The empty message shows only when neither container has children.
        EmptyMessage.SetActive(AlwaysTopItemContainer.childCount <= 0 && NormalItemContainer.childCount <= 0);
    }

    /// <summary>
    /// Scrolls the content so the child at index lines up in the viewport. The zero-second timer
    /// defers the work to a later frame, after the newly added items can be laid out.
    /// </summary>
    public void SetScrollPosition(int index, Direction direction)
    {
        Observable.Timer(TimeSpan.FromSeconds(0))
              .TakeUntilDestroy(this)
              .Take(1)
              .Subscribe(_ => {
                  Transform tr = NormalItemContainer.GetChild(index);
                  if (tr != null)
                  {
                      // The X scale is 0 while the position is computed and is restored to 1
                      // afterwards, which hides the content during the jump.
                      TotalItemContainer.localScale = TotalItemContainer.localScale.SetX(0f);

                      // Largest allowed offset: the content height minus the viewport height.
                      float totalHeight = TotalItemContainer.GetComponent<RectTransform>().GetHeight() - ListItemScrollRect.GetComponent<RectTransform>().GetHeight();
                      float listYPos = System.Math.Abs(tr.localPosition.y);

                      // The pinned section sits above the normal list inside the content, so its
                      // height is added while it is shown.
                      if (AlwaysTopItemContainer.gameObject.activeSelf)
                      {
                          listYPos += AlwaysTopItemContainer.GetComponent<RectTransform>().GetHeight();
                      }

                      if (direction == Direction.MoreForward)
                      {
                          // For forward paging, the target is brought to the bottom of the
                          // viewport instead of the top. For example, an item at y -500 with a
                          // 300-high pinned section, an 800-high viewport and a 100-high item
                          // gives 500 + 300 - 800 + 100 = 100.
                          listYPos += -ListItemScrollRect.GetComponent<RectTransform>().GetHeight() + tr.GetComponent<RectTransform>().GetHeight();
                      }

                      // The offset is clamped to totalHeight so the content never scrolls past its
                      // end.
                      if (listYPos < totalHeight)
                      {
                          TotalItemContainer.localPosition = TotalItemContainer.localPosition.SetY(listYPos);
                      }
                      else
                      {
                          TotalItemContainer.localPosition = TotalItemContainer.localPosition.SetY(totalHeight);
                      }
                  }

                  Debug.Log("SetScrollPosition:" + index.ToString() + "," + TotalItemContainer.localPosition.y.ToString());
                  TotalItemContainer.localScale = TotalItemContainer.localScale.SetX(1f);
        });
    }

    void __addListItemNormal(bool bInit, JSONArray jContents, Direction direction)
    {
        // Ids of pinned posts; those posts are skipped unless in Mine mode, so no post appears
        // twice.
        HashSet<string> alwaysTopContentIds = new HashSet<string>(_listAlwaysTopContent.Select(jData => jData["Id"].Value).ToList());

        foreach (JSONNode jData in jContents)
        {
            if (alwaysTopContentIds.Contains(jData["Id"].Value) && _sortFilterType.Value != SortFilterType.Mine)
            {
                continue;
            }

            // An entry without an Id ends the loop, and the rest of the page is not added.
            if (string.IsNullOrEmpty(jData["Id"]))
            {
                return;
            }

            HeroRatingBoardListItem item = _itemPool.Rent(direction);

            item.init(jData, _onItemDeleteSuccess, _onChangeLike);
            item.SetActive(true);

            // Forward entries are recorded at the end of _listCurrent and backward ones at the
            // front, keeping it in visible order for the cursors.
            if (direction == Direction.MoreForward)
            {
                _listCurrent.Add(jData);
            }
            else
            {
                _listCurrent.Insert(0, jData);
            }
        }
    }

    void _loadLargePortrait()
    {
        // Looks up the hero's entry in the HeroDirectionInfo table and loads its talk portrait
        // texture, keeping the path for unloading in OnDestroy.
        var heroDirectionData = JSONManager.GetSJObject("HeroDirectionInfo")[HeroData.GetHeroDirectionIndex(_heroIndex, string.Empty)];

        string texturename = ResourceManager.GetHeroTalkPortraitPath(heroDirectionData["TalkPortrait"].Value);
        HeroLargePortraitImage.texture = MonoBehaviourSingleton<ResourceManager>.Instance.Load(texturename, MyEnum.RESOURCE_GROUP.USE_INSTANT) as Texture;
        _heroTalkPortraitName = texturename;
    }
}
