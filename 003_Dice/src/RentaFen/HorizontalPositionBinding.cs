/*
 * Sets the local x position from each bound value and keeps y and z; a null value places the
 * object at x 0.
 */
using UnityEngine;
using System;

namespace RentaFen
{
    /// <summary>
    /// A generic horizontal position binding.
    /// </summary>
    public class HorizontalPositionBinding : PropertyBinding
    {
        protected override void ReceiveValue(object val)
        {
            // Convert.ToSingle accepts any IConvertible, so an int 5 gives 5.0.
            float position = val != null ? Convert.ToSingle(val) : 0.0f;
            this.transform.localPosition = new Vector3(position, this.transform.localPosition.y, this.transform.localPosition.z);
        }
    }
}
