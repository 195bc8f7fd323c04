using System;
using System.Linq;
using BestHTTP;
using SimpleJSON;
using UniRx;

// 친구 목록, 보낸 요청, 받은 요청.
public class MyFriendsInfo : MonoBehaviourSingleton<MyFriendsInfo>
{
    public readonly ReactiveProperty<JSONArray> MyFriends = new ReactiveProperty<JSONArray>(new JSONArray());
    public readonly ReactiveProperty<JSONArray> RequestFriends = new ReactiveProperty<JSONArray>(new JSONArray());
    public readonly ReactiveProperty<JSONArray> AcceptableFriendRequests = new ReactiveProperty<JSONArray>(new JSONArray());

    protected override bool DontDestroy { get { return true; } }

    public IObservable<JSONNode> Friend_AsObservable()
    {
        return MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/friend", HTTPMethods.Get, null, false).Do(SetData, MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError);
    }

    private void SetData(JSONNode jData)
    {
        MyFriends.SetValueAndForceNotify(jData["Friends"].AsArray ?? new JSONArray());
        RequestFriends.SetValueAndForceNotify(jData["Requests"].AsArray ?? new JSONArray());
        AcceptableFriendRequests.SetValueAndForceNotify(jData["Acceptables"].AsArray ?? new JSONArray());
    }

    private IObservable<JSONNode> Post(string uri, string nickname)
    {
        JSONNode jParams = new JSONClass();
        jParams["Nickname"] = nickname;
        return MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request(uri, HTTPMethods.Post, jParams)
            .Do(data => { if (data.ContainsKey("Friends")) SetData(data); }, MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError);
    }

    public IObservable<JSONNode> RequestOrAcceptFriend_AsObservable(string nickname, bool request)
    {
        return Post(request ? "/friend/request" : "/friend/accept", nickname);
    }

    public IObservable<JSONNode> CancelRequestFriend_AsObservable(string nickname) { return Post("/friend/request/cancel", nickname); }
    public IObservable<JSONNode> RejectFriend_AsObservable(string nickname) { return Post("/friend/reject", nickname); }
    public IObservable<JSONNode> RemoveMyFriend_AsObservable(string nickname) { return Post("/friend/remove", nickname); }

    private static bool Contains(JSONArray list, string nickname)
    {
        return list.Childs.Any(friend => friend["Nickname"].Value == nickname || friend["TargetNickname"].Value == nickname);
    }

    public bool IsMyFriend(string nickname) { return Contains(MyFriends.Value, nickname); }
    public bool IsInRequestFriends(string nickname) { return Contains(RequestFriends.Value, nickname); }
    public bool IsInAcceptableFriends(string nickname) { return Contains(AcceptableFriendRequests.Value, nickname); }

    public static bool HasPlayedArena(JSONNode footage) { return footage["Win"].AsInt + footage["Lose"].AsInt > 0; }
    public static bool HasPlayedMagicTower(JSONNode footage) { return footage["Floor"].AsInt > 0; }
}
