using UnityEngine;

namespace RentaFen
{
    /// <summary>
    /// A active binding that only activates its GameObject if the received value matches the target integer
    /// </summary>
    public class IntEqualActiveBinding : ActiveBinding
    {
        [SerializeField][Tooltip("Int value that this binding is listenting for.")]
        private int _targetInt;

        /// <summary>
        /// Examines the value to see if this ActiveBinding should activate its linked GameObject
        /// </summary>
        /// <param name="val">The value to be converted and checked by this ActiveBinding</param>
        /// <returns>True if this ActiveBinding should activate its gameobject, false otherwise</returns>
        protected override bool ConvertValue(object val)
        {
            if (val != null && val.GetType().IsEnum)
            {
                // Enums are turned into their int value so enum properties can be matched against
                // _targetInt.
                val = (int)val;
            }

            // Null gives false even when _inverse is set.
            if (val == null)
            {
                return false;
            }

            if(val.GetType().IsPrimitive)
            {
                if (this._inverse)
                {
                    // The unboxing cast needs a boxed int, so other primitive types throw.
                    return (int)val != this._targetInt;
                }
                else
                {
                    return (int)val == this._targetInt;
                }
            }

            return false;
        }
    }
}
