/*
 * Shows a clickable marker over a hero's "look" point. Each frame Update projects that point from
 * the battle camera onto the canvas. Assigning Hero shows or hides the marker, picks the targeted
 * sprite by team, and clears the cached look transform. Clicks on either child part are forwarded
 * to the manager with the hero.
 */
using UnityEngine;
using UnityEngine.UI;

public class IncreaseSkillScoreButton : MonoBehaviour
{
    public GameObject Targetable;
    public Image Targeted;
    public Sprite EnemyTargetedImage;
    public Sprite OurTargetedImage;

    private RectTransform _rootTransform;
    private string _heroDirectionIndexToFollow;
    private Transform _lookTransform;

    private Hero _hero;
    public Hero Hero
    {
        get
        {
            return _hero;
        }
        set
        {
            // Only a previous hero triggers hiding, so setting null after a hero hides the marker.
            if(null != _hero)
            {
                gameObject.SetActive(false);
            }

            _hero = value;
            // Clearing the cached index makes Update look up "look" again for the new hero
            // whenever its direction index is not null.
            _heroDirectionIndexToFollow = null;
            _lookTransform = null;

            if (null != _hero)
            {
                gameObject.SetActive(true);

                if(Util.IsMyTeam(_hero.Alliance))
                {
                    Targeted.sprite = OurTargetedImage;
                }
                else
                {
                    Targeted.sprite = EnemyTargetedImage;
                }
            }
        }
    }

    private void Awake()
    {
        _rootTransform = GetComponent<RectTransform>();
        // The marker starts with the targetable part shown and the targeted highlight hidden.
        Targetable.SetActive(true);
        Targeted.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (null == Hero) return;

        // The "look" transform is searched only when the hero's direction index changes and is
        // cached otherwise.
        if (Hero.CurrentHeroDirectionIndex != _heroDirectionIndexToFollow)
        {
            _heroDirectionIndexToFollow = Hero.CurrentHeroDirectionIndex;
            _lookTransform = Hero.FindTransform("look");
        }

        var dot = Vector3.Dot(MonoBehaviourSingleton<BattleCamera>.Instance.mainCamera.transform.forward, _lookTransform.position - MonoBehaviourSingleton<BattleCamera>.Instance.mainCamera.transform.position);

        // A negative dot product means the point is behind the camera, so the marker is parked far
        // off to the side, at x = 20000.
        if (dot < 0)
        {
            _rootTransform.position = Vector3.left * -20000.0f;
        }
        else
        {
            UICanvas.WorldToCanvasPoint(ref _rootTransform, MonoBehaviourSingleton<BattleCamera>.Instance.mainCamera, _lookTransform.position);
        }
    }

    public void OnClickTargetable()
    {
        MonoBehaviourSingleton<IncreaseSkillScoreButtonManager>.Instance.OnClickIncreaseSkillScoreButton(this.Hero);
    }

    /// <summary>
    /// Both click handlers make the same manager call.
    /// </summary>
    public void OnClickTargeted()
    {
        MonoBehaviourSingleton<IncreaseSkillScoreButtonManager>.Instance.OnClickIncreaseSkillScoreButton(this.Hero);
    }
}
