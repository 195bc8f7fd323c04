/*
 * Points a finger at one UI button and can show a mask and a text bar beside it. SetFinger picks
 * the button and starts UpdateTarget, which moves the finger to the button's center every frame
 * and shows or hides the mask. If asked, it also starts DelayedMask, which later turns masking off
 * and then calls GuideManager's DestroyFocusedButton. Init fills in, places and optionally blinks
 * the text bar. The coroutines are started and stopped by name, so OnDisable and SetFinger can
 * halt them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;

public class GuideFocusButtonPanel : GuideParentPanel
{
    public GameObject finger;
    public GameObject masking;

    public Text text;
    public GameObject textBar;

    private GameObject    target;
    private RectTransform _fingerRectTransform;
    private RectTransform _targetRectTransform;
    private RectTransform _canvasRectTransform;
    private Vector3       _targetLastUpdatePosition;
    /// <summary>
    /// Once set to true, this class never sets it back to false. It is set when the target's center
    /// leaves the safe area or when DelayedMask ends, and from then on UpdateTarget keeps the mask
    /// hidden.
    /// </summary>
    private bool          _disableMasking;

    void Awake()
    {
        Init(MyEnum.GuidePrefabType.FocusBtn);
        _fingerRectTransform = finger.GetComponent<RectTransform>();
        _canvasRectTransform = GetComponent<RectTransform>();
        // Both start hidden and the finger is parked far off-screen, so nothing shows until
        // UpdateTarget runs for a target.
        finger.SetActive(false);
        masking.SetActive(false);
        // set null
        _fingerRectTransform.position = new Vector3(10000, 10000, 0);
    }

    /// <summary>
    /// An active finger means tracking had already begun, so tracking resumes only in that case;
    /// OnDisable stopped the coroutine.
    /// </summary>
    public void        OnEnable()
    {
        if (finger.activeSelf)
        {
            StartCoroutine("UpdateTarget");
        }
    }

    public void OnDisable()
    {
        StopCoroutine("UpdateTarget");
        StopCoroutine("DelayedMask");
    }

    /// <summary>
    /// SetFinger passes a delay of 0. After 4 seconds the mask is hidden for the rest of the
    /// panel's life and DestroyFocusedButton is called.
    /// </summary>
    private IEnumerator DelayedMask(float delay)
    {
        yield return new WaitForSeconds(delay);
        masking.SetActive(true && !_disableMasking);

        yield return new WaitForSeconds(4.0f);
        masking.SetActive(false);
        _disableMasking = true;

        MonoBehaviourSingleton<GuideManager>.Instance.DestroyFocusedButton();
    }

    private IEnumerator UpdateTarget()
    {
        // for render bugfix
        yield return null;
        yield return null;

        // reposition to target btn
        Vector3[] corners = new Vector3[4];
        while (true)
        {
            // A destroyed target compares equal to null in Unity, so the panel destroys itself
            // instead of pointing at nothing.
            if (_targetRectTransform == null)
            {
                DestroyImmediate(gameObject);
                yield break;
            }

            _targetLastUpdatePosition = _targetRectTransform.position;
            // The corners come in the order bottom-left, top-left, top-right, bottom-right.
            // Averaging corners 0 and 2 for x and corners 0 and 1 for y gives the center: x from
            // 100 to 300 and y from 50 to 150 gives (200, 100).
            _targetRectTransform.GetWorldCorners(corners);
            Vector2 pos = new Vector2((corners[0].x + corners[2].x) / 2,
                                (corners[0].y + corners[1].y) / 2);

            finger.SetActive(true);
            _fingerRectTransform.position = pos;

            // No masking outside
            if (pos.x < -ConstVar.CurrentScreenSafeWidth / 2
                || pos.x > ConstVar.CurrentScreenSafeWidth / 2
                || pos.y < -ConstVar.CurrentScreenSafeHeight / 2
                || pos.y > ConstVar.CurrentScreenSafeHeight / 2)
            {
                _disableMasking = true;
            }

            masking.SetActive(true && !_disableMasking);
            yield return null;
        }
    }

    /// <summary>
    /// First hides the bar and stops any blinking; an empty str leaves the bar hidden. posx and
    /// posy are added to the bar's current local position, so repeated calls add up.
    /// </summary>
    public void Init(string str
                   , float posx
                   , float posy
                   , GameObject triggerGameObjectForAutoPosition
                   , int textFlickerCount)
    {
        StopCoroutine("StartFlickerCoroutine");
        textBar.SetActive(false);

        if (!string.IsNullOrEmpty(str))
        {
            text.text = str;

            Vector3 localPos = textBar.transform.localPosition;
            localPos.x += posx;
            localPos.y += posy;
            textBar.transform.localPosition = localPos;

            System.Action showTextBar = () =>
            {
                textBar.SetActive(true);

                if (textFlickerCount > 0)
                {
                    StartCoroutine("StartFlickerCoroutine", textFlickerCount);
                }
            };

            // Waits two frames and checks that the trigger still exists. Only then does it show
            // the bar and let TooltipManager place it with no extra offset. AddTo(this) ties the
            // subscription to this component's lifetime.
            if (triggerGameObjectForAutoPosition != null)
            {
                Observable.TimerFrame(2)
                    .Take(1)
                    .Subscribe(_ =>
                    {
                        if (triggerGameObjectForAutoPosition != null)
                        {
                            showTextBar();
                            TooltipManager.LocateToProperPosition(triggerGameObjectForAutoPosition, textBar, true, 0f, 0f);
                        }
                    })
                    .AddTo(this);
            }
            else
            {
                showTextBar();
            }
        }
    }

    /// <summary>
    /// Each round shows the bar for 2.6 seconds, with 0.1-second gaps between rounds, and it ends
    /// visible. A count of 3 takes about 8 seconds. After the first gap, the bar's Animation is
    /// disabled.
    /// </summary>
    private IEnumerator StartFlickerCoroutine(int count)
    {
        int localCount = 0;
        while (true)
        {
            textBar.SetActive(true);
            yield return new WaitForSeconds(2.6f);
            
            if (++localCount >= count)
            {
                break;
            }

            textBar.SetActive(false);
            yield return new WaitForSeconds(0.1f);
            textBar.GetComponent<Animation>().enabled = false;
        }
    }

    /// <summary>
    /// Does nothing if btn is already the target. Otherwise it stops tracking the old target and
    /// starts it for the new one. The finger and mask stay hidden until UpdateTarget shows them two
    /// frames later. Passing null only hides them.
    /// </summary>
    public void SetFinger(GameObject btn, bool bDelayMask)
    {
        if (target != btn)
        {
            if (null != target)
            {
                StopCoroutine("UpdateTarget");
                StopCoroutine("DelayedMask");
            }

            target = btn;
            if (null != target)
            {
                _targetRectTransform = target.GetComponent<RectTransform>();
                StartCoroutine("UpdateTarget");
                if (bDelayMask)
                {
                    StartCoroutine("DelayedMask", 0f);
                }

                finger.SetActive(false);
            }
            else
            {
                finger.SetActive(false);
            }

            masking.SetActive(false);
        }
    }
}
