/*
 * Holds scene fog, ambient, background and skybox settings and pushes them into the global
 * RenderSettings and main camera only when Set is called. The fog state is held both in _fogEnable
 * and in RenderSettings.fog, and the toggles keep the two in step by writing through SetFogActive.
 */
using UnityEngine;

public class SetRenderSettings : MonoBehaviour
{
    public bool _fogEnable;
    public Color _fogColor;
    public float _fogDensity = 0.01f;
    public float _fogStart;
    public float _fogEnd = 300f;
    public Color _ambientLight;
    public Color _backgroundColor;
    public Material _skyBox;

    public void Set()
    {
        // This needs a camera tagged MainCamera, because Camera.main is null otherwise.
        Camera.main.backgroundColor = _backgroundColor;
        RenderSettings.skybox = _skyBox;
        RenderSettings.fog = _fogEnable;
        // With exponential squared fog only the density matters, and the start and end distances
        // have no effect.
        RenderSettings.fogMode = FogMode.ExponentialSquared;        
        RenderSettings.fogColor = _fogColor;
        RenderSettings.fogDensity = _fogDensity;
        RenderSettings.fogStartDistance = _fogStart;
        RenderSettings.fogEndDistance = _fogEnd;
        RenderSettings.ambientLight = _ambientLight;
    }

    public void SetSkybox(Material skybox)
    {
        RenderSettings.skybox = skybox;
    }

    public Material GetSkybox()
    {
        return RenderSettings.skybox;
    }

    /// <summary>
    /// 포그 활성화 토글
    /// </summary>
    public void SetFogActive(bool b)
    {
        _fogEnable = b;
        RenderSettings.fog = _fogEnable;
    }

    /// <summary>
    /// 포그 온온 토글
    /// </summary>
    public void ToggleFog()
    {
        // The toggle reads the stored flag, so it assumes fog was last set through this component.
        if (_fogEnable)
        {
            SetFogActive(false);
        }
        else
        {
            SetFogActive(true);
        }
    }
}
