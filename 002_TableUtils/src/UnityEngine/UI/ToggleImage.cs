/*
 * Image whose On property swaps between the on and off sprites; the setter always reassigns the
 * sprite, even when the value is unchanged.
 */
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/ToggleImage", 30)]
    public class ToggleImage : Image
    {
        public Sprite _onSprite, _offSprite;
        
        bool _bOn = false;

        public bool On
        {
            set
            {
                _bOn = value;
                this.sprite = _bOn ? _onSprite : _offSprite;
            }
            get
            {
                return _bOn;
            }
        }
    }
}
