using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class RuneListItem : MonoBehaviour
{
    public PrefabAttacher RuneIconAttacher;
    public CustomText NameText;

    public void SetData(JSONNode rune)
    {
        NameText.SetText(rune["Name"].Value);
    }
}
