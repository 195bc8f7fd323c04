/*
 * Builds a row of rating buttons and tracks the chosen rating. Buttons are rebuilt in OnEnable
 * from the max value and current rating, so Init's values show once the component is next enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RatingInput : MonoBehaviour
{
    public CustomText Name;
    public RatingButton RatingButtonPrefab;
    public GridLayoutGroup RatingContainer;
    
    public int CurrentRating { get; private set; }

    private int _minValue = 1;
    private int _maxValue = 5;
    private List<RatingButton> _listRatingButton = new List<RatingButton>();

    public void Init(string name, int minValue, int maxValue, int defaultRating)
    {
        Name.SetText(name, new object[0]);
        _minValue = minValue;
        _maxValue = maxValue;

        // Clamps the default into range, e.g. min 1, max 5, default 7 becomes 5.
        if (defaultRating < _minValue)
        {
            defaultRating = _minValue;
        }

        if (defaultRating > _maxValue)
        {
            defaultRating = _maxValue;
        }

        CurrentRating = defaultRating;
        // One grid column per button keeps them all on one row.
        RatingContainer.constraintCount = _maxValue;
    }

    private void OnEnable()
    {
        RatingContainer.transform.DestroyAllChildren();
        RatingButtonPrefab.SetActive(false);
        _listRatingButton.Clear();

        for (int i = 0; i < _maxValue; ++i)
        {
            var newButton = Instantiate(RatingButtonPrefab, RatingContainer.transform);
            var onClicked = new System.Action<int>((newValue) =>
            {
                TryChangValue(newValue);
            });
            // Button i holds value i + 1, so with rating 3 the buttons for 1 to 3 start checked.
            newButton.Init(i + 1, i + 1 <= CurrentRating, onClicked);
            newButton.SetActive(true);
            _listRatingButton.Add(newButton);
        }
    }

    private void TryChangValue(int value)
    {
        // Buttons run from 1 up, so with min 2 a click on button 1 is ignored here.
        if (value > _maxValue)
            return;
        if (value < _minValue)
            return;

        foreach (var ratingButton in _listRatingButton)
        {
            ratingButton.SetCheck(ratingButton.Value <= value);
        }
        CurrentRating = value;
    }
}
