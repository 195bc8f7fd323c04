using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ChatListItemTalk : MonoBehaviour
{
    public CustomText NicknameText;
    public CustomText TalkText;
    public ExtendButton NicknameButton;

    private string _nickname;

    private void Awake()
    {
        NicknameButton.OnClickAsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                if (_nickname == MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value)
                {
                    return;
                }
                MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("ChatClickPopup", "{MasterInfo}", new object[] { _nickname, false });
            });
    }

    public void Init(string nickname, string talk)
    {
        _nickname = nickname;
        NicknameText.text = nickname;
        TalkText.text = talk;
    }
}
