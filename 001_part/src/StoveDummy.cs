using StoveSDK;
using StoveMiniJSON;
using System.Collections.Generic;

public class StoveDummy
{
  private static bool bInit = false;
  private static bool bLogin = false;
  private static bool bSetCharacter = false;

  public static string invokedummy(StoveAPI eAPIID, string strParam, string strRequestID)
  {
    /* 더미 데이터 */
    long member_no = 10000123456;
    long character_no = 115599;
    string member_id = "tester@mail.example";
    string profile_img_url = string.Empty;
    string nickname = "IamStove";
    string character_name = "FirstCharacter";
    int account_type = 1;
    string game_access_token = "TestGameAccessToken<-no vaild value";

    var resultDic = new Dictionary<string, object>
    {
      { "return_code", (int)StoveResultCode.SUCCESS },
      { "return_message", "Success" },
      { "api_id", (int)eAPIID },
      { "request_id", strRequestID },
    };

    switch (eAPIID)
    {
      case StoveAPI.INITIALIZE:
        if (bInit == true)
        {
          resultDic["return_code"] = (int)StoveResultCode.ERROR_ALREADY_INIT;
          resultDic["return_message"] = "Already Initialized";
        }
        bInit = true;
        break;

      case StoveAPI.LOGIN:
        if (bInit == true)
        {
          var loginDic = new Dictionary<string, object>()
          {
            { "member_no", member_no },
            { "member_id", member_id },
            { "profile_img_url", profile_img_url },
            { "nickname", nickname },
            { "account_type", account_type },
            { "game_access_token", game_access_token }
          };

          resultDic.Add("login_info", loginDic);

          if (bLogin == true)
          {
            resultDic["return_code"] = (int)StoveResultCode.ERROR_ALREADY_LOGIN;
            resultDic["return_message"] = "Already Logged in";
          }
          bLogin = true;
        }
        else
        {
          resultDic["return_code"] = (int)StoveResultCode.ERROR_NOT_INIT;
          resultDic["return_message"] = "No Initialized";
        }
        break;

      case StoveAPI.LOGOUT:
      case StoveAPI.UNREGISTER:
        bLogin = false;
        bSetCharacter = false;
        break;

      case StoveAPI.LAUNCHUI:
        var launchuiDic = Json.Deserialize(strParam) as Dictionary<string, object>;
        var uitype = (StoveLaunchUI)System.Convert.ToInt32(launchuiDic["ui_num"]);
        switch (uitype)
        {
          case StoveLaunchUI.EVENT:
          case StoveLaunchUI.FAQ:
          case StoveLaunchUI.GAMENEWS:
          case StoveLaunchUI.SETTING:
          case StoveLaunchUI.INQUIRY:
          case StoveLaunchUI.COUPON:
          case StoveLaunchUI.EXITPOPUP:
          case StoveLaunchUI.POPUPNOTICE_AUTO:
          case StoveLaunchUI.POPUPNOTICE_MANUAL:
          case StoveLaunchUI.REGISTER:
            break;
        }

        resultDic.Add("ui_num", (int)uitype);
        break;

      case StoveAPI.CONFIGINFO:
        {
          break;
        }

      case StoveAPI.PURCHASE:
        break;

      case StoveAPI.SETCHARACTER:
        resultDic.Add("character_no", character_no);
        resultDic.Add("character_name", character_name);
        bSetCharacter = true;
        break;

      case StoveAPI.GETPUSHINFO:
      case StoveAPI.SETPUSHINFO:
      case StoveAPI.GETGAMEACCESSTOKEN:
        break;
    }

    return Json.Serialize(resultDic);
  }
}
