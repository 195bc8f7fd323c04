using System.Collections.Generic;
using UnityEngine;


public class CommonPoolManager {
	List<GameObject> _instancePool = new List<GameObject>();

	//------------------------------------------------------------------------------------------------------------------------
	public CommonPoolManager() {
	}

	//------------------------------------------------------------------------------------------------------------------------
	public GameObject Get(bool active = true) {
		if (_instancePool.Count > 0) {
			var ret = _instancePool[0];
			_instancePool.RemoveAt(0);	// 앞에서부터 꺼내어 리턴
			ret.SetActive(active);
			return ret;
		}

		return null;
	}
	//------------------------------------------------------------------------------------------------------------------------
	// 캐싱 데이터의 프리팹이 다를 수 있음을 주의하세요.
	public GameObject GetOrInstantiate(GameObject prefab, bool active = true) {
		while(true) {
			if (_instancePool.Count > 0) {
				var ret = _instancePool[0];
                if (!ret) {
                    _instancePool.RemoveAt(0);
                    continue;
                }
				_instancePool.RemoveAt(0);	// 앞에서부터 꺼내어 리턴
				ret.SetActive(active);
				return ret;
			}

			break;
		}

		var instance = Object.Instantiate(prefab);
		instance.SetActive(active);
		return instance;
	}

	//------------------------------------------------------------------------------------------------------------------------
	// 사용 후 Release를 호출하면 캐싱이 되어 이후부터 Get을 통해 꺼내쓸 수가 있음. Release된 후 파괴되는게 아니니 주의.
	public void Release(GameObject go) {
		_instancePool.Add(go);

		go.SetActive(false);
	}

	//------------------------------------------------------------------------------------------------------------------------
	// 특정 트랜스폼의 하위 GameObject들을 캐싱해놓으려는 경우 사용.
	public void ReleaseAll(Transform transform) {
		for (int i = 0; i < transform.childCount; ++i) {
			var child = transform.GetChild(i);
			if (child.gameObject.activeSelf) {
				_instancePool.Add(child.gameObject);
				child.gameObject.SetActive(false);
			}
		}
	}
}
