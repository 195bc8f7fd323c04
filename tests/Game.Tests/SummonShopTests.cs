using System;
using System.Linq;
using System.Threading;
using SimpleJSON;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static GameSession;

[Collection("game")]
public class SummonShopTests
{
    public SummonShopTests(GameSession session) { }

    static MyAccountInfo Account { get { return MonoBehaviourSingleton<MyAccountInfo>.Instance; } }
    static HTTPNetworkManager Network { get { return MonoBehaviourSingleton<HTTPNetworkManager>.Instance; } }

    // Steps frames (real time passes for HTTP answers) until the condition holds.
    // A panel the scene holds, placed under the panel layer as the Player does.
    static T ScenePanel<T>() where T : MonoBehaviour
    {
        if (!MonoBehaviourSingleton<T>.IsCreated())
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/Panel/" + typeof(T).Name), MonoBehaviourSingleton<PanelLayerManager>.Instance.transform);
        EngineLoop.Step();
        return MonoBehaviourSingleton<T>.Instance;
    }

    static T Open<T>() where T : Component { return UnityEngine.Object.FindObjectsOfType<T>().Last(p => p.gameObject.activeInHierarchy); }

    static void Click(Component button) { Assert.True(EventSystem.Click(button.gameObject)); }

    [Fact]
    public void SummonTempleShowsTheTemplesAndASummonRewardsAHero()
    {
        GameSession.Await(Network.GetSummonTemple_AsObservable());
        var panel = ScenePanel<SummonTemplePanel>();
        Assert.Equal(new[] { "Heroes", "Equipment" }, panel.TabList._tabButtonList.Select(t => t.Text.text));
        Assert.IsType<TabButtonSummonTemple>(panel.TabList.GetTabButton(0));
        Assert.Equal("12", panel.SummonTempleMileageReward_.MileageText.text);
        var single = panel.SummonButtonGroupTileList.GetComponentInChildren<SummonButton>();
        Assert.Equal("100", single.CostButton.CostText.text);

        Click(single.CostButton);
        StepUntil(() => UnityEngine.Object.FindObjectsOfType<CommonRewardSimplePopup>().Any());
        Assert.Equal(13, Account.SummonTemple.Value["Mileage"].AsInt);
        Assert.Equal("13", panel.SummonTempleMileageReward_.MileageText.text);

        // the temple's help
        Click(panel.SummonButtonGroupTileList.GetComponentInChildren<HelpPopupTrigger>());
        EngineLoop.Step();
        Assert.Equal("Hero summon", Open<HelpPopup>().HelpTitleText.text);

        // the time events of the temple and the heroes of the next summon event
        var notice = ScenePanel<SummonTempleEventNotice>();
        Assert.Contains(notice.Container.GetComponentsInChildren<CustomText>(), t => t.text == "Mileage Bonus");
        var next = Popup<NextSummonTempleHeroPopup>("NextSummonTempleHeroPopup", "SummonEvent1");
        Assert.Equal(new[] { "Arthur", "Lena" }, next.GetComponentsInChildren<SummonHeroItem>().Select(i => i.HeroName.text));

        // the Equipment tab reaches the panel's OnClickTab: it lists the equipment summons for gold
        Click(panel.TabList.GetTabButton(1).Button);
        Assert.Equal("10,000", panel.SummonButtonGroupTileList.GetComponentInChildren<SummonButton>().CostButton.CostText.text);
        Click(panel.TabList.GetTabButton(0).Button);
    }

    [Fact]
    public void AttendanceAndMonthlyShopsSellTheirPackages()
    {
        StoveNativeWrapper.approvePurchasesForTest = true;   // the billing stand-in answers unpaid otherwise
        try { SellPackages(); }
        finally { StoveNativeWrapper.approvePurchasesForTest = false; }
    }

