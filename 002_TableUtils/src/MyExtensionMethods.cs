using UnityEngine;

public static class MyExtensionMethods
{
    public static void SetActive(this Component component, bool value)
    {
        component.gameObject.SetActive(value);
    }
}
