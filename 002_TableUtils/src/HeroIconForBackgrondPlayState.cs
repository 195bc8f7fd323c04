/*
 * Drives one hero slot icon in the background play view. Both Init methods fill the attached
 * HeroIcon, record the client slot and hide the skeleton. InitMyHero reads the player's hero JSON,
 * and InitEnemyHero takes the enemy's stats as arguments. StartFightingAnimation plays the
 * fighting clip for a set time on a coroutine, and StopFightingAnimation cancels that coroutine.
 */
using System.Collections;
using UnityEngine;
using SimpleJSON;

public class HeroIconForBackgrondPlayState : MonoBehaviour
{
    public PrefabAttacher HeroIconAttacher;
    public GameObject Skeleton;
    public int ClientSlot { get; private set; }

    /// <summary>
    /// Costume Id, Costume Index and the grade and level fields are read straight from the hero
    /// JSON node.
    /// </summary>
    public void InitMyHero(JSONNode jHeroData, int clientSlot)
    {
        var heroIcon = HeroIconAttacher.Get<HeroIcon>();

        heroIcon.Init(
            jHeroData["Index"].Value,
            jHeroData["Costume"]["Id"].Value,
            jHeroData["Costume"]["Index"].Value,
            jHeroData["EvolveGrade"].AsInt,
            jHeroData["TranscendenceGrade"].AsInt,
            jHeroData["PromotionGrade"].AsInt,
            jHeroData["Level"].AsInt,
            false,
            null,
            null,
            null,
            null,
            MyEnum.HEROICON_TYPE.ONLY_ILEP,
            doAutoDisable: true,
            enableClickTooltip: true
        );

        ClientSlot = clientSlot;

        ShowSkeleton(false);
    }

    /// <summary>
    /// Enemies pass an empty costume and a transcendence grade of 0.
    /// </summary>
    public void InitEnemyHero(JSONNode jEnemyData, int evolveGrade, int promotionGrade, int heroLevel, int clientSlot)
    {
        var heroIcon = HeroIconAttacher.Get<HeroIcon>();

        heroIcon.Init(
            jEnemyData["Index"].Value,
            string.Empty,
            string.Empty,
            evolveGrade,
            0, // Transcendence
            promotionGrade,
            heroLevel,
            false,
            null,
            null,
            null,
            null,
            MyEnum.HEROICON_TYPE.ONLY_ILEP,
            doAutoDisable: true,
            enableClickTooltip: true
        );

        ClientSlot = clientSlot;

        ShowSkeleton(false);
    }

    public void StartFightingAnimation(float duration, float speed)
    {
        StartCoroutine(PrivateAnimation(duration, speed));
    }

    private IEnumerator PrivateAnimation(float duration, float speed)
    {
        // 싸우는 모션 이펙트에 영향을 주지 않기 위해서 Container child object를 mazic object로 사용한다.
        var tr = transform.GetFirstChildByNameRecursive("ContainerForAnimation");
        // The child's local position is saved before the clip plays and written back after it
        // stops, so the clip leaves the child where it began.
        var pos = tr.localPosition;

        // Speed is set before Play. WaitForSeconds waits duration in scaled time, whatever the
        // clip speed is.
        GetComponent<Animation>()["UI_CastleFighting"].speed = speed;
        GetComponent<Animation>().Play("UI_CastleFighting");
        yield return new WaitForSeconds(duration);
        GetComponent<Animation>().Stop();

        tr.localPosition = pos;
    }

    public void StopFightingAnimation()
    {
        // The coroutine ends at its wait, so the Stop call and the position restore that follow
        // the wait do not run.
        StopAllCoroutines();
    }

    public void ShowSkeleton(bool bShow)
    {
        Skeleton.SetActive(bShow);
    }
}
