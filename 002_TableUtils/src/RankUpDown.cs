using UnityEngine;
using UnityEngine.UI;

// 순위 변동 표시 (상승/하락 화살표와 변동 폭). Clear 는 아무 변동도 표시하지 않는다.
public class RankUpDown : MonoBehaviour
{
    public Image UpImage;
    public Image DownImage;
    public CustomText ChangeText;

    public void Clear()
    {
        UpImage.gameObject.SetActive(false);
        DownImage.gameObject.SetActive(false);
        ChangeText.text = string.Empty;
    }
}
