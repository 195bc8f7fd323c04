using System;
using UnityEngine;
using UnityEngine.UI;

public static class MyExtensionMethods
{
    // TapjoyManager asks the account type through the instance.
    public static bool IsStoveAccountType(this MyAuthInfo authInfo)
    {
        return MyAuthInfo.IsStoveAccountType();
    }

    public static void SetActive(this Component component, bool value)
    {
        component.gameObject.SetActive(value);
    }

    public static void DestroyAllChildren(this Transform transform, Transform except = null)
    {
        for (int i = transform.childCount - 1; i >= 0; --i)
        {
            var child = transform.GetChild(i);
            if (child != except)
                UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    public static Transform GetFirstChildByName(this Transform transform, string name)
    {
        for (int i = 0; i < transform.childCount; ++i)
        {
            if (transform.GetChild(i).name == name)
                return transform.GetChild(i);
        }
        return null;
    }

    public static Transform GetFirstChildByNameRecursive(this Transform transform, string name)
    {
        var child = transform.GetFirstChildByName(name);
        for (int i = 0; child == null && i < transform.childCount; ++i)
            child = transform.GetChild(i).GetFirstChildByNameRecursive(name);
        return child;
    }

    public static T GetFirstComponentInChildren<T>(this GameObject gameObject) where T : Component
    {
        var components = gameObject.GetComponentsInChildren<T>(true);
        return components.Length > 0 ? components[0] : null;
    }

    public static void SetAlpha(this Graphic graphic, float alpha)
    {
        var color = graphic.color;
        color.a = alpha;
        graphic.color = color;
    }

    public static Vector3 SetX(this Vector3 vector, float x)
    {
        return new Vector3(x, vector.y, vector.z);
    }

    public static Vector3 SetY(this Vector3 vector, float y)
    {
        return new Vector3(vector.x, y, vector.z);
    }

    public static string ToString_DayOfWeekHHMM(this DateTime dateTime)
    {
        return dateTime.ToString("ddd HH:mm");
    }

    public static float GetWidth(this RectTransform rectTransform)
    {
        return rectTransform.rect.width;
    }

    public static float GetHeight(this RectTransform rectTransform)
    {
        return rectTransform.rect.height;
    }

    public static Vector2 GetSize(this RectTransform rectTransform)
    {
        return rectTransform.rect.size;
    }

    public static void SetWidth(this RectTransform rectTransform, float width)
    {
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
    }

    public static void SetHeight(this RectTransform rectTransform, float height)
    {
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
    }

    public static void SetSize(this RectTransform rectTransform, Vector2 size)
    {
        rectTransform.SetWidth(size.x);
        rectTransform.SetHeight(size.y);
    }

    // 부모의 왼쪽 위를 기준으로 자신의 왼쪽 위 위치를 정한다.
    public static void SetLeftTopPosition(this RectTransform rectTransform, Vector2 position, RectTransform parent = null)
    {
        if (parent != null)
            rectTransform.SetParent(parent, false);
        rectTransform.anchorMin = rectTransform.anchorMax = new Vector2(0, 1);
        rectTransform.anchoredPosition = new Vector2(position.x + rectTransform.pivot.x * rectTransform.GetWidth(), position.y - (1 - rectTransform.pivot.y) * rectTransform.GetHeight());
    }

    public static void SetRightTopPosition(this RectTransform rectTransform, Vector2 position)
    {
        rectTransform.anchorMin = rectTransform.anchorMax = new Vector2(1, 1);
        rectTransform.anchoredPosition = new Vector2(position.x - (1 - rectTransform.pivot.x) * rectTransform.GetWidth(), position.y - (1 - rectTransform.pivot.y) * rectTransform.GetHeight());
    }

    public static void SetPositionOfPivot(this RectTransform rectTransform, Vector2 position)
    {
        rectTransform.anchoredPosition = position;
    }

    // UI 좌표(화면 중심 기준)에서의 왼쪽 위 위치
    public static Vector2 GetPositionFromTopLeft(this RectTransform rectTransform)
    {
        return new Vector2(rectTransform.position.x - rectTransform.pivot.x * rectTransform.GetWidth() * rectTransform.localScale.x,
            rectTransform.position.y + (1 - rectTransform.pivot.y) * rectTransform.GetHeight() * rectTransform.localScale.y);
    }
}
