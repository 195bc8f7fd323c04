using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class JSONManager : MonoBehaviourSingleton<JSONManager>
{
    private const string TableFolder = "MyJSONs";

    private static Dictionary<string, JSONNode> _cachedJSONs = new Dictionary<string, JSONNode>();

    public static JSONNode GetSJObject(string jsonName, bool isCaching = false)
    {
        return GetSJObject(jsonName, TableFolder, isCaching);
    }

    // Resources/{folder}/{jsonName} 의 json 을 읽음 (isCaching 이면 다음부터 다시 파싱하지 않음)
    public static JSONNode GetSJObject(string jsonName, string folder, bool isCaching = false)
    {
        string path = folder + "/" + jsonName;
        JSONNode json;
        if (_cachedJSONs.TryGetValue(path, out json))
        {
            return json;
        }

        TextAsset textAsset = Resources.Load<TextAsset>(path);
        if (textAsset == null)
        {
            Debug.LogWarning("JSON을 찾을 수 없습니다. : " + path);
            return new JSONClass();
        }

        json = JSON.Parse(textAsset.text);
        if (isCaching)
        {
            _cachedJSONs[path] = json;
        }
        return json;
    }

    public JSONNode GetJSONNodeByProductType(string productType)
    {
        return GetSJObject(productType + "Info", true);
    }
}
