/*
 * An Image that fills its own sprite at runtime: it builds a resource path from ImageName and asks
 * the ResourceManager singleton to load it. It releases that asset on destroy, and on disable when
 * a global flag allows. Awake loads only when no asset path is recorded yet, while OnEnable loads
 * whenever the sprite is empty. Every hook returns early outside play mode.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    public class RuntimeImage : Image
    {
        public string ImageName;
        public bool IsUsingLocalization;

        /// <summary>
        /// Path passed to the last LoadSprite call, kept so _unload releases that same asset; reset
        /// to empty after unloading.
        /// </summary>
        private string _assetName;

        protected override void Awake()
        {
            base.Awake();

            if (!Application.isPlaying)
                return;

            // Skips the load when ImageName is unset or a path is already recorded.
            if (!string.IsNullOrEmpty(ImageName) && string.IsNullOrEmpty(_assetName))
            {
                _LoadImage();
            }
        }

        private void _LoadImage()
        {
            // Korean, or IsUsingLocalization off, uses the plain name; other languages first try
            // ImageName plus "_" and the language string.
            if (IsUsingLocalization && SystemSetting.SystemLanguage != SystemLanguage.Korean)
            {
                string languageName = ConstVar.SupportSystemLanguages_AsString[SystemSetting.SystemLanguage];
                _assetName = ResourceManager.GetRuntimeImagePath(ImageName + "_" + languageName);
                // A null result is treated as the localized variant being absent, so it falls back
                // to the unsuffixed image and overwrites _assetName.
                if (MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite(
                    _assetName,
                    GetComponent<Image>(),
                    MyEnum.RESOURCE_GROUP.USE_INSTANT) == null)
                {
                    _assetName = ResourceManager.GetRuntimeImagePath(ImageName);
                    MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite(_assetName, GetComponent<Image>(), MyEnum.RESOURCE_GROUP.USE_INSTANT);
                }
            }
            else
            {
                _assetName = ResourceManager.GetRuntimeImagePath(ImageName);
                MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite(_assetName, GetComponent<Image>(), MyEnum.RESOURCE_GROUP.USE_INSTANT);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            if (!Application.isPlaying)
                return;

            // Reloads only when the sprite is empty, such as after a disable-triggered unload.
            if (!string.IsNullOrEmpty(ImageName) && GetComponent<Image>().sprite == null)
                _LoadImage();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (!Application.isPlaying)
                return;

            if (MonoBehaviourSingleton<GlobalVariable>.IsCreated()
                && MonoBehaviourSingleton<GlobalVariable>.Instance.UnloadRuntimeImageWhenDisabled)
            {
                _unload();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (!Application.isPlaying)
                return;

            _unload();
        }

        private void _unload()
        {
            // Acts only while a sprite is set, so a disable followed by destroy releases the asset
            // once.
            if (GetComponent<Image>().sprite != null)
            {
                GetComponent<Image>().sprite = null;

                // The sprite is cleared even when no ResourceManager exists to release the asset.
                if (MonoBehaviourSingleton<ResourceManager>.IsCreated())
                    MonoBehaviourSingleton<ResourceManager>.Instance.Unload(_assetName, false);

                _assetName = string.Empty;
            }
        }
    }
}
