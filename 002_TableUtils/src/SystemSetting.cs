using UnityEngine;

public static class SystemSetting
{
    public static SystemLanguage SystemLanguage
    {
        get
        {
            var language = Application.systemLanguage;
            return ConstVar.SupportSystemLanguages_AsString.ContainsKey(language) ? language : SystemLanguage.Korean;
        }
    }

    public static float GetWorldX(float screenX)
    {
        return screenX * ConstVar.CurrentScreenWidth / Screen.width - ConstVar.CurrentScreenWidth / 2;
    }

    public static float GetWorldY(float screenY)
    {
        return screenY * ConstVar.CurrentScreenHeight / Screen.height - ConstVar.CurrentScreenHeight / 2;
    }

    public static Vector2 ConvertTouchPositionToUIPosition(Vector2 touchPosition)
    {
        return new Vector2(GetWorldX(touchPosition.x), GetWorldY(touchPosition.y));
    }
}
