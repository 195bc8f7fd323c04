using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class RaidEnemyListItem : MonoBehaviour
{
    public CustomText NameText;
    public CustomText StepText;
    public ExtendButton SummonButton;

    public void Init(JSONNode jRaidInfo, int stepIndex)
    {
        NameText.SetText(jRaidInfo["Name"].Value);
        StepText.SetText("{0}", stepIndex + 1);
    }
}
