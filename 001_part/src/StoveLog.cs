using StoveMiniJSON;
using System.Collections.Generic;

public class StoveLog
{
    public class CharacterInfo
    {
        public CharacterInfo() { }

        public long character_no { get; set; }
        public string character_id { get; set; }
        public string level { get; set; }
        public string server_id { get; set; }
        public string party_name { get; set; }
        public string world_id { get; set; }
        public string character_class { get; set; }
        public string character_name { get; set; }
    }

    public class ActionInfo
    {
        public ActionInfo() { }

        public string action_type { get; set; }
        public string action_category1 { get; set; }
        public string action_category2 { get; set; }
        public float action_simple_value { get; set; }
        public Dictionary<string, object> action_param { get; set; }
    }

    public enum SendOption : int
    {
        RETRY_INFINITLY = -1,   /**< 지속적으로 재시도 */
        NO_RETRY        = 0,    /**< 1회만 시도 */
    }

    public enum UseNetworkType : int
    {
        WIFI_ONLY   = 0,    /**< WIFI 상태에서만 전송 */
        BOTH        = 1,    /**< WIFI와 MOBILE 모두 전송 */
    }

    public const string STOVE_LOG_SETTING_HOST              = "host";
    public const string STOVE_LOG_SETTING_USE_NETWORK       = "useNetwork";
    public const string STOVE_LOG_SETTING_SOURCE_TYPE       = "logSourceType";

    public bool sendAction(ActionInfo actionInfo, CharacterInfo characterInfo, SendOption sendOption)
    {
        var actionInfoDic = convertActionInfo(actionInfo);
        var characterInfoDic = convertCharacterInfo(characterInfo);

        string actionInfoStr = Json.Serialize(actionInfoDic);
        string characterInfoStr = Json.Serialize(characterInfoDic);

        return StoveNativeWrapper.sendAction(actionInfoStr, characterInfoStr, (int)sendOption);
    }

    public void setLogSettings(string settings)
    {
        StoveNativeWrapper.setLogSettings(settings);
    }

    private Dictionary<string, object> convertActionInfo(ActionInfo actionInfo)
    {
        var dic = new Dictionary<string, object>();
        if( actionInfo != null )
        {
            dic.Add("action_type", actionInfo.action_type);
            dic.Add("action_category1", actionInfo.action_category1);
            dic.Add("action_category2", actionInfo.action_category2);
            dic.Add("action_simple_value", actionInfo.action_simple_value);
            dic.Add("action_param", actionInfo.action_param);
        }

        return dic;
    }

    private Dictionary<string, object> convertCharacterInfo(CharacterInfo characterInfo)
    {
        var dic = new Dictionary<string, object>();
        if (characterInfo != null)
        {
            dic.Add("character_no", characterInfo.character_no);
            dic.Add("character_Id", characterInfo.character_id);
            dic.Add("level", characterInfo.level);
            dic.Add("server_id", characterInfo.server_id);
            dic.Add("party_name", characterInfo.party_name);
            dic.Add("world_id", characterInfo.world_id);
            dic.Add("character_class", characterInfo.character_class);
            dic.Add("character_name", characterInfo.character_name);
        }

        return dic;
    }
}
