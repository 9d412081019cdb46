/*
 * Two ways to raise a string-named property-change event. PropertyNotifier is a plain object whose
 * public RaisePropertyChanged anyone can call; the MonoBehaviour base exposes its raise method
 * only to subclasses.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Dice.Client
{
    public class PropertyNotifier : INotifyPropertyChanged, IPropertyNotifier
    {
        #region INotifyPropertyChanged implementation

        public event System.Action<string> OnPropertyChanged;

        #endregion

        #region IPropertyNotifier implementation

        public void RaisePropertyChanged(string propertyName)
        {
            // Skips the call when nothing is subscribed, since invoking a null event would throw.
            if (OnPropertyChanged != null)
            {
                OnPropertyChanged(propertyName);
            }
        }
        #endregion
    }


    public class PropertyNotifyingMonoBehaviour : MonoBehaviour, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged implementation

        public event System.Action<string> OnPropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            if (OnPropertyChanged != null)
            {
                OnPropertyChanged(propertyName);
            }
        }
        #endregion
    }
}
