using UnityEngine;

public class PrefabAttacher : MonoBehaviour
{
    private const string UIPrefabPath = "Prefabs/UI/";

    public string PrefabName;

    private GameObject _attached;

    public T Get<T>()
    {
        if (_attached == null)
        {
            string prefabName = string.IsNullOrEmpty(PrefabName) ? typeof(T).Name : PrefabName;
            _attached = Instantiate(Resources.Load<GameObject>(UIPrefabPath + prefabName), transform);
            _attached.name = prefabName;
        }
        return _attached.GetComponent<T>();
    }
}
