/*
 * Shows one combination recipe row as a list entry. Init stores the row, hides the result icon and
 * selection marker, and binds the Alarm marker to the piece and shard inventories, so it is shown
 * whenever Util.IsCombinationSystemReady reports the row as ready. UpdateDisplayedItem later fills
 * the result icon from the row's ResultProperty. A click on the button hands this item to the
 * panel singleton's OnClickItem.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using UniRx;

public class CombinationSystemItem : CustomLayoutItem, IDisplayedListItem
{
    public JSONNode CombinationSystemTableInfo;
    public PropertyIconAndName _PropertyIconAndName;
    public GameObject Selected; 
    public GameObject Alarm;
    private CompositeDisposable _disposable = new CompositeDisposable();

    protected override void Awake()
    {
        base.Awake();

        // An empty object stands in until Init runs, so UpdateDisplayedItem sees Count == 0 and
        // returns early instead of reading a missing ResultProperty.
        CombinationSystemTableInfo = new JSONClass();

        GetComponent<ExtendButton>().OnClickAsObservable().TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                MonoBehaviourSingleton<CombinationSystemPanel>.Instance.OnClickItem(this);
            });
    }

    void OnDestroy()
    {
        _disposable.Dispose();
    }

    public void Init(JSONNode tableInfo)
    {
        CombinationSystemTableInfo = tableInfo;

        _PropertyIconAndName.SetActive(false);
        Selected.SetActive(false);
        // Clearing drops the subscriptions made by an earlier Init, so a reused item does not keep
        // updating its alarm for the old row.
        _disposable.Clear();

        MyAccountInfo.Instance.InventoryPieces.Subscribe(_ =>
        {
            bool isReady = Util.IsCombinationSystemReady(CombinationSystemTableInfo);
            Alarm.SetActive(isReady);
        }).AddTo(_disposable);

        MyAccountInfo.Instance.InventoryShards.Subscribe(_ =>
        {
            bool isReady = Util.IsCombinationSystemReady(CombinationSystemTableInfo);
            Alarm.SetActive(isReady);
        }).AddTo(_disposable);
    }

    public PropertyIconAndName GetPropertyIconAndName()
    {
        return _PropertyIconAndName;
    }


    public void UpdateDisplayedItem()
    {
        // An item that never received a row has zero keys, so nothing is drawn and no guide tag is
        // set.
        if (CombinationSystemTableInfo.Count == 0)
            return;

        string type = CombinationSystemTableInfo["ResultProperty"]["Type"].Value;
        string index = CombinationSystemTableInfo["ResultProperty"]["Index"].Value;
        int count = CombinationSystemTableInfo["ResultProperty"]["Count"].AsInt;

        _PropertyIconAndName.Init(type, index, count);
        _PropertyIconAndName.SetActive(true);

        GetComponent<ExtendButton>().SetGuideTag("ci:" + index);
    }
}
