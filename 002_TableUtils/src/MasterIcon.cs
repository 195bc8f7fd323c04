using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MasterIcon : MonoBehaviour
{
    public ExtendButton Button;
    public CustomText NicknameText;
    public CustomText LevelText;

    public bool EnableClickTooltip = true;

    private string _nickname;

    private void Awake()
    {
        Button.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            if (EnableClickTooltip && !string.IsNullOrEmpty(_nickname))
                MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("MasterInfoPopup", "{MasterInfo}", new object[] { _nickname });
        });
    }

    public void Init(string nickname, int level, string icon, MyEnum.ProviderType provider, bool enableClickTooltip = true)
    {
        _nickname = nickname;
        EnableClickTooltip = enableClickTooltip;
        NicknameText.text = nickname;
        LevelText.SetText("{Lv.}", level);
    }

    public void InitAsMercenary(string nickname, int level, string icon)
    {
        Init(nickname, level, icon, MyAuthInfo.Provider, false);
    }
}
