using UnityEngine;

public class CustomLayoutItem : MonoBehaviour
{
    protected virtual void Awake()
    {
    }
}
