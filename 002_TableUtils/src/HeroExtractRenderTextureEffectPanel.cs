using System;
using UnityEngine;
using UniRx;

// 영웅 추출 연출 화면. 연출이 끝나면 닫고 이어서 할 일을 부른다.
public class HeroExtractRenderTextureEffectPanel : MonoBehaviourSingleton<HeroExtractRenderTextureEffectPanel>
{
    public float EffectSeconds = 2f;

    public void Show(Action onComplete, MyEnum.HeroExtractRenderTextureEffectType effectType)
    {
        gameObject.SetActive(true);
        MonoBehaviourSingleton<SoundManager>.Instance.Play2D(SoundManager.GetUIAudioPath("UI_Hero_" + effectType));
        Observable.Timer(TimeSpan.FromSeconds(EffectSeconds)).TakeUntilDisable(this).Subscribe(_ =>
        {
            gameObject.SetActive(false);
            if (onComplete != null)
                onComplete();
        });
    }
}
