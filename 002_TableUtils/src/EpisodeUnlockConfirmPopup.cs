/*
 * Asks the player to confirm unlocking an episode and shows its image, its name and the magic gem
 * cost. ApplyData stores the episode index and a callback, and OnEnable fills in the UI once the
 * data is applied. Confirming sends an unlock request through HTTPNetworkManager, and when a
 * response arrives the callback runs and the popup closes.
 */
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class EpisodeUnlockConfirmPopup : PopupBase
{
    public Image EpisodeImage;

    public CustomText EpisodeNameText;

    public ExtendButton CancelButton;

    public PrefabAttacher ConfirmCostButtonAttacher;

    private string _episodeIndex;

    private System.Action _onUnlocked;

    private void Awake()
    {
        base.Awake();

        CancelButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => {
            ClosePopup();
        });

        ConfirmCostButtonAttacher.Get<CostButton>().OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => {
            // Without an episode index no request is sent.
            if (string.IsNullOrEmpty(_episodeIndex))
                return;

            // If the popup is disabled before a response arrives, the subscription ends, so the
            // callback does not run and this handler does not close the popup.
            MonoBehaviourSingleton<HTTPNetworkManager>.Instance.EpisodeUnlock_AsObservable(_episodeIndex).TakeUntilDisable(this).Subscribe(data => {
                if (_onUnlocked != null)
                    _onUnlocked();
                ClosePopup();
            });
        });
    }

    #region BaseClass

    protected override void ApplyData()
    {
        base.ApplyData();

        _episodeIndex = (string)_data[0];
        _onUnlocked = (System.Action)_data[1];
    }

    void OnEnable()
    {
        if (_isApplyDataComplete == false)
            return;

        UpdateUI();
    }

    #endregion

    #region Main

    void UpdateUI()
    {
        JSONNode episodeInfo = TableUtils.Tables.EpisodeInfo.Get(_episodeIndex);

        string episodeImagePath = ResourceManager.GetEpisodeImagePath(episodeInfo["Image"].Value);
        MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite(episodeImagePath, EpisodeImage, MyEnum.RESOURCE_GROUP.USE_INSTANT);

        EpisodeNameText.text = episodeInfo["Name"].Value;

        CostButton costButton = ConfirmCostButtonAttacher.Get<CostButton>();
        int cost = TableUtils.Tables.MagicGemCostInfo.GetCost(episodeInfo["MagicGemCostIndex"].Value);
        // A cost of 0 is shown with CostType.None instead of MagicGem.
        if (cost == 0)
        {
            costButton.SetCost(cost, MyEnum.CostType.None);
        }
        else
        {
            costButton.SetCost(cost, MyEnum.CostType.MagicGem);
        }
        
        // This runs after SetCost so the label shows the opening text.
        costButton.LabelText.SetText("{Episode_EpisodeOpening}");
    }

    #endregion
}
