/*
 * Shows a hero role's name and icon: Init builds the text key "{RoleFilter_<role>}" and the sprite
 * path "MyUIs/HeroRoleTypes/<role>" from the enum member's name and loads that sprite into Icon.
 */
using UnityEngine;
using UnityEngine.UI;

using SimpleJSON;


public class HeroRoleTypeIcon : MonoBehaviour
{
    [SerializeField] public Image Icon;
    [SerializeField] public CustomText RoleName;

    MyEnum.HEROROLE_TYPE _roleType;


    void OnEnable()
    {
    }
    void OnDisable()
    {
    }

    public void Init(MyEnum.HEROROLE_TYPE roleType)
    {
        _roleType = roleType;

        RoleName.SetText("{RoleFilter_" + _roleType + "}");
        MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite("MyUIs/HeroRoleTypes/" + roleType, Icon, MyEnum.RESOURCE_GROUP.USE_INSTANT);
    }
}
