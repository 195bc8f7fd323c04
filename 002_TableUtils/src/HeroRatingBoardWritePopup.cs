/*
 * Popup that lets the player rate a hero and post a short review. ApplyData receives the hero
 * index and an optional success callback. OnEnable rebuilds two rating inputs, one for PvP and one
 * for PvE, and wires the two buttons. Confirm checks the text: it must not be empty, must be at
 * most 80 characters and must contain no banned word. It then posts the index, both ratings and
 * the text to the server, passes the response to the callback and closes the popup. Cancel closes
 * the popup without sending anything.
 */
using UnityEngine.UI;
using UnityEngine;
using UniRx;
using SimpleJSON;
using System;

public class HeroRatingBoardWritePopup : PopupBase
{
    /// <summary>
    /// Bounds handed to both rating inputs; the maximum is also passed as the last Init argument.
    /// </summary>
    private static readonly int RATING_MIN_VALUE = 1;
    private static readonly int RATING_MAX_VALUE = 5;


	[SerializeField] public GameObject			RatingInputPrefab;
	[SerializeField] public GameObject			RatingInputContainer;
	[SerializeField] public InputField			InputFieldContent;
	[SerializeField] public Button				CancelButton;
	[SerializeField] public Button				ConfirmButton;


	string						_heroIndex;
	Action<JSONNode>			_onWriteSuccess;

	RatingInput _pvpRatingInput;
	RatingInput _pveRatingInput;


	/// <summary>
	/// Expects _data[0] to be the hero index string and _data[1] an Action&lt;JSONNode&gt;; the
	/// callback may be null, which the success handler checks before calling it.
	/// </summary>
	protected override void ApplyData()
	{
		_heroIndex = (string)_data[0];
		_onWriteSuccess = (Action<JSONNode>)_data[1];
	}


	void OnEnable()
	{
        // Runs on every enable, so the inputs are rebuilt and reset each time the popup reopens.
        _updateUI();


		// 각 버튼 누름 설정
        CancelButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ => {
			MonoBehaviourSingleton<DialogManager>.Instance.Destroy(gameObject.name);
		}).AddTo(this);

		ConfirmButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ => {
            // 빈 칸 채크
			if(string.IsNullOrEmpty(InputFieldContent.text)) {
				MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("HeroRating_NotEnoughContent");
				return;
			}
			// 너무 긴 본문
			if(InputFieldContent.text.Length > 80) {
				MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("HeroRating_TooMuchContent");
				return;
			}
			{
				// A non-empty result is the offending word, which is shown inside the message.
				var bannedWord = WordManager.GetBannedWord(InputFieldContent.text, false);
                if (string.IsNullOrEmpty(bannedWord) == false)
                {
                    MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("BannedWordIsIncludedTo", Util.FormatTranslationString("HeroRatingContent"), bannedWord);
					return;
				}
			}

		    JSONNode sendJson = new JSONClass();
			sendJson["Index"] = _heroIndex;
			sendJson["PvpRating"] = _pvpRatingInput.CurrentRating;
		    sendJson["PveRating"] = _pveRatingInput.CurrentRating;
		    sendJson["Content"] = InputFieldContent.text;

		    // The popup is closed only in the success handler, so it stays open if the request
		    // yields no value.
		    MonoBehaviourSingleton<HTTPNetworkManager>.Instance
				.Request("/user/hero/rating/add", BestHTTP.HTTPMethods.Post, sendJson, true, false, true)
		        .Subscribe(jData => {
		            if (_onWriteSuccess != null)
		                _onWriteSuccess(jData);

		            MonoBehaviourSingleton<DialogManager>.Instance.Destroy(gameObject.name);
		        })
		        .AddTo(this);
		}).AddTo(this);
	}

	void _updateUI()
	{
		// Clearing the container first keeps repeated enables from piling up duplicate inputs.
		RatingInputContainer.transform.DestroyAllChildren();
		_pvpRatingInput = _pveRatingInput = null;

		// Clones of an inactive prefab start inactive, so each input is initialised before it is
		// activated.
		RatingInputPrefab.SetActive(false);
	    _pvpRatingInput = Instantiate(RatingInputPrefab, RatingInputContainer.transform).GetComponent<RatingInput>();
	    _pvpRatingInput.Init("{HeroRating_PVPRating}", RATING_MIN_VALUE, RATING_MAX_VALUE, RATING_MAX_VALUE);
	    _pvpRatingInput.SetActive(true);

	    _pveRatingInput = Instantiate(RatingInputPrefab, RatingInputContainer.transform).GetComponent<RatingInput>();
	    _pveRatingInput.Init("{HeroRating_PVERating}", RATING_MIN_VALUE, RATING_MAX_VALUE, RATING_MAX_VALUE);
	    _pveRatingInput.SetActive(true);
	}
}
