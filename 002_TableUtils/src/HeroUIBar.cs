/*
 * Overhead bar that follows its hero on screen and is repositioned on enable and on every frame.
 */
using UnityEngine;

public class HeroUIBar : UIBar
{
    public RectTransform _rootTransform;
    private string _heroDirectionIndexOfOverheadTransform;
    private Transform _overheadTransform;

    protected override void ChangedHero()
    {
        if (null != Hero)
        {
            // A new hero starts with an empty buff list, and its object is switched on.
            _buffList.RemoveAll();
            Hero.gameObject.SetActive(true);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        CalculatePosition();
    }

    private void Update()
    {
        CalculatePosition();
    }

    private void CalculatePosition()
    {
        if (null == Hero) return;

        // The overhead point is looked up again only when the hero's direction index changes,
        // including the first call, when the cached index is null.
        if (Hero.CurrentHeroDirectionIndex != _heroDirectionIndexOfOverheadTransform)
        {
            _heroDirectionIndexOfOverheadTransform = Hero.CurrentHeroDirectionIndex;
            _overheadTransform = Hero.FindTransform("heroui_top");
        }

        var dot = Vector3.Dot(MonoBehaviourSingleton<BattleCamera>.Instance.mainCamera.transform.forward, _overheadTransform.position - MonoBehaviourSingleton<BattleCamera>.Instance.mainCamera.transform.position);

        // A negative dot means the point is behind the camera, so the bar is moved to x = 20000,
        // off the canvas.
        if (dot < 0)
        {
            _rootTransform.position = Vector3.left * -20000.0f;
        }
        else
        {
            UICanvas.WorldToCanvasPoint(ref _rootTransform, MonoBehaviourSingleton<BattleCamera>.Instance.mainCamera, _overheadTransform.position);
        }
    }
}
