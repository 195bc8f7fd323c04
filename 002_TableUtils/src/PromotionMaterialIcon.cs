using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class PromotionMaterialIcon : MonoBehaviour
{
    public ExtendButton Button;
    public CustomText NameText;

    public bool EnableClickTooltip;

    private string _materialIndex;

    private void Awake()
    {
        Button.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            if (EnableClickTooltip)
                MonoBehaviourSingleton<TooltipManager>.Instance.DisplayTooltipText(NameText.text, string.Empty, gameObject, false);
        });
    }

    public void Init(string materialIndex)
    {
        _materialIndex = materialIndex;
        NameText.text = DynamicItemName.GetName("PromotionMaterial", _materialIndex);
    }
}
