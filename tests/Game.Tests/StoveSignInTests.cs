using System.Collections.Generic;
using System.Linq;
using StoveMiniJSON;
using StoveSDK;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static GameSession;

[Collection("game")]
public class StoveSignInTests
{
    static Dictionary<string, object> Call(StoveAPI api)
    {
        return (Dictionary<string, object>)Json.Deserialize(StoveNativeWrapper.invoke(api, null, "r1"));
    }

    static long Code(Dictionary<string, object> result)
    {
        return (long)result["return_code"];
    }

    // The dummy keeps its state in statics, as the SDK's native side would: each run starts fresh.
    static void Fresh()
    {
        foreach (var name in new[] { "bInit", "bLogin", "bSetCharacter" })
            typeof(StoveDummy).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
    }

    [Fact]
    public void SignInFlowRunsThroughTheDummy()
    {
        Fresh();
        Assert.Equal((long)StoveResultCode.ERROR_NOT_INIT, Code(Call(StoveAPI.LOGIN)));
        Assert.Equal((long)StoveResultCode.SUCCESS, Code(Call(StoveAPI.INITIALIZE)));

        var login = Call(StoveAPI.LOGIN);
        Assert.Equal((long)StoveResultCode.SUCCESS, Code(login));
        var info = (Dictionary<string, object>)login["login_info"];
        Assert.Equal("tester@mail.example", info["member_id"]);
        Assert.Equal(10000123456L, info["member_no"]);

        Assert.Equal((long)StoveResultCode.ERROR_ALREADY_LOGIN, Code(Call(StoveAPI.LOGIN)));
        Assert.Equal((long)StoveResultCode.SUCCESS, Code(Call(StoveAPI.LOGOUT)));
        Assert.Equal((long)StoveResultCode.SUCCESS, Code(Call(StoveAPI.LOGIN)));
        Fresh();
    }

    // The sign-in's Stove config names the shops' market items: the store starts with them and the shops show its
    // prices; a purchase is still answered unpaid, and no buy reaches the server.
    [Fact]
    public void TheShopsShowTheStorePricesAndAnUnpaidPurchaseSendsNoBuy()
    {
        var network = MonoBehaviourSingleton<HTTPNetworkManager>.Instance;
        Await(network.GetAttendanceShopInfo_AsObservable());   // the shops as the server holds them: nothing bought
        Await(network.GetMonthlyShopInfo_AsObservable());
        var attendance = Popup<AttendanceShopPopup>("AttendanceShopPopup", "Attend1");
        var monthly = Popup<MonthlyShopPopup>("MonthlyShopPopup");
        Assert.Equal("$0.01(G)", attendance.Cost.text);
        Assert.Equal(new[] { "$0.01(G)", "$0.01(G)", "$0.01(G)" }, monthly.PackageContainer.Select(p => p.Cost.text));

        string log = string.Empty;
        Application.LogCallback listen = (message, stack, type) => log += message + "\n";
        Application.logMessageReceived += listen;
        try
        {
            Assert.True(EventSystem.Click(attendance.BuyButton.gameObject));
            Assert.True(EventSystem.Click(monthly.PackageContainer[0].BuyButton.gameObject));
            EngineLoop.Step();
        }
        finally { Application.logMessageReceived -= listen; }
        Assert.Equal(2, log.Split('\n').Count(line => line.Contains("ERROR_PURCHASE_NOT_PAID")));
        Assert.DoesNotContain("/buy", log);
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();
    }
}
