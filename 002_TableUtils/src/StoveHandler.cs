using System;
using System.Linq;
using BestHTTP;
using SimpleJSON;
using StoveSDK;
using UniRx;

// Stove SDK 연동: 로그인(이후 서버 인증), 결제, 마켓 상품 정보, 종료 팝업, 계정 등록.
public class StoveHandler : MonoBehaviourSingleton<StoveHandler>
{
    public static JSONNode LastLoginInfo { get; private set; }
    private static JSONNode _marketItemInfos = new JSONArray();
    private int _requestId;

    protected override bool DontDestroy { get { return true; } }

    public static JSONNode GetAllMarketItemInfos()
    {
        return _marketItemInfos;
    }

    public static string GetMarketItemCostString(string itemId)
    {
        JSONNode info = _marketItemInfos.Childs.FirstOrDefault(item => item["market_item_id"].Value == itemId || item["item_id"].Value == itemId);
        return info != null ? info["CostString"].Value : string.Empty;
    }

    // SDK를 부르고 결과를 돌려준다. 이미 초기화/로그인된 경우는 성공으로 본다.
    private JSONNode Invoke(StoveAPI api, JSONNode jParam)
    {
        JSONNode result = JSON.Parse(StoveNativeWrapper.invoke(api, jParam == null ? "{}" : jParam.ToString(), (++_requestId).ToString()));
        var code = (StoveResultCode)result["return_code"].AsInt;
        Developer.Log(TFC_LOG.INFO, () => "StoveHandler " + api + " : " + result.ToString());
        if (code != StoveResultCode.SUCCESS && code != StoveResultCode.ERROR_ALREADY_INIT && code != StoveResultCode.ERROR_ALREADY_LOGIN)
            throw new HTTPNetworkException("stove/" + api, code.ToString(), result["return_message"].Value);
        return result;
    }

    private IObservable<JSONNode> Invoke_AsObservable(StoveAPI api, JSONNode jParam)
    {
        return Observable.Create<JSONNode>(observer =>
        {
            JSONNode result;
            try { result = Invoke(api, jParam); }
            catch (HTTPNetworkException e) { observer.OnError(e); return Disposable.Empty; }
            observer.OnNext(result);
            observer.OnCompleted();
            return Disposable.Empty;
        });
    }

    // Stove 로그인 후 게임 서버 인증(/auth/login)을 받아 MyAuthInfo에 남긴다.
    public IObservable<JSONNode> Login_AsObservable()
    {
        return Observable.Create<JSONNode>(observer =>
        {
            try
            {
                Invoke(StoveAPI.INITIALIZE, null);
                JSONNode config = Invoke(StoveAPI.CONFIGINFO, null);
                if (config.ContainsKey("market_item_infos"))
                    _marketItemInfos = config["market_item_infos"];
                MonoBehaviourSingleton<MyIAPManager>.Instance.Init();
                JSONNode loginResult = Invoke(StoveAPI.LOGIN, null);
                if (loginResult.ContainsKey("login_info"))
                    LastLoginInfo = loginResult;
                else if (LastLoginInfo == null)
                    throw new HTTPNetworkException("stove/" + StoveAPI.LOGIN, ((StoveResultCode)loginResult["return_code"].AsInt).ToString(), loginResult["return_message"].Value);
            }
            catch (HTTPNetworkException e)
            {
                observer.OnError(e);
                return Disposable.Empty;
            }
            TuneManager.OnStoveLoginSucceeded();
            string account = LastLoginInfo["login_info"]["member_no"].Value;
            string password = LastLoginInfo["login_info"]["game_access_token"].Value;
            var accountType = (MyEnum.AccountType)LastLoginInfo["login_info"]["account_type"].AsInt;
            JSONNode jParams = new JSONClass();
            jParams["Provider"] = "Stove";
            jParams["Account"] = account;
            jParams["Password"] = password;
            return MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/auth/login", HTTPMethods.Post, jParams, true, false, false)
                .Do(jData => MyAuthInfo.SetAuthResult(jData, accountType, account, password, HTTPNetworkManager.WorldType))
                .Subscribe(observer);
        });
    }

    public IObservable<JSONNode> Purchase_AsObservable(string itemId, MyEnum.ShopTypeForStovePurchase shopType, string packageIndex, string extra)
    {
        JSONNode jParam = new JSONClass();
        jParam["item_id"] = itemId;
        jParam["shop_type"] = shopType.ToString();
        jParam["package_index"] = packageIndex;
        jParam["extra"] = extra;
        return Invoke_AsObservable(StoveAPI.PURCHASE, jParam)
            .Do(result =>
            {
                JSONNode marketItemInfo = _marketItemInfos.Childs.FirstOrDefault(item => item["item_id"].Value == itemId) ?? new JSONClass();
                TuneManager.OnPurchased(result["order_id"].Value, marketItemInfo);
                UnityAnalyticsManager.OnPurchased(result["order_id"].Value, marketItemInfo);
            }, MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError);
    }

    private IObservable<JSONNode> LaunchUI_AsObservable(StoveLaunchUI ui)
    {
        JSONNode jParam = new JSONClass();
        jParam["ui_num"].AsInt = (int)ui;
        return Invoke_AsObservable(StoveAPI.LAUNCHUI, jParam);
    }

    public IObservable<JSONNode> ShowExitPopup_AsObservable()
    {
        return LaunchUI_AsObservable(StoveLaunchUI.EXITPOPUP);
    }

    public IObservable<JSONNode> ValueRegister_AsObservable()
    {
        return LaunchUI_AsObservable(StoveLaunchUI.REGISTER);
    }
}
