using System;
using UniRx;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ExtendButton : Button
    {
        private const float AcceleratePressFirstInterval = 0.5f;
        private const float AcceleratePressMinInterval = 0.05f;

        public CustomText LabelText;
        public bool UseDefaultClickSound = true;
        public string _guideTag;

        private event Action<bool> _acceleratePress;
        private bool _pressedByPointer;
        private bool _clickedByPointer;   // 포인터로 누른 클릭은 누를 때 이미 알렸다
        private float _nextPressTime;
        private float _pressInterval;

        protected override void Awake()
        {
            base.Awake();
            onClick.AddListener(() =>
            {
                if (UseDefaultClickSound)
                    MonoBehaviourSingleton<SoundManager>.Instance.Play2D(SoundManager.GetUIAudioPath("UI_Click"));
                if (!_clickedByPointer)
                    OnAcceleratePress(true);
            });
        }

        public void SetGuideTag(string guideTag)
        {
            _guideTag = guideTag;
        }

        public IObservable<bool> OnPointerAcceleratePressAsObservable()
        {
            return Observable.Create<bool>(observer =>
            {
                Action<bool> onNext = observer.OnNext;
                _acceleratePress += onNext;
                return Disposable.Create(() => _acceleratePress -= onNext);
            });
        }

        private void OnAcceleratePress(bool isPress)
        {
            if (_acceleratePress != null)
                _acceleratePress(isPress);
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            if (!IsInteractable())
                return;
            _pressedByPointer = true;
            _pressInterval = AcceleratePressFirstInterval;
            _nextPressTime = Time.unscaledTime + _pressInterval;
            OnAcceleratePress(true);
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            _clickedByPointer = true;
            try { base.OnPointerClick(eventData); }
            finally { _clickedByPointer = false; }
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            if (!_pressedByPointer)
                return;
            _pressedByPointer = false;
            OnAcceleratePress(false);
        }

        private void Update()
        {
            if (!_pressedByPointer || Time.unscaledTime < _nextPressTime)
                return;
            _pressInterval = Mathf.Max(AcceleratePressMinInterval, _pressInterval * 0.7f);
            _nextPressTime = Time.unscaledTime + _pressInterval;
            OnAcceleratePress(true);
        }
    }
}
