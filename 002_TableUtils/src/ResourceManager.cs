/*
 * Keeps one persistent ResourceManager that loads Unity assets either with Resources.Load or from
 * asset bundle files on disk, caches them by lowercase name with a reference count, and releases
 * them again. Callers either load at once with Load, LoadSprite or Get, or queue names with
 * AddLoadingQueue and then run the FlushLoadingQueue coroutine, which sends each name through
 * PrivateLoad. PrivateLoad picks the source from IsAssetBundle, set in Awake, and from the
 * tutorial table when GlobalVariable.EnableTutorialBeforeFullPatch is on. Each shown load path
 * ends in LoadCompleted, which gives sprites to waiting Image targets, drops their handlers and
 * raises the progress events. Unload and the two UnloadAll overloads undo this by name, type or
 * group, and the static methods only build path strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Object = UnityEngine.Object;
public class ResourceManager : MonoBehaviourSingleton<ResourceManager>
{
   /// <summary>
   /// Pairs a pending load with the Image that should receive the sprite and with the group that
   /// UnloadAll checks when pruning pending handlers; ImageTarget stays null for loads that are not
   /// sprites.
   /// </summary>
   public struct ResourceHandlerInfo
   {
       public UnityEngine.UI.Image ImageTarget;
       public MyEnum.RESOURCE_GROUP ResourceGroup;

       public ResourceHandlerInfo(MyEnum.RESOURCE_GROUP resourceGroup, UnityEngine.UI.Image imageTarget = null)
       {
           ResourceGroup = resourceGroup;
           ImageTarget = imageTarget;
       }
   }

   public delegate void ResourceHandler(string resourceName, Object obj);

   /// <summary>
   /// Progress callback: the asset name, how many queued loads have finished and the queue size;
   /// for a direct load outside the queue LoadCompleted passes 1 and 1.
   /// </summary>
   public delegate void ResourceHandler2(string resourceName, int current, int total);
   public delegate void ResourceHandler3();
   
   /// <summary>
   /// Raised from LoadCompleted after each load attempt, whether it succeeded or not, so a loading
   /// bar still advances when an asset is missing.
   /// </summary>
   public static event ResourceHandler2 FinishLoadingOneResourceHandler;
   /// <summary>
   /// Raised once the number of finished queued loads equals the queue size; _toBeLoadedResource is
   /// only cleared after the flush loop, so its count stays the full queue size while loading.
   /// </summary>
   public static event ResourceHandler3 FinishEmptyLoadingQueueHandler;

   //로컬에서 Load 요청 들어온 후 로딩 완료된 리소스
   private Dictionary<string, ResourceInfo> _loadedResource = new Dictionary<string, ResourceInfo>();

   //로컬에서 Load 요청 들어온 후 로딩 완료 되지 않은 리소스
   private Dictionary<string, ToBeLoadedResourceInfo> _toBeLoadedResource = new Dictionary<string, ToBeLoadedResourceInfo>();

   //Load요청이 들어왔고 로딩 완료 되지 않은 리소스. 유니티 Handler
   private MultiDictionary<string, ResourceHandlerInfo> _finishLoadingHandler = new MultiDictionary<string, ResourceHandlerInfo>();

   //웹서버에서 받아온 AssetBundle Full List
   private JSONNode _jFullList;
    private SimpleJSON.JSONArray tutorialResources = new SimpleJSON.JSONArray();

   //현재 로딩 완료된 리소스 수
   private int _loadedResourceCountFromQueue = 0;
    
    /// <summary>
    /// Read only in Awake, so only the value present when the singleton awakes counts, and it
    /// matters only inside the editor.
    /// </summary>
    [HideInInspector]
    public bool ForceLoadFromAssetBundle = false;
    /// <summary>
    /// Folder that asset bundle names are appended to; set in Awake and left unset when the
    /// platform is neither the editor nor mobile.
    /// </summary>
    public static string AssetbundlePrePath { get; private set; }
    /// <summary>
    /// When true, loads outside the tutorial list go through asset bundle files instead of
    /// Resources.Load.
    /// </summary>
    public static bool IsAssetBundle { get; private set; }

    /// <summary>
    /// Keeps the manager alive across scene loads so the cache and its reference counts carry over.
    /// </summary>
    protected override bool DontDestroy { get { return true; } }
    protected override void Awake()
    {
        Developer.Log(TFC_LOG.INFO,()=> Network.player.ipAddress);
        base.Awake();

        // Starts out as Resources loading; only the bundle branches below turn it on.
        IsAssetBundle = false;

        if (Application.isEditor)
        {
            if (ForceLoadFromAssetBundle == true)
            {
                // Strips the last path segment from dataPath, e.g. "C:/Game/Assets" becomes
                // "C:/Game/AssetBundle/", so the editor reads bundles from a folder beside the
                // Assets folder.
                AssetbundlePrePath = Application.dataPath;
                int lastIndex = AssetbundlePrePath.LastIndexOf('/');

                AssetbundlePrePath = AssetbundlePrePath.Substring(0, lastIndex) + "/AssetBundle/";
                IsAssetBundle = true;
            }
            else
            {
                // Editor without forced bundles: IsAssetBundle stays false, so PrivateLoad always
                // uses Resources.Load.
                AssetbundlePrePath = Application.dataPath + '/';
            }
        }
        else if (Application.isMobilePlatform)
        {
            // On devices, bundle files are read from Application.persistentDataPath.
            AssetbundlePrePath = Application.persistentDataPath + '/';
            IsAssetBundle = true;
        }
        else
        {
            Debug.LogError("유효하지않은 Platform입니다.");
        }
        
        Developer.Log(TFC_LOG.INFO,()=> "AssetbundlePrePath : " + AssetbundlePrePath);
    }

    /// <summary>
    /// UnloadAll with its default RESOURCE_GROUP.NONE releases every cached asset except USE_ALWAYS
    /// ones and names still queued.
    /// </summary>
    protected override void OnDestroy()
    {
        UnloadAll();
        base.OnDestroy();
    }

    /// <summary>
    /// Must be called before GetFileNameByAssetName, which reads the "FileList" entry of this node.
    /// </summary>
    public void OnFinishGettingFullList(JSONNode jFullList)
    {
        _jFullList = jFullList;
    }

    // 로딩이 완료된 Resource를 가져옴
    public Object Get(string assetName, bool logIfNull = true, bool cache = false)
    {
        // Keys in every dictionary here are lowercase, so "UI/Icon" and "ui/icon" hit the same
        // entry. Get itself does not change the reference count; only the cache path through Load
        // does, and that also registers a handler.
        assetName = assetName.ToLower();   

        if (_loadedResource.ContainsKey(assetName))
        {   
            return _loadedResource[assetName].Resource;
        }
        else
        {
            if (cache) // 로딩되지 않은 Resource는 불러와서 보관
            {
                return Load(assetName);
            }
            if (logIfNull)
            {
                Developer.Warning(TFC_LOG.RESOURCE, () => "Get failed : " + assetName);
            }
            return null;
        }
    }

    /// <summary>
    /// Drops one reference; when the count reaches zero or below, the asset is released by the
    /// route it was loaded through and its entry removed, so a later Load reads it again. Returns
    /// false when the name is not cached.
    /// </summary>
    public bool Unload(string assetName, bool unloadImmediately = false)
    {
        assetName = assetName.ToLower();

        if (_loadedResource.ContainsKey(assetName) == false)
        {
            Developer.Warning(TFC_LOG.INFO, () => "Can not find the key in _loadedResource. : " + assetName);
            return false;
        }

        if (_loadedResource.ContainsKey(assetName))
        {
            _loadedResource[assetName].ReferenceCount--;

            // Runs after the bookkeeping below and is also handed to
            // Util.DelayedUnloadAssetBundle; it only does work when unloadImmediately is true,
            // forcing Resources.UnloadUnusedAssets and a garbage collection.
            Action unloadImmediatelyAction = delegate ()
            {
                if (unloadImmediately == true)
                {
                    Resources.UnloadUnusedAssets();
                    System.GC.Collect();
                }
            };
            
            // An asset loaded twice needs two Unload calls before it is released.
            if (_loadedResource[assetName].ReferenceCount <= 0)
            {
                if (_loadedResource[assetName].Resource != null)
                {
                    // In tutorial mode, tutorial-listed assets were loaded with Resources.Load
                    // even when bundles are in use, so this branch repeats PrivateLoad's test to
                    // choose the matching release call.
                    if (GlobalVariable.EnableTutorialBeforeFullPatch == true)
                    {
                        if(IsAssetBundle == true && TableUtils.Tables.TutorialResourceInfo.Containskey(assetName) == false)
                        {
                            // The true argument allows destroying the asset object itself, not
                            // only a scene instance of it.
                            DestroyImmediate(_loadedResource[assetName].Resource, true);

                            if (_loadedResource[assetName].AssetBundle_ != null)
                            {
                                Util.DelayedUnloadAssetBundle(_loadedResource[assetName].AssetBundle_, false, unloadImmediatelyAction);
                            }
                        }
                        else
                        {
                            // Resources.UnloadAsset cannot take a GameObject, so prefabs loaded
                            // from Resources are left for Resources.UnloadUnusedAssets.
                            if(_loadedResource[assetName].Resource as GameObject == null)
                            {
                                Resources.UnloadAsset(_loadedResource[assetName].Resource);
                            }
                            else
                            {

                            }
                        }
                    }
                    else
                    {
                        if (IsAssetBundle == true)
                        {
                            DestroyImmediate(_loadedResource[assetName].Resource, true);

                            if (_loadedResource[assetName].AssetBundle_ != null)
                            {
                                Util.DelayedUnloadAssetBundle(_loadedResource[assetName].AssetBundle_, false, unloadImmediatelyAction);
                            }
                        }
                        else
                        {
                            if (_loadedResource[assetName].Resource as GameObject == null)
                            {
                                Resources.UnloadAsset(_loadedResource[assetName].Resource);
                            }
                            else
                            {

                            }
                        }
                    }                    
                }
                // Removed even when Resource is null, so the name can be loaded afresh.
                _loadedResource.Remove(assetName);
            }

            // Called on the successful path whether or not the asset was released at this call.
            unloadImmediatelyAction.Invoke();

            return true;
        }
        else
        {
            Debug.LogError("Unload failed. There is no loaded asset : " + assetName);
            return false;
        }
    }

    /// <summary>
    /// Maps an asset name to its bundle file name and checks it against the downloaded list, e.g.
    /// "ui/icon" becomes "resources/ui^icon.unity3d" while a name ending in "scene" goes under
    /// "scene/"; slashes become ^ so the file sits directly in one folder. Returns string.Empty
    /// when the list lacks that file.
    /// </summary>
    private string GetFileNameByAssetName(string assetName)
    {
        string fileName;
        
        if (assetName.EndsWith("scene") == true)
        {
            fileName = "scene/" + assetName.Replace("/", "^") + ".unity3d";
        }
        else
        {
            fileName = "resources/" + assetName.Replace("/", "^") + ".unity3d";
        }

        if (_jFullList["FileList"].ContainsKey(fileName) == true)
        {
            return fileName;
        }

        return string.Empty;
    }

    /// <summary>
    /// Queues a name for FlushLoadingQueue without loading it. A repeated name keeps its first
    /// group and only chains the extra CompleteAction, so every chained action runs when the single
    /// load finishes. Always returns true.
    /// </summary>
    public bool AddLoadingQueue(string assetName, MyEnum.RESOURCE_GROUP resourceGroup = MyEnum.RESOURCE_GROUP.USE_INSTANT, Action CompleteAction = null)
    {
        assetName = assetName.ToLower();
        if (_toBeLoadedResource.ContainsKey(assetName) == false)
        {
            _toBeLoadedResource.Add(assetName, new ToBeLoadedResourceInfo(assetName, typeof(Object), resourceGroup,CompleteAction));
        }
        else
        {
            _toBeLoadedResource[assetName].CompleteAction += CompleteAction;
        }
        
        return true;
    }
    
    public int GetLoadingQueueLength()
    {
        return _toBeLoadedResource.Count;
    }

    /// <summary>
    /// True when nothing is queued, which also holds right after FlushLoadingQueue clears the
    /// queue.
    /// </summary>
    public bool IsCompleted()
    {
        return _toBeLoadedResource.Count == 0;
    }
    
    /// <summary>
    /// Coroutine, to be run with StartCoroutine. Loads every queued name in one pass and yields a
    /// frame whenever more than 800 ms have passed since the last yield, spreading a long queue
    /// across frames instead of stalling one.
    /// </summary>
    public IEnumerator FlushLoadingQueue()
    {
        Debug.Log("ToBeLoadedResource Count : " + _toBeLoadedResource.Count);
        
        // Reset so the progress reported by LoadCompleted starts from zero for this flush.
        _loadedResourceCountFromQueue = 0;
        
        DateTime prev = DateTime.Now;
        foreach (string assetName in _toBeLoadedResource.Keys)
        {
            DateTime startLoadTime = DateTime.Now;
            // fromQueue true makes LoadCompleted count this load toward queue progress and the
            // empty-queue event. This path registers no Image handler, so sprites reach an Image
            // only if LoadSprite registered one for the same name.
            PrivateLoad(assetName, _toBeLoadedResource[assetName].SystemTypeInstance, _toBeLoadedResource[assetName].ResourceGroup, true, _toBeLoadedResource[assetName].CompleteAction);
            DateTime endLoadTime = DateTime.Now;

            if ((endLoadTime - prev).TotalMilliseconds > 800)
            {
                prev = endLoadTime;
                yield return null;
            }
        }

        // Cleared only after the loop, since LoadCompleted compares the finished count with this
        // dictionary's size.
        _toBeLoadedResource.Clear();

        yield return null;
    }

    /// <summary>
    /// Registers the Image before loading so LoadCompleted can assign the sprite as soon as it
    /// exists, including when it is already cached. Adds a reference just like Load.
    /// </summary>
    public Sprite LoadSprite(string assetName, UnityEngine.UI.Image imageTarget = null, MyEnum.RESOURCE_GROUP resourceGroup = MyEnum.RESOURCE_GROUP.USE_INSTANT)
    {
        AddFinishLoadingResourceHandler(assetName, resourceGroup, imageTarget);
        return PrivateLoad(assetName, typeof(Sprite), resourceGroup) as Sprite;
    }

    /// <summary>
    /// Each call adds one reference to the cached asset, which one Unload call later takes back.
    /// </summary>
    public Object Load(string assetName, MyEnum.RESOURCE_GROUP resourceGroup = MyEnum.RESOURCE_GROUP.USE_INSTANT)
    {
        AddFinishLoadingResourceHandler(assetName, resourceGroup);
        return PrivateLoad(assetName, typeof(Object), resourceGroup);
    }

    public void SaveTutorialResources()
    {
        Developer.Log(TFC_LOG.RESOURCE,()=>tutorialResources.ToString());
    }

    /// <summary>
    /// Central load path. A cached asset just gains a reference and still goes through
    /// LoadCompleted and CompleteAction, so callers get the same callbacks either way. Otherwise
    /// bundles are used when IsAssetBundle is set, except for tutorial-listed assets in tutorial
    /// mode, which come from Resources.
    /// </summary>
    private Object PrivateLoad(string assetName, Type systemTypeInstance, MyEnum.RESOURCE_GROUP resourceGroup = MyEnum.RESOURCE_GROUP.USE_INSTANT, bool fromQueue = false, Action CompleteAction = null)
    {
        assetName = assetName.ToLower();

        if (_loadedResource.ContainsKey(assetName))
        {
            _loadedResource[assetName].ReferenceCount++;

            LoadCompleted(assetName, _loadedResource[assetName].Resource, fromQueue);

            if (CompleteAction != null)
            {
                CompleteAction();
            }

            return _loadedResource[assetName].Resource;
        }
        else
        {
            if (GlobalVariable.EnableTutorialBeforeFullPatch == true)
            {
                if(IsAssetBundle == true && TableUtils.Tables.TutorialResourceInfo.Containskey(assetName) == false)
                {
                    return PrivateLoadAssetBundle(assetName, systemTypeInstance, resourceGroup, fromQueue, CompleteAction);

                }
                else
                {
                    return PrivateLoadResource(assetName, systemTypeInstance, resourceGroup, fromQueue, CompleteAction);
                }             
            }
            else
            {
                if (IsAssetBundle == true)
                {
                    return PrivateLoadAssetBundle(assetName, systemTypeInstance, resourceGroup, fromQueue, CompleteAction);
                }
                else
                {
                    return PrivateLoadResource(assetName, systemTypeInstance, resourceGroup, fromQueue, CompleteAction);
                }
            }
        }
    }

    private Object PrivateLoadResource(string assetName, Type systemTypeInstance, MyEnum.RESOURCE_GROUP resourceGroup, bool fromQueue, Action completeAction)
    {
        Object resource = Resources.Load(assetName, systemTypeInstance);
        if (resource != null)
        {
            // A new entry starts with reference count 1; a failed load is not cached, so a later
            // call tries again.
            _loadedResource.Add(assetName, new ResourceInfo(assetName, resource, 1, resourceGroup));
            LoadCompleted(assetName, resource, fromQueue);
        }
        else
        {
            // Names containing "heroes" or "audios" may be missing without a warning;
            // LoadCompleted still runs so progress keeps moving.
            if (!assetName.Contains("heroes") && !assetName.Contains("audios"))
            {
                Developer.Warning(TFC_LOG.RESOURCE, () => "Failed to find the resource : " + assetName);
            }
            LoadCompleted(assetName, null, fromQueue);
        }

        if (completeAction != null)
        {
            completeAction();
        }

        return resource;
    }

    /// <summary>
    /// Reads the bundle file at AssetbundlePrePath plus the asset name as given, with no mapping
    /// through GetFileNameByAssetName. A missing or unreadable file is reported to LoadCompleted as
    /// a null load and null is returned.
    /// </summary>
    private Object PrivateLoadAssetBundle(string assetName, Type systemTypeInstance, MyEnum.RESOURCE_GROUP resourceGroup, bool fromQueue, Action completeAction)
    {
        if (File.Exists(AssetbundlePrePath + assetName) == false)
        {
            if (!assetName.Contains("heroes") && !assetName.Contains("audios"))
            {
                Debug.LogError("Fail to find asset bundle file : " + assetName);
            }

            LoadCompleted(assetName, null, fromQueue);

            if (completeAction != null)
            {
                completeAction();
            }
            return null;
        }

        AssetBundle assetBundle = AssetBundle.LoadFromFile(AssetbundlePrePath + assetName);
        if (assetBundle == null)
        {
            Debug.LogError("Failed to load asset bundle file 1 : " + AssetbundlePrePath + assetName + ", " + assetName);
            Debug.LogError("Failed to load asset bundle file 2 : " + Path.Combine(Application.persistentDataPath, assetName));
            LoadCompleted(assetName, null, fromQueue);

            if (completeAction != null)
            {
                completeAction();
            }
            return null;
        }

        // Only the first asset of the requested type is cached and returned; the bundle is kept in
        // the entry so Unload and UnloadAll can release it.
        Object[] resource = assetBundle.LoadAllAssets(systemTypeInstance);
        _loadedResource.Add(assetName, new ResourceInfo(assetName, resource[0], 1, resourceGroup, assetBundle));
        LoadCompleted(assetName, resource[0], fromQueue);

        if (completeAction != null)
        {
            completeAction();
        }

        return resource[0];        
    }

    /// <summary>
    /// Finishes every load attempt. On success it gives a Sprite to each waiting Image; the name's
    /// handlers are removed whether or not the load succeeded, so a failed LoadSprite leaves its
    /// Image unchanged.
    /// </summary>
    private void LoadCompleted(string assetName, Object obj, bool fromQueue)
    {
        if (obj != null)
        {
            var handlers = _finishLoadingHandler[assetName];

            foreach (var handlerInfo in handlers)
            {
                if (handlerInfo.ImageTarget != null && obj is Sprite)
                {
                    handlerInfo.ImageTarget.sprite = (Sprite)obj;
                }
            }

            
        }
        
        _finishLoadingHandler.Remove(assetName);
        
        if (fromQueue == true)
        {
            _loadedResourceCountFromQueue += 1;
        }

        // Outside the queue, progress is reported as 1 of 1.
        if (FinishLoadingOneResourceHandler != null)
        {
            if (fromQueue == true)
                FinishLoadingOneResourceHandler(assetName, _loadedResourceCountFromQueue, _toBeLoadedResource.Count);
            else
                FinishLoadingOneResourceHandler(assetName, 1, 1);            
        }

        // Example: with 4 queued names the event fires on the call that brings the counter to 4;
        // direct loads during a flush pass fromQueue false and do not move the counter.
        if (fromQueue == true &&
            _loadedResourceCountFromQueue == _toBeLoadedResource.Count && 
           FinishEmptyLoadingQueueHandler != null)
        {
            FinishEmptyLoadingQueueHandler();
        }
    }

    /// <summary>
    /// All handlers for a name stay until that name's LoadCompleted runs.
    /// </summary>
    private void AddFinishLoadingResourceHandler(string assetName, MyEnum.RESOURCE_GROUP resourceGroup, UnityEngine.UI.Image imageTarget = null)
    {
        assetName = assetName.ToLower();
        _finishLoadingHandler.Add(assetName, new ResourceHandlerInfo(resourceGroup, imageTarget));
    }

    /// <summary>
    /// Releases every cached asset of the given group, or of every group when NONE is passed, but
    /// never USE_ALWAYS assets or names still waiting in the loading queue. Reference counts are
    /// ignored here.
    /// </summary>
    public void UnloadAll(MyEnum.RESOURCE_GROUP resourceGroup = MyEnum.RESOURCE_GROUP.NONE)
    {
        foreach (var value in _loadedResource.Values)
        {
            if ((value.ResourceGroup == resourceGroup || resourceGroup == MyEnum.RESOURCE_GROUP.NONE) &&
                value.ResourceGroup != MyEnum.RESOURCE_GROUP.USE_ALWAYS &&
                _toBeLoadedResource.ContainsKey(value.AssetName) == false)
            {
                // For bundle-loaded assets the bundle is unloaded together with its loaded
                // objects, and the cached asset object is destroyed as well.
                if (value.AssetBundle_ != null)
                {
                    //애셋 번들을 갖고 있는 리소스 해제
                    value.AssetBundle_.Unload(true);
                    value.AssetBundle_ = null;

                    if (value.Resource != null)
                    {
                        DestroyImmediate(value.Resource, true);
                    }                    
                }                
                else if (null == value.Resource as GameObject)
                {
                    //애셋 번들을 사용하지 않는 리소스 해제
                    Resources.UnloadAsset(value.Resource);
                }
                
                // Cleared here, but the entry stays until the second pass below, because removing
                // from _loadedResource while enumerating its Values would throw.
                value.Resource = null;
            }
        }

        Resources.UnloadUnusedAssets();
        GC.Collect();

        // Same test as the first loop, applied after release so the released entries leave the
        // cache.
        var loadedResourcesForRemove = 
            _loadedResource.Where(i => (i.Value.ResourceGroup == resourceGroup || resourceGroup == MyEnum.RESOURCE_GROUP.NONE) &&
                                      i.Value.ResourceGroup != MyEnum.RESOURCE_GROUP.USE_ALWAYS &&
                                       _toBeLoadedResource.ContainsKey(i.Value.AssetName) == false).ToDictionary(i => i.Key, i => i.Value);

        foreach (var loadedResource in loadedResourcesForRemove)
        {
            _loadedResource.Remove(loadedResource.Key);
        }

        List<string> keysForZeroCount = new List<string>();
        // Pending handlers of the same groups are dropped too, and a name left with no handlers is
        // removed afterwards rather than during the loop over Keys.
        foreach (var key in _finishLoadingHandler.Keys)
        {
            _finishLoadingHandler[key].RemoveAll(item =>   (item.ResourceGroup == resourceGroup || resourceGroup == MyEnum.RESOURCE_GROUP.NONE) &&
                                                           item.ResourceGroup != MyEnum.RESOURCE_GROUP.USE_ALWAYS);
            if (_finishLoadingHandler[key].Count == 0)
            {
                keysForZeroCount.Add(key);
            }
        }

        foreach (var key in keysForZeroCount)
        {
            _finishLoadingHandler.Remove(key);
        }
    }

    /// <summary>
    /// Removes one reference from each cached asset whose object is of type T; keys are gathered
    /// first because Unload can remove entries from _loadedResource. An asset holding more than one
    /// reference stays cached.
    /// </summary>
    public void UnloadAll<T>() where T : Object
    {
        List<string> keysToBeRemoved = new List<string>();

        foreach (string key in _loadedResource.Keys)
        {
            if (_loadedResource[key].Resource is T)
            {
                keysToBeRemoved.Add(key);
            }
        }

        foreach (string key in keysToBeRemoved)
        {
            Unload(key);
        }

        keysToBeRemoved = null;
    }
    
    // 자바스크립트 파일
    public static string GetJavaScriptFilePath(string name)
    {
        return "JavaScript/" + name;
    }

    // 출석보상 이미지
    public static string GetAttendanceShopImagePath(string image)
    {
        return "MyUIs/AttendanceShop/" + image;
    }

    // 런타임에 생성되는 이미지, (차원문의 지역별 배경 이미지들이 들어감. Rpc로 네트워크를 통해 체크하는 것이기 때문에 런타임 이미지로 분류됨)
    public static string GetRuntimeImagePath(string image)
    {
        return "MyUIs/RuntimeImages/" + image;
    }

    //정적놀이터 이벤트 아이콘 이미지
    public static string GetCommonJobEventIconPath(string image)
    {
        return "MyUIs/JobEventIcons/" + image;
    }
    
    // 배경 이미지
    public static string GetBackImagePath(string image)
    {
        return "MyUIs/Back/" + image;
    }

    // 토벌전 팁 아이콘 이미지
    public static string GetDefeatTipIconPath(string iconName)
    {
        return "MyUIs/DefeatTipIcons/" + iconName;
    }

    // 카드 이미지
    public static string GetCardImagePath(string image)
    {
        // The name gets a "card_hero_" prefix, e.g. "knight" gives
        // "MyUIs/CardImage/card_hero_knight".
        return "MyUIs/CardImage/card_hero_" + image;
    }

    // 경험치책 이미지
    public static string GetExpBookImagePath(int level)
    {
        // Level 3 gives "PreLoadLobby/ExpBook/ExpBook_Level3"; the overload below returns only the
        // folder with a trailing slash.
        return "PreLoadLobby/ExpBook/ExpBook_Level" + level;
    }

    public static string GetExpBookImagePath()
    {
        return "PreLoadLobby/ExpBook/";
    }

    // 골드더미
    public static string GetGoldDummyImagePath()
    {
        return "PreLoadLobby/GoldDummy/";
    }

    // 정화석
    public static string GetClearTicketImagePath()
    {
        return "PreLoadLobby/ClearTicket/";
    }

    // 레어뽑기
    public static string GetSummonTicketImagePath()
    {
        return "PreLoadLobby/SummonTicket/";
    }

    // 차원문 입장권
    public static string GetEntranceTicketImagePath()
    {
        return "PreLoadLobby/EntranceTicket/";
    }

    // 수호탑 입장 이용권
    public static string GetRampartTicketImagePath()
    {
        return "PreLoadLobby/RampartTicket/";
    }

    // 투기장 등급 이미지
    public static string GetArenaGradeImagePath(string image)
    {
        return "MyUIs/ArenaGrade/" + image;
    }

    // 아이콘
    public static string GetIconImagePath(string image)
    {
        // Also the base for the currency icons built by GetCurrencyIconPath.
        return "PreLoadLobby/Icon/" + image;
    }

    // 전투맵
    public static string GetJungleMapImagePath(string image)
    {
        return "MyUIs/JungleMaps/" + image;
    }

    // 일일 퀘스트
    public static string GetQuestImagePath()
    {
        return "MyUIs/Quest/";
    }

    // 상점 아이콘
    public static string GetShopImagePath()
    {
        return "MyUIs/ShopIcons/";
    }

    // 패키지 상점 아이콘
    public static string GetCashPackageShopImagePath()
    {
        return "MyUIs/CashPackageShopIcons/";
    }

    // 패키지 상점 배경이미지
    public static string GetCashPackageShopBackgroundImagePath()
    {
        return "MyUIs/CashPackageShopBackgrounds/";
    }

    // 소환사 차원 이벤트
    public static string GetSummonTempleEventImagePath()
    {
        return "MyUIs/SummonTempleEventImages/";
    }

    // 길드마크 이미지
    public static string GetGuildMarkImagePath()
    {
        return "MyUIs/GuildMarks/";
    }

    // 룬 이미지
    public static string GetRuneImagePath()
    {
        return "MyUIs/RuneIcons/";
    }

    // 휘장 이미지
    public static string GetEquipmentSealImagePath()
    {
        return "MyUIs/SealIcons/";
    }

    // 캐시아이템 이미지
    public static string GetCashItemImagePath(string image)
    {
        return "MyUIs/cashitem/" + image;
    }

    // 소환사차원 그룹 이미지
    public static string GetSummonTempleGroupImagePath(string image)
    {
        return "MyUIs/SummonTempleGroupImages/" + image;
    }
    
    // 쌍둥이 보상 이미지
    public static string GetTwinBonusImagePath(string image)
    {
        return "MyUIs/TwinBonus/" + image;
    }

    // 렌더 텍스쳐가 들어있는 경로
    public static string GetRenderTexturePath(string textureName)
    {
        return "MyTextures/" + textureName;
    }

    // 스카이박스 경로
    public static string GetSkyboxPath(string skyboxName)
    {
        return "Skyboxes/" + skyboxName;
    }

    // 정적놀이터 이벤트 프리팹
    public static string GetCommonJobEventPrefabPath(string prefabName)
    {
        return "MyPrefabs/JobEvents/" + prefabName;
    }

    // 미션 이벤트 아이콘 이미지
    public static string GetMissionEventIconPath(string image)
    {
        return "MyUIs/MissionEventIcons/" + image;
    }

    // 미션 이벤트 프리팹
    public static string GetMissionEventPrefabPath(string prefabName)
    {
        return "MyPrefabs/MissionEvents/" + prefabName;
    }

    // 길드전 이미지 경로
    public static string GetGuildWarImagePath(string image)
    {
        return "MyUIs/GuildWar/" + image;
    }

    // 일반전 이미지 경로
    public static string GetEpisodeImagePath(string image)
    {
        return "MyUIs/Episode/" + image;
    }

    // 이벤트 상점 이미지 경로
    public static string GetEventShopImagePath(string image)
    {
        return "MyUIs/EventShop/" + image;
    }

    // 진급 별 경로
    public static string GetEvolveGradePath(int evolveGrade)
    {
        // evolveGrade 3 gives "MyUIs/EvolveGrade/istar3".
        return $"MyUIs/EvolveGrade/istar{evolveGrade}";
    }

    // 파티클이 들어있는 최상위 폴더
    public static string GetParticleParentFolder()
    {
        return "MyPrefabs/Particles";
    }

    // 파티클 경로
    public static string GetParticlePath(string particle)
    {
        // Builds on GetParticleParentFolder, e.g. "spark" gives "MyPrefabs/Particles/FX/spark".
        return GetParticleParentFolder() + "/FX/" + particle;
    }
 
    // 런타임에 사용되는 파티클 경로
    public static string GetRuntimeParticlePath(string particle)
    {
        return string.Format("MyPrefabs/RuntimeParticles/{0}", particle);
    }

    // 에디터 패키지 경로
    public static string GetPackageResourcePath_ForEditor(string name)
    {
        // Full project path starting at Assets/, unlike the Resources-relative paths of the other
        // helpers.
        return string.Format("Assets/PackageResources/Resources/{0}", name);
    }

    // 템플릿 클라이언트 빌드 정보(인증 서버)
    public static string GetTempleteAuthHostInfoPath_ForEditor(ConstVar.AUTHHOST authHost)
    {
        // The enum value is formatted by its name into the file name.
        return string.Format("Assets/TempleteBuildInfo/AuthHost_{0}.txt", authHost);
    }

    // 템플릿 클라이언트 빌드 정보(마켓)
    public static string GetTempleteStoreInfoPath_ForEditor(ConstVar.STORE store)
    {
        return string.Format("Assets/TempleteBuildInfo/Store_{0}.txt", store);
    }

    // 머테리얼 체인지 경로
    public static string GetChangeMaterialPath(string material)
    {
        return string.Format("MyPrefabs/ChangeMaterial/{0}", material);
    }

    // 에셋그룹 경로
    public static string GetAssetGroupPath(string tableName, string index)
    {
        // Both parts are lowercased, e.g. ("HeroInfo", "A1") gives
        // "assetgroup/heroinfo_a1_assetgroup", matching the lowercase keys the loaders use.
        return string.Format("assetgroup/{0}_{1}_assetgroup", tableName.ToLower(), index.ToLower());
    }

    // 팝업 경로
    public static string GetPopupPath(string popupName)
    {
        return "MyPrefabs/PopupPanels/" + popupName;
    }

    // 영웅 모델의 오브젝트 경로
    public static string GetHeroModelObject(string heroModelIndex)
    {
        // The folder already ends in a slash, so this yields "MyPrefabs/<ModelPath>/Object".
        return GetHeroModelFolder_ByHeroModelIndex(heroModelIndex) + "Object";
    }

    // 영웅 모델의 폴더 경로
    public static string GetHeroModelFolder_ByHeroDirectionIndex(string heroDirectionIndex)
    {
        // Two table lookups: the direction index gives a HeroModelIndex in the HeroDirectionInfo
        // table, and GetHeroModelFolder_ByHeroModelIndex turns that into the ModelPath folder.
        JSONNode jHeroDirectionInfo = JSONManager.GetSJObject("HeroDirectionInfo", true)[heroDirectionIndex];
        string heroModelIndex = jHeroDirectionInfo["HeroModelIndex"].Value;

        return GetHeroModelFolder_ByHeroModelIndex(heroModelIndex);
    }

    public static string GetHeroModelFolder_ByHeroModelIndex(string heroModelIndex)
    {
        JSONNode jHeroModelInfo = JSONManager.GetSJObject("HeroModelInfo", true)[heroModelIndex];
        string modelPath = jHeroModelInfo["ModelPath"].Value;

        return string.Format("MyPrefabs/{0}/", modelPath); // 뒤에 슬러시(/) 추가 필수!!
    }
    
    // 용병 티칭 초상화 경로
    public static string GetHeroTalkPortraitPath(string talkPortrait)
    {
        return string.Format("MyUIs/TalkPortrait/{0}", talkPortrait);
    }
    
    // 가이드 프리팹 경로
    public static string GetGuidePrefabPath(MyEnum.GuidePrefabType guidePrefabType)
    {
        // The enum name goes in the middle, so a value named X gives
        // "MyPrefabs/Guide/GuideXPanel".
        return string.Format("MyPrefabs/Guide/Guide{0}Panel", guidePrefabType);
    }
    
    // 위치 표시기 경로
    public static string GetLocationSignFocusPrefabPath(string name)
    {
        return string.Format("MyPrefabs/LocationSignFocus/{0}", name);
    }

    // 부활 경로 (화살표, 한자, 문양, 이미지)
    public static string GetRebornPath(string name)
    {
        return string.Format("MyUIs/Reborn/{0}", name);
    }

    // 재화 아이콘 경로 
    public static string GetCurrencyIconPath(string currency)
    {
        // Matching ignores case through ToLower, e.g. "Gold" gives "PreLoadLobby/Icon/igold"; each
        // icon name is the lowercase currency name with an "i" prefix. An unknown currency logs a
        // warning and yields string.Empty.
        switch (currency.ToLower())
        {
            case "exp":             return ResourceManager.GetIconImagePath("iexp");
            case "stamina":         return ResourceManager.GetIconImagePath("istamina");
            case "gold":            return ResourceManager.GetIconImagePath("igold");
            case "magicgem":        return ResourceManager.GetIconImagePath("imagicgem");
            case "arenatoken":      return ResourceManager.GetIconImagePath("iarenatoken");
            case "arenastamina":    return ResourceManager.GetIconImagePath("iarenastamina");
            case "magictowertoken": return ResourceManager.GetIconImagePath("imagictowertoken");
            case "guildtoken":      return ResourceManager.GetIconImagePath("iguildtoken");
            case "guildpoint":      return ResourceManager.GetIconImagePath("iguildpoint");
            case "friendtoken":     return ResourceManager.GetIconImagePath("ifriendtoken");
            case "skirmishtoken":   return ResourceManager.GetIconImagePath("iskirmishtoken");
            case "castletoken":     return ResourceManager.GetIconImagePath("icastletoken");
            case "castlestamina":   return ResourceManager.GetIconImagePath("icastlestamina");
            case "cash":            return ResourceManager.GetIconImagePath("icash");
            case "reborngem":       return ResourceManager.GetIconImagePath("ireborngem");
            case "raidtoken":       return ResourceManager.GetIconImagePath("iraidtoken");
            case "raidstamina":     return ResourceManager.GetIconImagePath("iraidstamina");
            case "ancientgem":      return ResourceManager.GetIconImagePath("iancientgem");
            case "eventtoken":      return ResourceManager.GetIconImagePath("ieventtoken");
            default: Developer.Warning(TFC_LOG.INFO, () => "Invalid CurrencyType : " + currency); break;
        }

        return string.Empty;
    }
}
