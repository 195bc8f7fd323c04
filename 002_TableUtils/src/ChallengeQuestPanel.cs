/*
 * Shows the player's challenge quest packs six per page in a tile list, with wrap-around paging.
 * While enabled, it rebuilds the page whenever the account's challenge quest data reports a change
 * and whenever the previous or next button is clicked. All three subscriptions end when the
 * component is disabled. The button handlers count pages from the list cached by the last rebuild,
 * while UpdateUI fetches the sorted list again and clamps the page before filling tiles.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine.UI;
using UniRx;

public class ChallengeQuestPanel : MonoBehaviourSingleton<ChallengeQuestPanel>
{
    public ExtendButton PrevButton;
    public ExtendButton NextButton;
    public TileList TileList;

    List<JSONNode> listChallengeQuestPackInfo = new List<JSONNode>();
    /// <summary>
    /// Page size; (Count - 1) / 6 + 1 gives 1 page for 0 to 6 items (integer division truncates -1
    /// / 6 to 0) and 2 pages for 7 to 12.
    /// </summary>
    readonly int itemCountPerPage = 6;
    /// <summary>
    /// One-based and kept across disable and enable, so the panel can reopen on the page it was
    /// left at.
    /// </summary>
    int currentPage = 1;


    void Awake()
    {
        PrevButton.UseDefaultClickSound = false;
        NextButton.UseDefaultClickSound = false;
        TileList.ItemPrefab.SetActive(false);
    }

    void OnEnable()
    {
        MonoBehaviourSingleton<MyAccountInfo>.Instance.ChallengeQuestDatas.Changed
                                                                    .TakeUntilDisable(this)
                                                                    .Subscribe(_ => UpdateUI())
                                                                    .AddTo(this);


        PrevButton.OnClickAsObservable()
                  .TakeUntilDisable(this)
                  .Subscribe(_ =>
                  {
                      // Uses the list cached by UpdateUI; with 13 items there are 3 pages, so Prev
                      // on page 1 wraps to page 3.
                      int TotalPage = (listChallengeQuestPackInfo.Count - 1) / itemCountPerPage + 1;
                      if (currentPage <= 1)
                      {
                          currentPage = TotalPage;
                      }
                      else
                      {
                          currentPage--;
                      }

                      UpdateUI();
                  })
                  .AddTo(this);

        NextButton.OnClickAsObservable()
                  .TakeUntilDisable(this)
                  .Subscribe(_ =>
                  {
                      int TotalPage = (listChallengeQuestPackInfo.Count - 1) / itemCountPerPage + 1;
                      // Mirror of Prev: on the last page Next wraps back to page 1.
                      if (currentPage >= TotalPage)
                      {
                          currentPage = 1;
                      }
                      else
                      {
                          currentPage++;
                      }

                      UpdateUI();
                  })
                  .AddTo(this);
    }

    void UpdateUI()
    {
        listChallengeQuestPackInfo = MonoBehaviourSingleton<MyAccountInfo>.Instance.ChallengeQuestDatas
                                                                      .GetSortedQuestPackInfoList();

        int TotalPage = (listChallengeQuestPackInfo.Count - 1) / itemCountPerPage + 1;
        // If the refreshed list shrank, say from 13 items to 5 while on page 3, TotalPage becomes
        // 1 and the page resets to 1 rather than to the last page.
        if (currentPage > TotalPage)
        {
            currentPage = 1;
        }

        // Tiles are cleared before refilling so that a shorter last page does not keep tiles from
        // the previous page.
        TileList.Clear();
        // Page 2 gives baseIndex 6, so tiles 0 to 5 show items 6 to 11; the loop breaks early when
        // the list runs out.
        int baseIndex = (currentPage - 1) * itemCountPerPage;
        for (int i = 0; i < itemCountPerPage; i++)
        {
            if (i + baseIndex >= listChallengeQuestPackInfo.Count)
                break;

            ChallengeQuestPackItem Item = TileList.GetItem<ChallengeQuestPackItem>(i);
            Item.Init(listChallengeQuestPackInfo[i + baseIndex]);
            Item.SetActive(true);
        }

        TileList.UpdateLayout();
    }
}
