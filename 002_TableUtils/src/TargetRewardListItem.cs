using UnityEngine;
using UnityEngine.UI;

public class TargetRewardListItem : MonoBehaviour
{
    public ExtendButton SelectButton;
    public PropertyIcon RewardIcon;
    public GameObject Selected;
}
