using UnityEngine;

namespace RentaFen
{
	/// <summary>
	/// Shows one set of objects and hides the other from a bound bool. Values that are null or not
	/// a bool change nothing.
	/// </summary>
	public class BoolActiveBinding : PropertyBinding
    {
        public GameObject[] activeOnTrueGameobjects;
        public GameObject[] activeOnFalseGameobjects;
        private bool activeBool;

        protected override void ReceiveValue(object val)
        {
            if (val != null && val.GetType () == typeof(bool))
            {
                // If a gameobject is set to TRUE and this binding returns true, set the gameobject active.
                // Otherwise, set the gameobject to inactive.
                if (activeOnTrueGameobjects != null && activeOnTrueGameobjects.Length > 0)
                {
                    for (int i = 0; i < activeOnTrueGameobjects.Length; i++)
                    {
                        // Each entry must be non-null; a null slot throws and stops the rest of
                        // the loop.
                        activeOnTrueGameobjects[i].SetActive((bool)val);
                    }
                }

                // If a gameobject is set to FALSE and this binding returns false, set the gameobject active.
                // Otherwise, set the gameobject to inactive.
                if (activeOnFalseGameobjects != null && activeOnFalseGameobjects.Length > 0)
                {
                    for (int i = 0; i < activeOnFalseGameobjects.Length; i++)
                    {
                        // Inverse of the true list, so the two lists are never active at the same
                        // time.
                        activeOnFalseGameobjects[i].SetActive(!(bool)val);
                    }
                }
            }
        }
    }
}
