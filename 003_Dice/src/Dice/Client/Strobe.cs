/*
 * Fades the attached Graphic's alpha up and down between 0 and 1, changing it by _strobePeriod per
 * second, so a full fade lasts 1 / _strobePeriod seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Dice.Client
{
    public class Strobe : MonoBehaviour
    {
        [SerializeField] float _strobePeriod = 1f;

        Color _color = new Color(1f, 1f, 1f, 0f);


        float _direction = 1f;

        IEnumerator Start()
        {
            Graphic graphic = GetComponent<Graphic>();

            while (true)
            {
                _color.a += Time.deltaTime * _strobePeriod * _direction;

                // Past either end, the direction flips and the clamp below pulls alpha back into
                // range, so the overshoot never carries into the next frame.
                if (_color.a > 1f || _color.a < 0f)
                {
                    _direction *= -1f;
                }

                _color.a = Mathf.Clamp(_color.a, 0f, 1f);

                graphic.color = _color;

                yield return null;
            }
        }
    }
}
