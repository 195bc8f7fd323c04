/*
 * Shows a status strip over a hero. SetState hides the strip for NONE. For JOIN or REPRESENTATION
 * it shows the strip with the matching translation key as text.
 */
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;


public class HeroStateLine : MonoBehaviour
{
    public enum HeroStateLineType
    {
        NONE,
        JOIN,
        REPRESENTATION
    }


    [SerializeField] public CustomText StateText;


    public void SetState(HeroStateLineType state)
    {
        // Values outside the three cases leave the strip as it was, since there is no default
        // branch.
        switch (state)
        {
            case HeroStateLineType.NONE:
                gameObject.SetActive(false);
                break;
            case HeroStateLineType.JOIN:
                gameObject.SetActive(true);
                StateText.text = "{Joining}";
                break;
            case HeroStateLineType.REPRESENTATION:
                gameObject.SetActive(true);
                StateText.text = "{RepresentationHero}";
                break;
        }
    }
}
