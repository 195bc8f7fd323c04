using System.Collections.Generic;
using System.Linq;
using UniRx;

// 매니저가 생긴 뒤 인벤토리(장비)에 새로 들어온 아이템 Id 를 기억한다. 인벤토리 목록에서 한 번 보여주면 Remove 된다.
public class NewItemIdManager : MonoBehaviourSingleton<NewItemIdManager>
{
    private HashSet<string> _knownIds;
    private readonly HashSet<string> _newIds = new HashSet<string>();

    protected override void Awake()
    {
        base.Awake();

        MonoBehaviourSingleton<MyAccountInfo>.Instance.Equipments.TakeUntilDestroy(this).Subscribe(equipments => {
            if (_knownIds != null)
                _newIds.UnionWith(equipments.Keys.Where(id => !_knownIds.Contains(id)));
            _knownIds = new HashSet<string>(equipments.Keys);
        }).AddTo(this);
    }

    public bool Has(string id)
    {
        return _newIds.Contains(id);
    }

    public void Remove(string id)
    {
        _newIds.Remove(id);
    }
}
