/*
 * On Awake, copies the SortingLayer name onto this GameObject's MeshRenderer, doing nothing when
 * none is attached.
 */
using UnityEngine;

public class MeshRendererExtension : MonoBehaviour
{
    public string SortingLayer;

    private void Awake()
    {
        var meshRenderer = GetComponent<MeshRenderer>();
        if (meshRenderer != null)
        {
            meshRenderer.sortingLayerName = SortingLayer;
        }
    }
}
