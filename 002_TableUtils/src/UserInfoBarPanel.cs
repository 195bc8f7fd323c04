using System.Linq;
using UnityEngine;

// 상단 유저 정보 바. 내비게이션 메뉴 버튼의 빨간 알림은 메뉴 안의 알림 조건 중 하나라도 켜지면 켜진다.
public class UserInfoBarPanel : MonoBehaviourSingleton<UserInfoBarPanel>
{
    public GameObject NavigationMenuRedAlarm;

    void OnEnable()
    {
        UpdateNavigationMenuRedAlerm();
    }

    public void UpdateNavigationMenuRedAlerm()
    {
        NavigationMenuRedAlarm.SetActive(Util.GetEnumList<MyEnum.NoticeConditionType>()
            .Where(type => type != MyEnum.NoticeConditionType.TimeReward)
            .Any(Util.CheckNoticeCondition));
    }
}
