using UnityEngine;

// The reward panel shown over the random arena panel; the back key closes it.
public class RandomArenaRewardPanel : MonoBehaviour
{
    public void OnBackward()
    {
        gameObject.SetActive(false);
    }
}
