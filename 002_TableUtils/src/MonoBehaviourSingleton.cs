using UnityEngine;

public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
                if (_instance == null && typeof(T).Name.EndsWith("Panel") && typeof(T) != typeof(PanelLayerManager))
                {   // a panel the scene holds under the panel layer
                    var panel = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Panel/" + typeof(T).Name), MonoBehaviourSingleton<PanelLayerManager>.Instance.transform);
                    panel.name = typeof(T).Name;
                    _instance = panel.GetComponent<T>();
                }
                if (_instance == null)
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return _instance;
        }
    }

    public static bool IsCreated()
    {
        return _instance != null;
    }

    protected virtual bool DontDestroy { get { return false; } }

    protected virtual void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this as T;
        if (DontDestroy)
            DontDestroyOnLoad(gameObject);
    }

    protected virtual void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }
}
