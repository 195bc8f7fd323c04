/*
 * Keeps a cache of hero or equipment sub-inventory contents fetched from the server, keyed by
 * inventory number, with each entry held in a SubInventoryData. The type given to the constructor
 * picks the URL prefix, the config keys for slot and max counts, and the array key read from
 * change pushes. RequestAllData_AsObservable builds requests only for numbers from 1 to
 * SubInventoryCount that are not cached yet, and each response fills or resets its entry. OnAdded
 * and OnChangedData also update the cache, and each of these paths forces a Changed notification
 * so listeners can re-read through GetDataList or GetDataCount.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using BestHTTP;
using UniRx;
using UnityEngine;
using MyEnum;
using TableUtils;

public class SubInventory {
    SubInventoryType SubInventoryType;
    string urlPrefix;    

    Dictionary<int, SubInventoryData> dicSubInventoryData = new Dictionary<int, SubInventoryData>();

    public ReactiveProperty<int> SubInventoryCount = new ReactiveProperty<int>(0);
    public ReactiveProperty<bool> Changed = new ReactiveProperty<bool>(true);

    double secondForRequestTimer = 15;

    /// <summary>
    /// Any type other than Hero is treated as equipment, for both the URL prefix and the request
    /// timer value.
    /// </summary>
    public SubInventory (SubInventoryType type) {
        SubInventoryType = type;

        if (type == SubInventoryType.Hero) {
            urlPrefix = "/user/hero";
            secondForRequestTimer = 15;
        }
        else {
            urlPrefix = "/user/equipment";
            secondForRequestTimer = 30;
        }
    }

    public int GetSlotCount() {
        if (SubInventoryType == SubInventoryType.Hero) {
            return Tables.UserConfigInfo.GetInt("HeroSubInventorySlotCount");
        }
        else {
            return Tables.UserConfigInfo.GetInt("EquipmentSubInventorySlotCount");
        }
    }

    public int GetMaxSubInventoryCount() {
        if (SubInventoryType == SubInventoryType.Hero) {
            return Tables.UserConfigInfo.GetInt("MaxHeroSubInventoryCount");
        }
        else {
            return Tables.UserConfigInfo.GetInt("MaxEquipmentSubInventoryCount");
        }
    }

    public bool EnableExpand() {
        int maxSubInventoryCount = GetMaxSubInventoryCount();

        // Expansion is allowed only while the current count is strictly below the configured
        // maximum; for example, a count of 3 with a maximum of 5 gives true, and 5 with 5 gives
        // false.
        return (SubInventoryCount.Value < maxSubInventoryCount);
    }

    public void OnLogin() {
    }

    public void OnAdded( int inventoryNumber ) {
        // An inventory that is already cached is left untouched. A new one starts as an empty
        // list, so RequestAllData_AsObservable will skip it.
        if ( dicSubInventoryData.ContainsKey( inventoryNumber ) == false ) {
            JSONArray jData = new JSONArray();
            dicSubInventoryData.Add( inventoryNumber, new SubInventoryData( SubInventoryType, jData ) );
            // SetValueAndForceNotify is needed because Changed already holds true, and a plain
            // assignment of the same value would not notify subscribers.
            Changed.SetValueAndForceNotify(true);
        }
    }

    /** 요청대상 SubInventory 개수를 리턴 */
    public int GetDataCount( int inventoryNumber ) {
        if ( dicSubInventoryData.ContainsKey( inventoryNumber ) == true ) {
            return dicSubInventoryData[inventoryNumber].listData.Count;
        }
        // A result of -1 means the inventory is not cached, which tells it apart from a cached
        // inventory that holds zero items.
        return -1;
    }

    public List<JSONNode> GetDataList( int inventoryNumber ) {
        if ( dicSubInventoryData.ContainsKey( inventoryNumber ) == true ) {
            return dicSubInventoryData[inventoryNumber].listData;
        }

        // The caller gets a fresh empty list for an uncached number; the cached list itself is
        // returned otherwise, so changes to it affect the cache.
        return new List<JSONNode>();
    }

    public List<IObservable<JSONNode>> RequestAllData_AsObservable() {
        Debug.LogWarning( "====== SubInventory RequestAllData_AsObservable count : " + SubInventoryCount.Value.ToString() );

        List<IObservable<JSONNode>> requests = new List<IObservable<JSONNode>>();

        // Inventory numbers are 1-based and run up to and including SubInventoryCount.
        for (int i=1; i<=SubInventoryCount.Value; i++) {
            if (dicSubInventoryData.ContainsKey(i)) {
                continue;
            }

            requests.Add(_RequestData_AsObservable(i));
        }

        return requests;
    }

    IObservable<JSONNode> _RequestData_AsObservable( int inventoryNumber ) {
        Debug.LogWarning("====== SubInventory _RequestData_AsObservable : " + inventoryNumber.ToString());

        JSONNode jSendData = new JSONClass();
        jSendData["InventoryNumber"] = inventoryNumber;

        return MonoBehaviourSingleton<DelayedRequestManager2>.Instance.Request_AsObservable(urlPrefix + "/sub-inventory", HTTPMethods.Post, jSendData, false, false, true).Do( ( JSONNode jRecvData ) => {

            // The cache is updated only when a response passes through Do. An entry that already
            // exists, for example one created by OnAdded, is reset in place instead of being added
            // twice.
            if ( dicSubInventoryData.ContainsKey( inventoryNumber ) == true ) {
                dicSubInventoryData[inventoryNumber].Reset( jRecvData.AsArray );
            } else {
                dicSubInventoryData.Add( inventoryNumber, new SubInventoryData( SubInventoryType, jRecvData.AsArray ) );
            }

            Changed.SetValueAndForceNotify(true);
        } );
    }

    /** SubInventory 서버 데이터 변경 시, 호출 */
    public void OnChangedData( JSONNode jData ) {
        foreach (JSONNode jSubInventoryData in jData.AsArray) {
            int inventoryNumber = jSubInventoryData["InventoryNumber"].AsInt;

            // Change pushes for inventories that have not been loaded yet are ignored, so they are
            // filled only by a later full request.
            if ( dicSubInventoryData.ContainsKey( inventoryNumber ) == false ) {
                continue;
            }

            string dataName = "Heroes";
            if (SubInventoryType == SubInventoryType.Equipment){
                dataName = "Equipments";
            }

            dicSubInventoryData[inventoryNumber].OnChangedData( jSubInventoryData[dataName].AsArray );
        }

        // Changed is notified even when no pushed entry matched a cached inventory.
        Changed.SetValueAndForceNotify(true);
    }
}
