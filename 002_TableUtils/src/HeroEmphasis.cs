using UnityEngine;

// 영웅 모델의 강조 범위를 모델이 아닌 HeroDirectionIndex 기준으로 잡기 위해 모델에 붙인다 (모델이 바뀌어도 범위가 맞도록).
public class HeroEmphasis : MonoBehaviour
{
    public string HeroDirectionIndex { get; private set; }

    public void InitByHeroDirectionIndex(string heroDirectionIndex)
    {
        HeroDirectionIndex = heroDirectionIndex;
    }
}