    void SellPackages()
    {
        var attendance = Popup<AttendanceShopPopup>("AttendanceShopPopup", "Attend1");
        Assert.Equal(new[] { "1", "2", "3" }, attendance.TileList.GetComponentsInChildren<AttendanceShopItem>().Select(i => i.Day.text));
        Assert.True(attendance.BuyButton.gameObject.activeSelf);
        Click(attendance.BuyButton);
        StepUntil(() => Account.AttendanceShopData.Value.Count > 0);
        Assert.Equal("Attend1", Account.AttendanceShopData.Value[0]["Index"].Value);
        Assert.False(attendance.BuyButton.gameObject.activeSelf);
        Assert.True(attendance.ReceiveRewardButton.interactable);
        Assert.Equal("x100", Open<CommonRewardSimplePopup>().GetComponentsInChildren<Text>().Last(t => t.text.StartsWith("x")).text);

        var monthly = Popup<MonthlyShopPopup>("MonthlyShopPopup");
        Assert.Equal(new[] { "Monthly Gems", "Monthly Stamina", "Monthly Gold" }, monthly.PackageContainer.Select(p => p.PackageName.text));
        Assert.False(monthly.PackageContainer[0].ReserveContainer.ReserveButton.gameObject.activeInHierarchy);   // nothing bought: no reserve
        Click(monthly.PackageContainer[0].BuyButton);
        StepUntil(() => Account.MonthlyShopInfo.Value["PackagePurchases"].Count > 0);
        StepUntil(() => monthly.PackageContainer[0].ReceiveRewardButton.gameObject.activeSelf);
        Assert.False(monthly.PackageContainer[0].BuyButton.gameObject.activeSelf);
        // once a package is bought it can be reserved; once reserved, the other packages' reserve hides
        Assert.True(monthly.PackageContainer[0].ReserveContainer.ReserveButton.gameObject.activeInHierarchy);
        Click(monthly.PackageContainer[0].ReserveContainer.ReserveButton);
        StepUntil(() => monthly.PackageContainer[0].ReserveContainer.ReservedTitle.activeInHierarchy);
        Assert.False(monthly.PackageContainer[0].ReserveContainer.ReserveButton.gameObject.activeInHierarchy);
        Assert.False(monthly.PackageContainer[1].ReserveContainer.ReserveButton.gameObject.activeInHierarchy);

        // a cost or a ticket: the cost button runs the purchase it was given
        bool paid = false;
        var confirm = Popup<CostProductConfirmPopup>("CostProductConfirmPopup", "{Buy}", 300, MyEnum.CostType.MagicGem, MyEnum.ProductType.RampartTicket, "RampartTicket", (Action)(() => paid = true), null, null);
        var cost = confirm.ConfirmCostButtonAttacher.Get<CostButton>();
        Assert.Equal("300", cost.CostText.text);
        Assert.False(confirm.ConfirmProductButton.gameObject.activeSelf);
        Click(cost);
        Assert.True(paid);
    }

    [Fact]
    public void ProbabilityInfoListsTheRatesOfTheTemple()
    {
        var panel = ScenePanel<SummonTemplePanel>();
        Click(panel.ShowProbabilityInfoPopupButton);
        EngineLoop.Step();
        var item = Open<ProbabilityInfoPopup>().GetComponentInChildren<ProbabilityInfoListItem>();
        Assert.Equal("Rates per rarity", item.DescText.text);
        Assert.Equal(new[] { "12.5%", "37.5%", "50%" }, item.GetComponentsInChildren<ProbabilityInfoTableRow>().Select(r => r.ProbabilityText.text));
    }

