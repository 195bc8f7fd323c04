/*
 * Base for tile items; TileList.Clear calls this no-op Clear.
 */
using UnityEngine;

public class TileListItemBase : MonoBehaviour
{

    public virtual void Clear()
    {
    }
}
