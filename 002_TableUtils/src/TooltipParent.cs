using UnityEngine;

public class TooltipParent : MonoBehaviour
{
    public virtual bool CanDestroy(Vector2 pressPosition)
    {
        return true;
    }
}
