using UnityEngine;

public class BattleCamera : MonoBehaviourSingleton<BattleCamera>
{
    public Camera mainCamera;

    public Quaternion Rotation { get { return mainCamera.transform.rotation; } }
    public Vector3 Position { get { return mainCamera.transform.position; } }
}
