using UnityEngine;

public class PanelSettingInfo
{
    public GameObject CurrentPanel;
    public bool IsCurrentPanelFullScreen;

    public PanelSettingInfo(GameObject currentPanel, bool isCurrentPanelFullScreen)
    {
        CurrentPanel = currentPanel;
        IsCurrentPanelFullScreen = isCurrentPanelFullScreen;
    }
}
