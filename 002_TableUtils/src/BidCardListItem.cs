/*
 * Shows one lot in a bidding list and sends the local player's bid for it. SetData stores the slot
 * index that the button's click handler later sends, and sets up the item icon and name. InitUI
 * resets the card to open bidding, AddBiddingUser fills nickname slots one at a time, and EndBid
 * switches the card to its won state or clears it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using SimpleJSON;

public class BidCardListItem : CustomLayoutItem
{
    public UnityEngine.UI.Image BiddingBgImage;
    public UnityEngine.UI.Image BidEndedBgImage;
    public PrefabAttacher PropertyIconAttacher;
    public UnityEngine.UI.CustomText PropertyNameText;
    public UnityEngine.UI.CustomText[] NicknameTexts;
    public UnityEngine.UI.CustomText SuccessfulBidText;
    public UnityEngine.UI.Image SelectedImage;
    public UIFxContainer UIFxContainer;
    public UnityEngine.UI.ExtendButton BidButton;

    /// <summary>
    /// Stays -1 until SetData runs, so a click before SetData sends -1 as the slot.
    /// </summary>
    int _slotIndex = -1;

    void Awake()
    {
        // TakeUntilDestroy ends the click subscription when this component is destroyed; the bid
        // request's result is ignored and only its errors are handled, by the network manager.
        BidButton.OnClickAsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                MonoBehaviourSingleton<HTTPNetworkManager>.Instance.GameBid_AsObservable(_slotIndex)
                    .Subscribe(data => {}, MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError);
            });
    }

    private void OnDisable()
    {
    }

    public void SetData(int slotIndex, JSONNode reward)
    {
        _slotIndex = slotIndex;

        // The product name is read back from the icon, so the icon must be initialised first.
        PropertyIconAttacher.Get<PropertyIcon>().InitByRewardJSON(reward, MyEnum.RareEffectType.Default);
        PropertyNameText.text = PropertyIconAttacher.Get<PropertyIcon>().GetProductName();
    }

    public void InitUI()
    {
        SelectedImage.SetActive(false);
        BiddingBgImage.SetActive(true);
        BidEndedBgImage.SetActive(false);
        BidButton.SetActive(true);
        SuccessfulBidText.SetActive(false);

        // AddBiddingUser writes only into empty slots, so names must be cleared before a new round
        // or old names remain.
        ClearNicknames();
    }

    public void AddBiddingUser(bool selected, string nickname, int playerNumber)
    {
        // The selection mark follows the latest call, even when no slot is free for the name.
        SelectedImage.SetActive(selected);

        for (int i = 0; i < NicknameTexts.Length; i++)
        {
            var text = NicknameTexts[i];
            // Only the first empty slot takes the name; if every slot is filled the name is
            // dropped, and an empty nickname leaves the slot empty so the next call fills it.
            if (string.IsNullOrEmpty(text.text))
            {
                if (string.IsNullOrEmpty(nickname))
                    text.text = string.Empty;
                else
                {
                    text.text = nickname;
                    // playerNumber is a zero-based index into the colour table.
                    text.color = ConstVar.RAID_PLAYER_COLORS[playerNumber];
                }
                break;
            }
        }
    }

    public void EndBid(string nickname, int playerNumber, bool priority)
    {
        // With no winner the names are cleared and the card keeps its bidding background and
        // button.
        if (string.IsNullOrEmpty(nickname))
        {
            ClearNicknames();
            return;
        }

        AddBiddingUser(false, nickname, playerNumber);

        BiddingBgImage.SetActive(false);
        BidEndedBgImage.SetActive(true);

        MonoBehaviourSingleton<SoundManager>.Instance.Play2D(SoundManager.GetUIAudioPath("UI_Raid_SuccessfulBid"), 0.0f, false, 1.0f, null, 0.0f, null, SoundManager.SINGLE_TYPE.IGNORE_NEW_SOUND_FOR_SECOND, false);
        UIFxContainer.PlayUIFx("UIFX_Raid_SuccessfulBid", true, true);

        BidButton.SetActive(false);

        var successfulBidText = priority ? "{NumberOfSuccessfulBidPriorityPlayer}" : "{NumberOfSuccessfulBidPlayer}";
        SuccessfulBidText.SetActive(true);
        // The shown number is one-based: playerNumber 2 appears as 3.
        SuccessfulBidText.SetText(successfulBidText, playerNumber + 1);
        SuccessfulBidText.color = ConstVar.RAID_PLAYER_COLORS[playerNumber];
    }

    void ClearNicknames()
    {
        for (int i = 0; i < NicknameTexts.Length; i++)
        {
            NicknameTexts[i].text = string.Empty;
        }
    }
}
