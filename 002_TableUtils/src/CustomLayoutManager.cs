using UnityEngine;
public class CustomLayoutManager : MonoBehaviour { public Transform ItemContainer; public GameObject ItemPrefab; protected virtual void Awake() { } public virtual T Get<T>(bool active = true) where T : Component { return null; } public virtual void Release<T>(T item) where T : Component { } public virtual void ReleaseAll() { } public virtual void Clear() { } }
