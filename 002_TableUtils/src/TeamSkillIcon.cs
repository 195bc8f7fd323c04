using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class TeamSkillIcon : MonoBehaviour
{
    public ExtendButton SelectButton;
    public CustomText NameText;
    public Image NewTeamSkillAlarmImage;
    public GameObject LockObject;
    public GameObject SelectedObject;

    public string TeamSkillInfoIndex { get; private set; }
    public bool IsUnlock { get; private set; }
    public bool IsSelected { get; set; }

    public void Init(JSONNode teamSkillInfo)
    {
        TeamSkillInfoIndex = teamSkillInfo["Index"].Value;
        NameText.SetText(teamSkillInfo["Name"].Value);
    }

    public void UpdateUI(bool isUnlock, bool isSelected, bool selectable, bool isNew)
    {
        IsUnlock = isUnlock;
        IsSelected = isSelected;
        LockObject.SetActive(!isUnlock);
        SelectedObject.SetActive(isSelected);
        SelectButton.interactable = selectable && isUnlock;
        NewTeamSkillAlarmImage.SetActive(isNew);
    }
}
