/*
 * Coroutines that start a named clip on a legacy Animation component, optionally after a
 * WaitForSeconds delay, check isPlaying once per frame and then call the completion callback. They
 * do nothing unless driven, for example by StartCoroutine.
 */
using System.Collections;
using UnityEngine;

public static class AnimationExtensions
{
    public static IEnumerator PlayWithOptions(this Animation animation, string animName, System.Action onComplete)
    {
        animation.Play(animName);
        // If Animation.Play started nothing, this loop is skipped and onComplete runs in the same
        // frame.
        while (animation.isPlaying)
        {
            yield return null;
        }
        onComplete();
    }

    public static IEnumerator PlayWithOptions(this Animation animation, string animName, float delay , System.Action onComplete)
    {
        yield return new WaitForSeconds(delay);
        animation.Play(animName);
        while (animation.isPlaying)
        {
            yield return null;
        }
        onComplete();
    }

    public static IEnumerator PlayWithOptions(this Animation animation, string animName, System.Action onUpdate , System.Action onComplete)
    {
        animation.Play(animName);
        while (animation.isPlaying)
        {
            // onUpdate runs before each yield, so its first call lands in the frame Play was
            // issued.
            onUpdate();
            yield return null;
        }
        onComplete();
    }

    public static IEnumerator PlayWithOptions(this Animation animation, string animName, float delay, System.Action onUpdate, System.Action onComplete)
    {
        yield return new WaitForSeconds(delay);
        animation.Play(animName);
        while (animation.isPlaying)
        {
            onUpdate();
            yield return null;
        }
        onComplete();
    }

}
