/*
 * Shows a list of hero models through a named render-texture camera over a background sprite. Show
 * skips work when the same list is already on an active camera; otherwise it clears the previous
 * state and starts a coroutine that loads each hero's clips and model across frames, then spaces
 * them along x and plays victory followed by wait. Hide stops that coroutine, destroys the models,
 * releases assets through Unload and hides the camera, and it also runs whenever the component is
 * disabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class GuildWarSpotRenderTexturePanel : MonoBehaviour
{
    public delegate void HeroRenderTexturePanelHandler();
    public string CameraName; // 照相機名稱
    public RawImage TargetTexture;
    public Image BgImage;

    /// <summary>
    /// Holds the list last handed to the coroutine; Show compares against it to skip reloading, and
    /// Hide empties it so the next Show always reloads.
    /// </summary>
    private List<string> _listHeroIndex = new List<string>();
    /// <summary>
    /// Filled in the same order as _listHeroIndex, so the layout loop pairs each model with its
    /// model path by index.
    /// </summary>
    private List<GameObject> _listLoadedModel = new List<GameObject>();
    public static readonly float ROTATE_SPEED = 0.5f;

    /// <summary>
    /// These two lists record what has actually been loaded, so Unload releases only that, even
    /// when loading was stopped partway.
    /// </summary>
    private List<string> _loadedHeroIndices = new List<string>();
    private List<string> _loadedAnimationAssetNames = new List<string>();

    public void Start()
    {
    }

    private void OnDisable()
    {
        Hide();
    }

    public void Show(List<string> listHeroIndex, string bgSpriteName, float rotateY = 0, int renderTextureBackgroundImageIndex = 0)
    {
        // Stored before the early return, so a skipped Show still sets the name a later load will
        // read.
        _bgSpriteName = bgSpriteName;

        if (_listHeroIndex.SequenceEqual(listHeroIndex) && MonoBehaviourSingleton<RenderTextureManager>.Instance.IsActiveCamera(CameraName))
        {
            return;
        }

        Hide();

        object[] parms = new object[] { listHeroIndex, rotateY, renderTextureBackgroundImageIndex };

        // The coroutine is only started on an active object, so Show on an inactive panel just
        // clears the old state.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine("LoadHeroModel", parms);
        }
    }

    private string _bgSpriteName; // 這次載入的背景圖片

    public void Hide()
    {
        _listHeroIndex.Clear();

        // Stopping by name matches the string-based StartCoroutine; models created before the stop
        // are already in _listLoadedModel and are destroyed by the loop below.
        StopCoroutine("LoadHeroModel");

        // 刪除model
        foreach (GameObject go in _listLoadedModel)
        {
            if (go != null)
            {
                DestroyObject(go);
            }
        }
        _listLoadedModel.Clear();

        Unload();

        // Hide also runs from OnDisable, so the manager is checked before use.
        if (MonoBehaviourSingleton<RenderTextureManager>.Instance != null)
        {
            MonoBehaviourSingleton<RenderTextureManager>.Instance.Hide(CameraName);
        }
    }

    private void Unload()
    {
        // Assets are released only when this global flag is set; the lists are cleared either way,
        // so with the flag off this panel stops tracking them.
        if (MonoBehaviourSingleton<GlobalVariable>.Instance.UnloadHeroRenderTextureImmediately)
        {
            _loadedHeroIndices.ForEach(heroIndex =>
            {
                string heroDirectionIndex = HeroData.GetHeroDirectionIndex(heroIndex);
                string heroModelIndex = (string)JSONManager.GetSJObject("HeroDirectionInfo")[heroDirectionIndex]["HeroModelIndex"];
                string modelPath = (string)JSONManager.GetSJObject("HeroModelInfo")[heroModelIndex]["ModelPath"];
                var jChangeModel = JSONManager.GetSJObject("HeroDirectionInfo")[heroDirectionIndex]["ChangeModel"];
                MonoBehaviourSingleton<HeroPoolManager>.Instance.UnloadModel(modelPath, jChangeModel);
            });

            _loadedAnimationAssetNames.ForEach(assetName =>
            {
                MonoBehaviourSingleton<ResourceManager>.Instance.Unload(assetName);
            });
        }

        _loadedHeroIndices.Clear();
        _loadedAnimationAssetNames.Clear();
    }

    private IEnumerator LoadHeroModel(object[] parms)
    {
        // 使用object[]來帶入不定數量的參數
        List<string> listHeroIndex = (List<string>)parms[0];
        float rotateY = (float)parms[1];
        int renderTextureBackgroundImageIndex = (int)parms[2];

        // 這次載入的背景圖片
        string _bgSpritePath = ResourceManager
            .GetGuildWarImagePath(_bgSpriteName);
        // The sprite is loaded into BgImage, and the camera then takes BgImage.sprite as its
        // background.
        Sprite bgSprite = MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite(_bgSpritePath, BgImage, MyEnum.RESOURCE_GROUP.USE_INSTANT);
        TargetTexture.texture = MonoBehaviourSingleton<RenderTextureManager>.Instance.EnableCamera(
                        CameraName,
                        BgImage.sprite,
                        null);

        _listHeroIndex.Clear();
        _listHeroIndex.AddRange(listHeroIndex);

        var listModelPath = new List<string>();
        foreach (string heroIndex in _listHeroIndex)
        {
            string heroDirectionIndex = HeroData.GetHeroDirectionIndex(heroIndex);
            string heroModelIndex = (string)JSONManager.GetSJObject("HeroDirectionInfo")[heroDirectionIndex]["HeroModelIndex"];
            var jChangeModel = JSONManager.GetSJObject("HeroDirectionInfo")[heroDirectionIndex]["ChangeModel"];
            string modelPath = (string)JSONManager.GetSJObject("HeroModelInfo")[heroModelIndex]["ModelPath"];
            listModelPath.Add(modelPath);

            string assetName;
            assetName = string.Format("MyPrefabs/{0}/Animations/{1}",
                modelPath, "victory");
            MonoBehaviourSingleton<ResourceManager>.Instance.Load(assetName, MyEnum.RESOURCE_GROUP.USE_INSTANT);
            _loadedAnimationAssetNames.Add(assetName);

            assetName = string.Format("MyPrefabs/{0}/Animations/{1}",
                modelPath, "wait");
            MonoBehaviourSingleton<ResourceManager>.Instance.Load(assetName, MyEnum.RESOURCE_GROUP.USE_INSTANT);
            _loadedAnimationAssetNames.Add(assetName);

            // Yields one frame after queuing the clip loads and another after each model, so a
            // long hero list is spread over frames.
            yield return null;

            // A model is only recorded after it is created, so Unload never sees a hero whose
            // model was not fetched.
            GameObject go = MonoBehaviourSingleton<HeroPoolManager>.Instance.GetModel(heroDirectionIndex, modelPath, change: jChangeModel);

            //解決因為換模而強調範圍不正確的問題
            HeroEmphasis heroEmphasis = go.AddComponent<HeroEmphasis>();
            heroEmphasis.InitByHeroDirectionIndex(heroDirectionIndex);

            _listLoadedModel.Add(go);
            _loadedHeroIndices.Add(heroIndex);

            yield return null;
        }


        MonoBehaviourSingleton<RenderTextureManager>.Instance.Show(
                    CameraName,
                    _listLoadedModel);

        float gap = 2.8f;
        for (int i = 0; i < listModelPath.Count; ++i)
        {
            string modelPath = listModelPath[i];
            GameObject go = _listLoadedModel[i];
            // Rotate adds rotateY degrees about Y to whatever rotation the model already has.
            go.transform.Rotate(0, rotateY, 0);
            Vector3 v = Vector3.zero;
            // Centres the row on zero: with 3 heroes and gap 2.8, x is 2.8, 0 and -2.8, so the
            // first hero sits on the positive side.
            v.x = gap / 2 * (listModelPath.Count - 1) - i * gap;
            go.transform.localPosition = v;
            go.SetActive(true);

            // 初始化動畫
            Animation ani = go.GetComponentInChildren<Animation>();

            // 只有當還沒載入過時才load
            if (ani.GetClipCount() == 0)
            {
                ani.AddClip(MonoBehaviourSingleton<ResourceManager>.Instance.Get(
                    string.Format("MyPrefabs/{0}/Animations/{1}",
                        modelPath, "victory"), cache: true) as AnimationClip,
                    "victory");
                ani.AddClip(MonoBehaviourSingleton<ResourceManager>.Instance.Get(
                    string.Format("MyPrefabs/{0}/Animations/{1}",
                        modelPath, "wait"), cache: true) as AnimationClip,
                    "wait");
            }

            ani.Play("victory");
            // wait is queued to start when victory ends, blending in over 0.3 seconds.
            ani.CrossFadeQueued("wait", 0.3f);
        }
    }
}
