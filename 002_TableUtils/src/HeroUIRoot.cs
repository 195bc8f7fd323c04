/*
 * Billboard root that turns its RectTransform every frame to face the same way as the battle
 * camera.
 */
using UnityEngine;

public class HeroUIRoot : MonoBehaviour
{
    public Vector3 _pivotPosition;

    RectTransform uiTransform;

    private Hero _hero = null;

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    void Awake()
    {
        uiTransform = GetComponent<RectTransform>();
    }

    // Use this for initialization
    void Start()
    {
        // _hero is set only through SetHero, so the pivot height is taken only if SetHero ran
        // before Start.
        if (null != _hero)
        {
            Transform overheadTransform = _hero.FindTransform("heroui_top");
            _pivotPosition = new Vector3(0.0f, overheadTransform.transform.position.y, 0.0f);
        }
    }

    void OnDestroy()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Looking at a point one camera-forward step ahead, using the camera's up, gives this
        // transform the camera's rotation.
        uiTransform.LookAt(uiTransform.position + MonoBehaviourSingleton<BattleCamera>.Instance.Rotation * Vector3.forward, MonoBehaviourSingleton<BattleCamera>.Instance.Rotation * Vector3.up);
    }

    public void SetHero(Hero hero)
    {
        _hero = hero;
    }
}
