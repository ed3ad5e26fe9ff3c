using TMPro;
using UnityEngine;

namespace com.RalleVel
{
    /// <summary>
    /// Fades the colour of the text on its object from the start to the end colour.
    /// </summary>
    public class TextColorEasingAnimation : EasingAnimation
    {
        [SerializeField]
        private Color _startColor = Color.white;
        [SerializeField]
        private Color _endColor = Color.clear;

        private TMP_Text _text;

        protected override void Apply(float t)
        {
            if (_text == null)
                _text = GetComponent<TMP_Text>();

            _text.color = Color.Lerp(_startColor, _endColor, t);
        }
    }
}
