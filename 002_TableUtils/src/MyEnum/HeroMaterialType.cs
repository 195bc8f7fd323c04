namespace MyEnum
{
    public enum HeroMaterialType
    {
        None,
        SkillReinforce,
    }
}