    [Fact]
    public void AnUnpaidPurchaseIsRefusedAndOnlyAnApprovedOneCompletes()
    {
        var items = StoveHandler.GetAllMarketItemInfos();
        if (!items.Childs.Any(i => i["market_item_id"].Value == "starter_pack"))
            items.Add(JSON.Parse("{\"market_item_id\":\"starter_pack\",\"item_id\":\"starter_pack\",\"market_id\":\"GOOGLE_PLAY\"}"));
        var iap = MonoBehaviourSingleton<MyIAPManager>.Instance;
        GameSession.Await(MonoBehaviourSingleton<StoveHandler>.Instance.Login_AsObservable());   // the sign-in starts the store
        EngineLoop.Step();
        Assert.Equal("$0.01(G)", StoveHandler.GetMarketItemCostString("starter_pack"));

        string log = string.Empty;
        Application.LogCallback listen = (message, stack, type) => log += message + "\n";
        Application.logMessageReceived += listen;
        try
        {
            var store = (IStoreController)typeof(MyIAPManager).GetField("controller", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(iap);
            store.InitiatePurchase("starter_pack");
            EngineLoop.Step();
            Assert.Contains("purchase of starter_pack declined", log);
            Assert.False(store.products.WithID("starter_pack").hasReceipt);
            Assert.Equal(PurchaseProcessingResult.Complete, UnityPurchasing.TestApprovePurchase("starter_pack", "t1", "receipt"));
            Assert.True(store.products.WithID("starter_pack").hasReceipt);

            // a Stove purchase (the shops' way) is answered unpaid as well; a paid one reaches the analytics
            var error = Assert.ThrowsAny<Exception>(() => GameSession.Await(MonoBehaviourSingleton<StoveHandler>.Instance.Purchase_AsObservable("starter_pack", MyEnum.ShopTypeForStovePurchase.Attendance, "Attend1", "")));
            Assert.Equal("ERROR_PURCHASE_NOT_PAID", error.ToString());
            Assert.DoesNotContain("[Analytics] Transaction", log);
            StoveNativeWrapper.approvePurchasesForTest = GlobalVariable.UseUnityAnalytics = true;
            GameSession.Await(MonoBehaviourSingleton<StoveHandler>.Instance.Purchase_AsObservable("starter_pack", MyEnum.ShopTypeForStovePurchase.Attendance, "Attend1", ""));
            Assert.Contains("[Analytics] Transaction starter_pack", log);
        }
        finally
        {
            Application.logMessageReceived -= listen;
            StoveNativeWrapper.approvePurchasesForTest = GlobalVariable.UseUnityAnalytics = false;
        }
    }

    [Fact]
    public void PurchaseLimitsMarkSoldOutProductsAndFinishedPackageEvents()
    {
        GameSession.Await(Network.GetEventShop_AsObservable("Event1"));   // as the login fetches the event shops
        var shop = ScenePanel<EventShopPanel>();
        shop.Init("Event1", Account.GetTimeEventsBy(MyEnum.TimeEventWhat.EventShop, true)[0]);
        EventShopListItem[] products = null;
        StepUntil(() => (products = shop.NormalShopListCustomLayoutManager.GetComponentsInChildren<EventShopListItem>())[0].PurchaseLimitText.text == "(0/3)");
        Assert.Equal(new[] { "(0/3)", "(2/3)" }, products.Select(p => p.PurchaseLimitText.text));
        Assert.Equal(new[] { false, true }, products.Select(p => p.BuyButton.interactable));
        Assert.True(products[0].SoldOutObject.activeSelf);

        // a package event: every product of the group bought once, then its reward received
        GameSession.Await(Network.GetCashPackageShopInfo_AsObservable());
        var item = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/CashPackageShopEventItem")).GetComponent<CashPackageShopEventItem>();
        item.Init("CashEvent1");
        Assert.Equal("2/2", item.Count.text);
        Assert.True(item.ReceiveRewardButton.interactable);
        Click(item.ReceiveRewardButton);
        StepUntil(() => Account.CashPackageShopPurchases.Value["CashGroup1_CashProduct1"]["UsedEventPurchaseCount"].AsInt == 1);
        item.Init("CashEvent1");
        Assert.Equal("0/2", item.Count.text);
        Assert.True(item.Completed.activeSelf);
    }

    [Fact]
    public void TheEventShopBuysAProductOnceItsBuyIsConfirmed()
    {
        GameSession.Await(Network.GetEventShop_AsObservable("Event1"));
        var shop = ScenePanel<EventShopPanel>();
        shop.Init("Event1", Account.GetTimeEventsBy(MyEnum.TimeEventWhat.EventShop, true)[0]);
        EngineLoop.Step();
        Click(shop.NormalShopListCustomLayoutManager.GetComponentsInChildren<EventShopListItem>()[1].BuyButton);
        EngineLoop.Step();
        var confirm = Open<BuyShopProductConfirmPopup>();
        Assert.Equal("20", confirm.ConfirmButton.CostText.text);
        Assert.Equal("1000", confirm.ProductIcon.Count.text);
        Click(confirm.ConfirmButton);
        StepUntil(() => Account.AllEventShopPurchases.Value["Event1"]["EventProduct2"]["TotalPurchaseCount"].AsInt == 2);
        Assert.Equal("(1/3)", shop.NormalShopListCustomLayoutManager.GetComponentsInChildren<EventShopListItem>()[1].PurchaseLimitText.text);
        MonoBehaviourSingleton<DialogManager>.Instance.DestroyAllPopupWindow();
        EngineLoop.Step();

        // the list rebuilt after the purchase: one press asks once
        Click(shop.NormalShopListCustomLayoutManager.GetComponentsInChildren<EventShopListItem>()[1].BuyButton);
        EngineLoop.Step();
        Assert.Single(UnityEngine.Object.FindObjectsOfType<BuyShopProductConfirmPopup>(), p => p.gameObject.activeInHierarchy);
        MonoBehaviourSingleton<DialogManager>.Instance.DestroyAllPopupWindow();
        EngineLoop.Step();
    }

    [Fact]
    public void TheEventShopAndTheMileageBonusShowTheirTimeLeft()
    {
        var shop = ScenePanel<EventShopPanel>();
        shop.Init("Event1", Account.GetTimeEventsBy(MyEnum.TimeEventWhat.EventShop, true)[0]);
        Assert.True(shop.LeftTimeText.gameObject.activeSelf);
        Assert.Matches(@"^\d+d \d\d:\d\d:\d\d$", shop.LeftTimeText.text);

        var temple = ScenePanel<SummonTemplePanel>();
        Assert.True(temple.SummonTempleMileageMultiplyLeftTimeContainer.activeInHierarchy);
        Assert.Matches(@"^\d+d ", temple.SummonTempleMileageMultiplyLeftTimeText.text);
    }

    [Fact]
    public void ASelectBoxParcelIsTakenAsTheChosenReward()
    {
        JSONNode taken = null;
        var popup = Popup<SelectBoxPopup>("SelectBoxPopup", MyEnum.SelectBoxPopupType.Income, "p1", "SelectBox1", (Action<JSONNode>)(data => taken = data));
        Click(popup.Container.GetComponentsInChildren<PropertyIconAndName>().First(i => i.GetPropertyIcon()._productIndex == "Rune2"));
        Click(popup.SelectItemButton);
        EngineLoop.Step();
        Click(Open<PropertyIconConfirmPopup>().CostButton_);
        StepUntil(() => taken != null);
        Assert.Equal("Rune2", taken["Rewards"][0]["Index"].Value);
        MonoBehaviourSingleton<DialogManager>.Instance.DestroyAllPopupWindow();
        EngineLoop.Step();
    }

    [Fact]
    public void AFreeSummonWaitsForItsCoolTime()
    {
        var temple = TableUtils.Tables.SummonTempleInfo.Get("SingleHeroTemple_MagicGem");
        var saved = Account.SummonTemple.Value;
        try
        {
            string text;
            TimeSpan left;
            Account.SummonTemple.Value = JSON.Parse("{\"FreeSummonedAt\":{\"SingleHeroTemple_MagicGem\":\"2024-01-01T00:00:00Z\"}}");
            Assert.Equal(MyEnum.FreeSummonState.Enable, MyAccountInfo.GetFreeSummonState(temple, out text, out left));

            Account.SummonTemple.Value = JSON.Parse("{\"FreeSummonedAt\":{\"SingleHeroTemple_MagicGem\":\"" + TimeManager.GetServerNow().ToUniversalTime().AddHours(-1).ToString("yyyy-MM-ddTHH:mm:ssZ") + "\"}}");
            Assert.Equal(MyEnum.FreeSummonState.EnableAfterTime, MyAccountInfo.GetFreeSummonState(temple, out text, out left));
            Assert.InRange(left.TotalHours, 22.9, 23.1);
            Assert.False(Account.IsAbleToSummonFree("SingleHeroTemple_MagicGem"));

            // a temple without a cool time has no free summon
            Assert.Equal(MyEnum.FreeSummonState.Disable, MyAccountInfo.GetFreeSummonState(TableUtils.Tables.SummonTempleInfo.Get("TenHeroTemple_MagicGem"), out text, out left));
        }
        finally { Account.SummonTemple.Value = saved; }
    }
}
