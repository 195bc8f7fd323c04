/*
 * Shows progress toward the next episode-point reward for one episode and difficulty and lets the
 * player view the reward list or claim the reward. SetData stores the keys, finds the difficulty
 * row index and point icon, then calls UpdateUI. UpdateUI reads earned and used points from
 * EpisodeManager and picks the next reward with GetNextRewardsInfo. While the object is enabled,
 * later changes to EpisodeManager.Episodes refresh the view, and OnDisable clears the keys so
 * UpdateUI does nothing until SetData runs again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using UniRx;
using UniRx.Triggers;

public class EpisodeRewardsStatus : MonoBehaviour
{
    #region UnityEditorControl

    public PropertyIcon ProductIcon_;
    public Image CannotReceiveStatus;
    public Text CannotReceiveText;
    public Image PointImage;
    public Image CanReceiveStatus;
    public Text CanReceiveText;

    public ExtendButton DisplayRewardsButton;
    public ExtendButton ReceiveRewardsButton;

    #endregion

    string _episodeIndex;
    string _episodeDifficultyIndex;
    MyEnum.EpisodeDifficultyType _episodeDifficulty;

    /// <summary>
    /// RequirePoint of the reward being shown, 0 when there is none; OnClickReceiveRewards sends it
    /// to the server.
    /// </summary>
    int _nextRequirePoint;
    void OnEnable()
    {
        // Skip(1) drops the first emission, so only later changes to the episode data cause a
        // refresh.
        EpisodeManager.Episodes.Skip(1).TakeUntilDisable(this).Subscribe(_ =>
        {
            UpdateUI();
        });
    }

    void OnDisable()
    {
        _episodeIndex = string.Empty;
        _episodeDifficultyIndex = string.Empty;
    }

    public void SetData(string episodeIndex, MyEnum.EpisodeDifficultyType episodeDifficulty)
    {
        _episodeIndex = episodeIndex;
        _episodeDifficulty = episodeDifficulty;

        JSONNode episodeDifficultyInfo = TableUtils.Tables.EpisodeDifficultyInfo.GetBy(episodeIndex, episodeDifficulty);
        // The JSON node converts to its string value; this index keys the reward table and the
        // reward-list popup.
        _episodeDifficultyIndex = episodeDifficultyInfo[Consts.Param.Index];

        string pointImagePath = TableUtils.Tables.EpisodeDifficultyInfo.GetPointImagePath(_episodeIndex, _episodeDifficulty);
        MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite(pointImagePath, PointImage, MyEnum.RESOURCE_GROUP.USE_INSTANT);

        UpdateUI();
    }

    public void UpdateUI()
    {
        // Guards calls made before SetData or after OnDisable has cleared the keys.
        if (string.IsNullOrEmpty(_episodeIndex) || string.IsNullOrEmpty(_episodeDifficultyIndex))
        {
            return;
        }

        JSONNode episodeInfo = EpisodeManager.GetEpisodeData(_episodeIndex, _episodeDifficulty);
        int episodePoint = episodeInfo[Consts.Param.EpisodePoint].AsInt;
        int usedEpisodePoint = episodeInfo[Consts.Param.UsedEpisodePoint].AsInt;

        _nextRequirePoint = 0;

        bool isRewardReceivable;
        int lastReceviedRewardsPoint;
        JSONNode episodePointRewardInfo = GetNextRewardsInfo(_episodeDifficultyIndex, episodePoint, usedEpisodePoint, out isRewardReceivable, out lastReceviedRewardsPoint);

        if (episodePointRewardInfo != null)
        {
            _nextRequirePoint = episodePointRewardInfo[Consts.Param.RequirePoint].AsInt;

            ProductIcon_.gameObject.SetActive(true);
            ReceiveRewardsButton.gameObject.SetActive(isRewardReceivable);
            DisplayRewardsButton.gameObject.SetActive(!isRewardReceivable);

            ProductIcon_.InitByRewardJSON(episodePointRewardInfo[Consts.Param.Rewards][0], MyEnum.RareEffectType.Default);

            CanReceiveStatus.gameObject.SetActive(isRewardReceivable);
            CanReceiveText.text = string.Format("{0}/{1}", episodePoint, _nextRequirePoint);

            // Fill covers only the span since the last claimed reward: last claimed 10, next needs
            // 20, earned 15 gives (15 − 10) / (20 − 10) = 0.5, and Clamp01 holds it in 0 to 1.
            CannotReceiveStatus.fillAmount = Mathf.Clamp01((float)(episodePoint - lastReceviedRewardsPoint) / (float)(_nextRequirePoint - lastReceviedRewardsPoint));
            CannotReceiveStatus.transform.parent.gameObject.SetActive(!isRewardReceivable);
            CannotReceiveText.text = string.Format("{0}/{1}", episodePoint, _nextRequirePoint);
        }
        else
        {
            // No next reward, either because all are claimed or because none are defined: a full
            // bar showing points over points and only the list button.
            ProductIcon_.gameObject.SetActive(false);
            ReceiveRewardsButton.gameObject.SetActive(false);
            DisplayRewardsButton.gameObject.SetActive(true);

            CanReceiveStatus.gameObject.SetActive(false);

            CannotReceiveStatus.fillAmount = 1f;
            CannotReceiveStatus.transform.parent.gameObject.SetActive(true);
            CannotReceiveText.text = string.Format("{0}/{1}", episodePoint, episodePoint);
        }
    }

    public void OnClickDisplayRewards()
    {
        PopupWindow.PopupCreateData popupCreateData = new PopupWindow.PopupCreateData(MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON);
        popupCreateData._closeType = MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON;

        MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("EpisodeRewardsListPopup", Util.FormatTranslationString("Episode_EpisodeRewardsListPopupTitle", Util.FormatTranslationString(ConstVar.EpisodeDifficultyTypeNames_ByEpisodeDifficultyType[_episodeDifficulty])), new object[] { _episodeIndex, _episodeDifficultyIndex, _episodeDifficulty }, popupCreateData);
    }

    public void OnClickReceiveRewards()
    {
        // Claims the reward at _nextRequirePoint; the subscription has no handlers and ends on
        // disable or destroy.
        MonoBehaviourSingleton<HTTPNetworkManager>.Instance.EpisodePointRewardsReceive_AsObservable(_episodeIndex,
                                                                                                  _episodeDifficulty,
                                                                                                  _nextRequirePoint).TakeUntilDisable(this).Subscribe().AddTo(this);
    }

    /// <summary>
    /// Returns next Reward info.
    /// </summary>
    public static JSONNode GetNextRewardsInfo(string episodeDifficultyIndex, int episodePoint, int usedEpisodePoint, out bool canReceive, out int lastRewardStarCount)
    {
        // Walks the rows in table order and returns the first whose RequirePoint exceeds the used
        // points. Rows 10, 20 and 30 with 10 used and 25 earned return the 20 row with canReceive
        // true and lastRewardStarCount 10, the last skipped row. If every row is used up, or no
        // list exists, it returns null.
        canReceive = false;
        lastRewardStarCount = 0;
        List<JSONNode> episodePointRewardInfo = TableUtils.Tables.EpisodePointRewardInfo.GetEpisodePointRewardInfosBy(episodeDifficultyIndex);

        if (episodePointRewardInfo == null)
        {
            return null;
        }

        foreach (JSONNode jNode in episodePointRewardInfo)
        {
            int requirePoint = jNode[Consts.Param.RequirePoint].AsInt;

            if (requirePoint > usedEpisodePoint)
            {
                if (requirePoint <= episodePoint)
                {
                    canReceive = true;
                }

                return jNode;
            }

            lastRewardStarCount = requirePoint;
        }

        return null;
    }
}
