/*
 * Shows or hides four side objects depending on which side of a box the battle camera is on. Start
 * builds four outward-facing planes around the transform and records each object's current active
 * state. Each frame, Update tests the camera position against every plane and calls SetActive only
 * when a result changes. The planes are built from the position at Start and are not rebuilt in
 * Update.
 */
using UnityEngine;

public class ArtObjectList : MonoBehaviour
{
    public GameObject _leftRed;
    public GameObject _rightYellow;
    public GameObject _frontBlue;
    public GameObject _backGreen;

    public Vector3 _size = Vector3.one;

    /// <summary>
    /// Index 0 is left, 1 right, 2 front and 3 back, matching the four object fields and the cases
    /// in Update.
    /// </summary>
    Plane[] _planeArray = new Plane[4];
    /// <summary>
    /// Holds the last state applied to each face, so SetActive runs only when that state flips.
    /// </summary>
    private bool[] _bActiveArray = new bool[4];

    public void Start()
    {
        UpdatePlane();

        // A null object is recorded as inactive.
        for (int nCntGO = 0; nCntGO < _bActiveArray.Length; nCntGO++)
        {
            GameObject go = nCntGO == 0 ? _leftRed : nCntGO == 1 ? _rightYellow : nCntGO == 2 ? _frontBlue : _backGreen;
            _bActiveArray[nCntGO] = null != go && go.activeSelf;
        }
    }


	void Update ()
    {
        // Until the camera exists, every object keeps its current state.
        if (MonoBehaviourSingleton<BattleCamera>.IsCreated() == false)
        {
            return;
        }

        bool bActive = false;
        for (int nCntPlane = 0; nCntPlane < _planeArray.Length; nCntPlane++)
        {
            // A negative distance means the camera is on the inner side. For example, at position
            // (0,0,0) with size x 4, plane 0 sits at x = -2 facing left: a camera at x = 0 gives
            // -2 (active), and at x = -3 gives 1 (inactive).
            bActive = 0.0f > _planeArray[nCntPlane].GetDistanceToPoint(MonoBehaviourSingleton<BattleCamera>.Instance.Position);
            if(_bActiveArray[nCntPlane] != bActive)
            {
                _bActiveArray[nCntPlane] = bActive;
                switch(nCntPlane)
                {
                case 0:
                    if (null != _leftRed)
                    {
                        _leftRed.SetActive(bActive);
                    }
                    break;

                case 1:
                    if (null != _rightYellow)
                    {
                        _rightYellow.SetActive(bActive);
                    }
                    break;

                case 2:
                    if (null != _frontBlue)
                    {
                        _frontBlue.SetActive(bActive);
                    }
                    break;
                    
                case 3:
                    if (null != _backGreen)
                    {
                        _backGreen.SetActive(bActive);
                    }
                    break;
                }
            }
        }
	}

    /// <summary>
    /// Each plane passes through the centre of one face of a box of size _size around the
    /// transform, with its normal pointing outward.
    /// </summary>
    void UpdatePlane()
    {
        Vector3 vec = transform.position;
        vec.x -= _size.x * 0.5f;
        _planeArray[0].SetNormalAndPosition(Vector3.left, vec);
        vec = transform.position;
        vec.x += _size.x * 0.5f;
        _planeArray[1].SetNormalAndPosition(Vector3.right, vec);
        vec = transform.position;
        vec.z += _size.z * 0.5f;
        _planeArray[2].SetNormalAndPosition(Vector3.forward, vec);
        vec = transform.position;
        vec.z -= _size.z * 0.5f;
        _planeArray[3].SetNormalAndPosition(Vector3.back, vec);
    }

    /// <summary>
    /// Rebuilds the planes, then draws each face as a flat box in the colour its field is named
    /// for.
    /// </summary>
    void OnDrawGizmos()
    {
        UpdatePlane();

        Vector3 vec = transform.position;
        vec.x -= _size.x * 0.5f;
        Gizmos.color = Color.red;
        Gizmos.DrawCube(vec, new Vector3(0, _size.y, _size.z));
        
        vec = transform.position;
        vec.x += _size.x * 0.5f;
        Gizmos.color = Color.yellow;
        Gizmos.DrawCube(vec, new Vector3(0, _size.y, _size.z));

        vec = transform.position;
        vec.z += _size.z * 0.5f;
        Gizmos.color = Color.blue;
        Gizmos.DrawCube(vec, new Vector3(_size.x, _size.y, 0));

        vec = transform.position;
        vec.z -= _size.z * 0.5f;
        Gizmos.color = Color.green;
        Gizmos.DrawCube(vec, new Vector3(_size.x, _size.y, 0));
        
    }
}
