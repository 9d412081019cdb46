using UnityEngine;

namespace RentaFen
{
    /// <summary>
    /// A active binding that only activates its GameObject if the received value matches the target integer using the given comparison operator
    /// </summary>
    public class IntComparisonActiveBinding : ActiveBinding
    {
        /// <summary>
        /// The operation to use when comparing the received value against the target
        /// </summary>
        public enum ComparisonType
        {
            Equal,
            LessThan,
            GreaterThan,
            LessThanOrEqual,
            GreaterThanOrEqual
        }

        [SerializeField][Tooltip("Int value that this binding is listenting for.")]
        private int _targetInt;

        [Tooltip("How to compare the property int to the target int.")]
        [SerializeField]
        private ComparisonType comparison;

        /// <summary>
        /// Examines the value to see if this ActiveBinding should activate its linked GameObject
        /// </summary>
        /// <param name="val">The value to be converted and checked by this ActiveBinding</param>
        /// <returns>True if this ActiveBinding should activate its gameobject, false otherwise</returns>
        protected override bool ConvertValue(object val)
        {
            // Null, and any value that is not a primitive type such as an enum or string, gives
            // false before _inverse is applied.
            if (val == null)
            {
                return false;
            }

            if (val.GetType().IsPrimitive)
            {
                bool result = false;

                switch (this.comparison)
                {
                    case ComparisonType.Equal:
                        // The unboxing cast needs the boxed value to be an int; other primitive
                        // types such as long or float throw an InvalidCastException.
                        result = (int)val == this._targetInt;
                        break;

                    case ComparisonType.LessThan:
                        result = (int)val < this._targetInt;
                        break;

                    case ComparisonType.GreaterThan:
                        result = (int)val > this._targetInt;
                        break;

                    case ComparisonType.LessThanOrEqual:
                        result = (int)val <= this._targetInt;
                        break;

                    case ComparisonType.GreaterThanOrEqual:
                        result = (int)val >= this._targetInt;
                        break;
                }

                // _inverse flips the comparison result, so LessThan with it acts as
                // GreaterThanOrEqual.
                return this._inverse ? !result : result;
            }

            return false;
        }
    }
}
