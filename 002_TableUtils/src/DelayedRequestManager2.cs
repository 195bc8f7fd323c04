using System;
using System.Collections.Generic;
using BestHTTP;
using SimpleJSON;
using UniRx;

// 같은 요청을 짧은 시간 안에 반복하지 않도록, 응답을 잠시 보관했다가 돌려주는 요청 도우미.
public class DelayedRequestManager2 : MonoBehaviourSingleton<DelayedRequestManager2>
{
    private const double CacheSeconds = 15;
    private readonly Dictionary<string, KeyValuePair<DateTime, JSONNode>> _answers = new Dictionary<string, KeyValuePair<DateTime, JSONNode>>();

    public IObservable<JSONNode> Request_AsObservable(string uri, HTTPMethods method, JSONNode jParams, bool showWaiting, bool ignoreError, bool applyChangedData)
    {
        string key = method + uri + (jParams == null ? "" : jParams.ToString());
        KeyValuePair<DateTime, JSONNode> answer;
        if (_answers.TryGetValue(key, out answer) && (DateTime.Now - answer.Key).TotalSeconds < CacheSeconds)
            return Observable.Return(answer.Value);
        return MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request(uri, method, jParams, showWaiting, ignoreError, applyChangedData)
            .Do(data => _answers[key] = new KeyValuePair<DateTime, JSONNode>(DateTime.Now, data));
    }

    public IObservable<JSONNode> GetFriendInfo_AsObservable(string nickname, MyEnum.FriendInfoType friendInfoType, bool showWaiting = true)
    {
        return Request_AsObservable("/friend/info/" + Uri.EscapeDataString(nickname) + "/" + friendInfoType.ToString().ToLower(), HTTPMethods.Get, null, showWaiting, false, false)
            .Do(_ => { }, MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError);
    }

    // 영웅 평가 요약 (모든 유저의 평점). 내 평가는 /user/hero/rating/{영웅}
    public IObservable<JSONNode> GetHeroRatingInfo_AsObservable(string heroIndex)
    {
        return Request_AsObservable("/hero/rating/" + heroIndex, HTTPMethods.Get, null, true, false, false)
            .Do(_ => { }, MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError);
    }
}
