/*
 * Displays one probability line: a translated name, a percentage and an optional detail button.
 * Each Init overload sets both texts, multiplying the probability by 100, so 0.125 appears as
 * 12.5%, and also sets the button's visibility. The button is hidden on enable, and only the
 * four-argument overload with productType RandomBox shows it. Every button access checks for null,
 * so the button is optional.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;
using UniRx;

public class ProbabilityInfoTableRow : MonoBehaviour
{
    public CustomText NameText;
    public CustomText ProbabilityText;
    public ExtendButton DetailButton;
    private void OnEnable()
    {
        if(DetailButton != null)
        {
            DetailButton.SetActive(false);
            // The click subscription ends when the row is disabled and is created again on each
            // enable.
            DetailButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ => { }).AddTo(this);
        }
    }
    public void Init(JSONNode jProbabilityGroupInfo)
    {
        NameText.SetText(CustomText.translateTextWithoutBracket(jProbabilityGroupInfo["Name"].Value));
        ProbabilityText.SetText(jProbabilityGroupInfo["Probability"].AsFloat * 100f + "%");

        if (DetailButton != null)
        {
            DetailButton.SetActive(false);
        }
    }
    public void Init(string name, float probability)
    {
        NameText.SetText(CustomText.translateTextWithoutBracket(name));
        ProbabilityText.SetText(probability * 100f + "%");

        if (DetailButton != null)
        {
            DetailButton.SetActive(false);
        }
    }

    public void Init(string name, float probability, string productType, string productIndex)
    {
        NameText.SetText(CustomText.translateTextWithoutBracket(name));
        ProbabilityText.SetText(probability * 100f + "%");

        if (productType == "RandomBox")
        {
            if(DetailButton != null)
            {
                DetailButton.SetActive(true);
            }
        }
        else if (productType == "ParcelPackage")
        {
            if (DetailButton != null)
            {
                DetailButton.SetActive(false);
            }
        }
        else
        {
            if (DetailButton != null)
            {
                DetailButton.SetActive(false);
            }
        }
    }
}
