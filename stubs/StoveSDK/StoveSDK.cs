// Stand-in for the Stove SDK (the sign-in platform's Unity plug-in): only the members the game calls.
// Its native calls are answered by the game's own StoveDummy, as the SDK's editor build does; the platform's config for
// this game (StoveConfig.json beside this file: the market items the shop tables sell) is added to the config answer.
using System;
using System.Collections.Generic;

namespace StoveSDK
{
    public enum StoveAPI
    {
        INITIALIZE = 1,
        LOGIN,
        LOGOUT,
        UNREGISTER,
        LAUNCHUI,
        CONFIGINFO,
        PURCHASE,
        SETCHARACTER,
        GETPUSHINFO,
        SETPUSHINFO,
        GETGAMEACCESSTOKEN,
    }

    public enum StoveResultCode
    {
        SUCCESS = 0,
        ERROR_NOT_INIT = 1,
        ERROR_ALREADY_INIT = 2,
        ERROR_ALREADY_LOGIN = 3,
        ERROR_PURCHASE_NOT_PAID = 4,
    }

    public enum StoveLaunchUI
    {
        EVENT = 1,
        FAQ,
        GAMENEWS,
        SETTING,
        INQUIRY,
        COUPON,
        EXITPOPUP,
        POPUPNOTICE_AUTO,
        POPUPNOTICE_MANUAL,
        REGISTER,
    }
}

/// <summary>The SDK's bridge to its native library; in the editor build each call is answered by <c>StoveDummy.invokedummy</c>.</summary>
public static class StoveNativeWrapper
{
    static Func<StoveSDK.StoveAPI, string, string, string> dummy;

    static Func<StoveSDK.StoveAPI, string, string, string> Dummy()
    {
        if (dummy != null) return dummy;
        var assemblies = new List<System.Reflection.Assembly>(AppDomain.CurrentDomain.GetAssemblies());
        assemblies.Add(System.Reflection.Assembly.Load("Game"));
        foreach (var assembly in assemblies)
        {
            var type = assembly.GetType("StoveDummy");
            var method = type?.GetMethod("invokedummy");
            if (method != null)
                return dummy = (Func<StoveSDK.StoveAPI, string, string, string>)Delegate.CreateDelegate(typeof(Func<StoveSDK.StoveAPI, string, string, string>), method);
        }
        throw new InvalidOperationException("StoveDummy is not loaded");
    }

    // Billing: a purchase is answered unpaid; only a test's own call sets this to let it through.
    public static bool approvePurchasesForTest;

    /// <summary>Calls an SDK API; answers the result JSON.</summary>
    public static string invoke(StoveSDK.StoveAPI api, string param, string requestId)
    {
        if (api == StoveSDK.StoveAPI.PURCHASE && !approvePurchasesForTest)
            return StoveMiniJSON.Json.Serialize(new Dictionary<string, object> {
                { "return_code", (int)StoveSDK.StoveResultCode.ERROR_PURCHASE_NOT_PAID }, { "return_message", "Not paid" },
                { "api_id", (int)api }, { "request_id", requestId } });
        string answer = Dummy()(api, param ?? "{}", requestId);
        if (api != StoveSDK.StoveAPI.CONFIGINFO) return answer;
        var result = (Dictionary<string, object>)StoveMiniJSON.Json.Deserialize(answer);
        foreach (var entry in Config()) result[entry.Key] = entry.Value;
        return StoveMiniJSON.Json.Serialize(result);
    }

    // The platform's config for this game, as the Stove console holds it.
    static Dictionary<string, object> Config()
    {
        using (var reader = new System.IO.StreamReader(typeof(StoveNativeWrapper).Assembly.GetManifestResourceStream("StoveConfig.json")))
            return (Dictionary<string, object>)StoveMiniJSON.Json.Deserialize(reader.ReadToEnd());
    }

    public static readonly List<string> sentActions = new List<string>();
    public static string logSettings;

    public static bool sendAction(string actionInfo, string characterInfo, int sendOption)
    {
        Console.WriteLine("[StoveLog] sendAction " + actionInfo + " " + characterInfo + " option " + sendOption);
        sentActions.Add(actionInfo);
        return true;
    }

    public static void setLogSettings(string settings)
    {
        logSettings = settings;
    }
}
