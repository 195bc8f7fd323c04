/*
 * Shows progress toward a cash-package event reward. Init looks up the event and its product group
 * in the tables. It counts completed purchases across the group's products from the account's
 * purchase records and subtracts the ones already used. The result drives the count text, fill
 * bar, reward button, effect and completed marker. The button wired in Awake sends a
 * receive-reward request for the index Init last stored, so Init must run before a click does
 * anything meaningful.
 */
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class CashPackageShopEventItem : MonoBehaviour
{
    public CustomText Name;
    public Image Progress;
    public CustomText Count;
    public PropertyIcon[] RewardIcons;
    public ExtendButton ReceiveRewardButton;
    public GameObject ReceiveRewardEffect;
    public GameObject Completed;

    /// <summary>
    /// Set by Init and read by the button handler subscribed in Awake.
    /// </summary>
    private string _cashPackageShopEventIndex;
    private int _currentCount = 0;
    private int _currentUsedCount = 0;
    private int _productCount = 0;

    private void Awake()
    {
        ReceiveRewardButton.OnClickAsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ => MonoBehaviourSingleton<HTTPNetworkManager>.Instance.CashPackageShopReceiveReward_AsObservable(_cashPackageShopEventIndex)
                .Subscribe());
    }
    private void OnEnable()
    {
    }
    
    public void Init(string cashPackageShopEventIndex)
    {
        _cashPackageShopEventIndex = cashPackageShopEventIndex;
        var cashPackageShopEventInfo = TableUtils.Tables.CashPackageShopEventInfo.Get(cashPackageShopEventIndex);
        var cashPackageShopGroupIndex = cashPackageShopEventInfo["CashPackageShopGroupIndex"].Value;
        var cashPackageShopGroupInfo = TableUtils.Tables.CashPackageShopGroupInfo.Get(cashPackageShopGroupIndex);
        _currentCount = 0;
        _currentUsedCount = 0;
        _productCount = 0;
        
        // Starts at int.MaxValue so the first purchased product sets the minimum. Any product with
        // no purchase record forces it to 0.
        var minCurrentCount = int.MaxValue;
        var isAnyProductLimited = false;
        cashPackageShopGroupInfo["ProductIndices"].AsArray.GetAsList().ForEach(productIndex =>
        {
            var key = Util.GetPurchaseKey(cashPackageShopGroupIndex, productIndex);
            if (MonoBehaviourSingleton<MyAccountInfo>.Instance.CashPackageShopPurchases.Value.ContainsKey(key))
            {
                var productEventPurchase = MonoBehaviourSingleton<MyAccountInfo>.Instance.CashPackageShopPurchases.Value[key];
                minCurrentCount = Mathf.Min(minCurrentCount, productEventPurchase["EventPurchaseCount"].AsInt);
                _currentUsedCount += productEventPurchase["UsedEventPurchaseCount"].AsInt;
                var purchaseLimit = TableUtils.Tables.CashPackageShopProductInfo.GetPurchaseLimit(productIndex);
                if (purchaseLimit.PurchaseLimitType != TableUtils.CashPackageShopProductInfo.PurchaseLimit.TYPE.NONE)
                {
                    var productCurrentCount = productEventPurchase[purchaseLimit.PurchaseCountKey].AsInt;
                    if (productCurrentCount >= purchaseLimit.PurchaseLimitCount && !isAnyProductLimited)
                    {
                        isAnyProductLimited = true;
                    }
                }
            }
            else
            {
                minCurrentCount = 0;
            }
            // Counts every product listed in the group, whether purchased or not.
            _productCount++;
        });
        // The second pass needs the final minimum, so it counts the products bought more times
        // than that minimum.
        var overMinCount = 0;
        cashPackageShopGroupInfo["ProductIndices"].AsArray.GetAsList().ForEach(productIndex =>
        {
            var key = Util.GetPurchaseKey(cashPackageShopGroupIndex, productIndex);
            if (MonoBehaviourSingleton<MyAccountInfo>.Instance.CashPackageShopPurchases.Value.ContainsKey(key))
            {
                var productEventPurchase = MonoBehaviourSingleton<MyAccountInfo>.Instance.CashPackageShopPurchases.Value[key];
                if (productEventPurchase["EventPurchaseCount"].AsInt > minCurrentCount)
                {
                    overMinCount++;
                }
            }
        });
        
        // With EventPurchaseCount values 2, 3 and 3, the minimum is 2 and overMinCount is 2, so
        // _currentCount is 2*3+2=8. With 6 used, the text reads "2/3".
        _currentCount = minCurrentCount * _productCount + overMinCount;
        Count.SetText($"{_currentCount - _currentUsedCount}/{_productCount}");
        // The float cast avoids integer division, so 2 of 3 fills to about 0.667 rather than 0.
        Progress.fillAmount = (float)(_currentCount - _currentUsedCount) / _productCount;
        // Only the first reward entry is shown, in the first icon.
        RewardIcons[0].InitByRewardJSON(cashPackageShopEventInfo["Rewards"][0]);
        // Claimable once the unused count reaches the number of products.
        ReceiveRewardButton.interactable = _currentCount - _currentUsedCount >= _productCount;
        ReceiveRewardEffect.SetActive(_currentCount - _currentUsedCount >= _productCount);
        // Shown when every counted purchase has been used and at least one product has reached its
        // purchase limit.
        Completed.SetActive(_currentUsedCount == _currentCount && isAnyProductLimited);
    }
}
