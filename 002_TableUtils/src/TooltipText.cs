using UnityEngine.UI;

public class TooltipText : TooltipParent
{
    public CustomText TitleText;
    public CustomText DescriptionText;

    public void Set(string title, string description)
    {
        TitleText.SetText(title);
        DescriptionText.SetText(description);
        DescriptionText.SetActive(!string.IsNullOrEmpty(description));
    }
}
