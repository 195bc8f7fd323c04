using System.Collections.Generic;
using UnityEngine;

// 이름별 카메라가 모델을 찍는 텍스처를 돌려준다.
public class RenderTextureManager : MonoBehaviourSingleton<RenderTextureManager>
{
    private const int TextureSize = 512;

    private class RenderCamera
    {
        public Camera Camera;
        public RenderTexture TargetTexture;
    }

    private readonly Dictionary<string, RenderCamera> _cameras = new Dictionary<string, RenderCamera>();

    public bool IsActiveCamera(string cameraName)
    {
        RenderCamera renderCamera;
        return _cameras.TryGetValue(cameraName, out renderCamera) && renderCamera.Camera.gameObject.activeSelf;
    }

    public Texture EnableCamera(string cameraName, Sprite bgSprite, Texture bgTexture)
    {
        RenderCamera renderCamera;
        if (!_cameras.TryGetValue(cameraName, out renderCamera))
        {
            renderCamera = new RenderCamera();
            renderCamera.Camera = new GameObject(cameraName).AddComponent<Camera>();
            renderCamera.Camera.transform.SetParent(transform, false);
            renderCamera.TargetTexture = new RenderTexture(TextureSize, TextureSize, 24) { name = cameraName };
            renderCamera.Camera.targetTexture = renderCamera.TargetTexture;
            _cameras.Add(cameraName, renderCamera);
        }
        renderCamera.Camera.gameObject.SetActive(true);
        return renderCamera.TargetTexture;
    }

    public void Show(string cameraName, List<GameObject> models)
    {
        RenderCamera renderCamera;
        if (!_cameras.TryGetValue(cameraName, out renderCamera))
        {
            return;
        }
        foreach (GameObject model in models)
        {
            model.transform.SetParent(renderCamera.Camera.transform, false);
        }
    }

    public void Hide(string cameraName)
    {
        RenderCamera renderCamera;
        if (_cameras.TryGetValue(cameraName, out renderCamera))
        {
            renderCamera.Camera.gameObject.SetActive(false);
        }
    }
}
