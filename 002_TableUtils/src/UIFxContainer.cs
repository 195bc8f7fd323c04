using System.Collections.Generic;
using UnityEngine;

public class UIFxContainer : MonoBehaviour
{
    private const string UIFxPrefabPath = "Prefabs/UIFX/";

    public GameObject[] UIFxPrefabs;

    private readonly Dictionary<string, GameObject> _uiFxs = new Dictionary<string, GameObject>();

    public void InstantiateUIFx()
    {
        foreach (GameObject prefab in UIFxPrefabs)
            GetUIFx(prefab.name, prefab);
    }

    public void PlayUIFx(string uiFxName, bool once, bool isNewEffect)
    {
        GameObject uiFx = GetUIFx(uiFxName, null);
        if (isNewEffect)
            uiFx.SetActive(false);
        uiFx.SetActive(true);
    }

    public void StopUIFx(string uiFxName)
    {
        GameObject uiFx;
        if (_uiFxs.TryGetValue(uiFxName, out uiFx))
            uiFx.SetActive(false);
    }

    public void StopAllUIFX()
    {
        foreach (GameObject uiFx in _uiFxs.Values)
            uiFx.SetActive(false);
    }

    private GameObject GetUIFx(string uiFxName, GameObject prefab)
    {
        GameObject uiFx;
        if (!_uiFxs.TryGetValue(uiFxName, out uiFx) || uiFx == null)
        {
            uiFx = Instantiate(prefab != null ? prefab : Resources.Load<GameObject>(UIFxPrefabPath + uiFxName), transform);
            uiFx.name = uiFxName;
            uiFx.SetActive(false);
            _uiFxs[uiFxName] = uiFx;
        }
        return uiFx;
    }
}
