/*
 * Fades a UI hierarchy's alpha in or out after an optional delay. FadeIn and FadeOut activate the
 * object, stop any fade still tracked in _currentCoroutine, and start PrivateFade with its
 * settings packed into an object array. PrivateFade sets the start alpha, waits, hands the
 * transition to Util, waits out the duration in real time, and may deactivate the object.
 */
using System.Collections;
using UnityEngine;

public class FadeComponent : MonoBehaviour
{
    private Coroutine _currentCoroutine = null;

    public void FadeIn(float delay, float fadeInDuration)
    {
        object[] obj = new object[] { delay, fadeInDuration, 0.0f, 1.0f, false };
        gameObject.SetActive(true);

        // SetActive cannot help if a parent is inactive, and Unity cannot start coroutines on
        // inactive objects, so nothing is started then.
        if (gameObject.activeInHierarchy)
        {
            var mb = gameObject.GetComponentInChildren<MonoBehaviour>();

            if (mb != null)
            {
                if (_currentCoroutine != null)
                {
                    mb.StopCoroutine(_currentCoroutine);
                }

                // The handle is kept so a later FadeIn or FadeOut can stop this fade before
                // starting its own.
                _currentCoroutine = mb.StartCoroutine(PrivateFade(obj));
            }
        }
    }

    public void FadeOut(float delay, float fadeOutDuration, bool deactivateOnEnd)
    {
        object[] obj = new object[] { delay, fadeOutDuration, 1.0f, 0.0f, deactivateOnEnd };

        gameObject.SetActive(true);

        if (gameObject.activeInHierarchy)
        {
            var mb = gameObject.GetComponentInChildren<MonoBehaviour>();

            if (mb != null)
            {
                if (_currentCoroutine != null)
                {
                    mb.StopCoroutine(_currentCoroutine);
                }

                _currentCoroutine = mb.StartCoroutine(PrivateFade(obj));
            }
        }
    }

    private IEnumerator PrivateFade(object obj)
    {
        object[] objs = (object[])obj;
        float delay = (float)(objs[0]);
        float fadeDuration = (float)(objs[1]);
        float startAlpha = (float)(objs[2]);
        float endAlpha = (float)(objs[3]);
        bool deactivateOnEnd = (bool)(objs[4]);

        // A duration of 0.0 applies the start alpha at once, so FadeIn begins fully transparent.
        Util.SetUIAlphaRecursively(gameObject, startAlpha, 0.0f);

        if (delay > 0.0f)
        {
            yield return new WaitForSeconds(delay);
        }

        Util.SetUIAlphaRecursively(gameObject, endAlpha, fadeDuration);

        if (fadeDuration > 0.0f)
        {
            yield return StartCoroutine(Util.WaitForRealSeconds(fadeDuration));
        }

        if (deactivateOnEnd)
        {
            gameObject.SetActive(false);
        }

        _currentCoroutine = null;
    }
}
