/*
 * Shows an app-update prompt when an AppUpdateDesiredEvent carries both a URL and a message, and
 * exposes the update's title, message and required flag to bindings. UpdateApp opens the update
 * URL, and Dismiss transitions the view out.
 */
using RentaFen;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

namespace Dice.Client
{
    public class UpdateAppViewModel : ViewModel
    {
        private ClientUpdate _updateData;

        #region ViewModel

        protected override void Start()
        {
            base.Start();
            DomainEvents.RegisterDomainEventHandler<AppUpdateDesiredEvent>((AppUpdateDesiredEvent evt) =>
            {
                // Events missing either the URL or the message are ignored, and the view stays
                // hidden.
                if (evt.UpdateData != null && evt.UpdateData.UpdateUrl != null && evt.UpdateData.UpdateMessage != null)
                {
                    _updateData = evt.UpdateData;
                    Transition(null, false);
                    RaiseAllPropertiesChanged();
                }
            });

            // The view starts hidden, and the handler registered above is what brings it in.
            gameObject.SetActive(false);
        }
        #endregion

        public string Title
        {
            get { return _updateData != null ? _updateData.UpdateTitle : null; }
        }

        public string Message 
        {
            get { return _updateData != null ? _updateData.UpdateMessage : null; }
        }

        public bool IsRequired
        {
            // Reads false until update data has arrived.
            get { return _updateData != null && _updateData.IsRequired; }
        }

        public void UpdateApp()
        {
            if (_updateData != null && _updateData.UpdateUrl != null)
            {
                Application.OpenURL(_updateData.UpdateUrl);
            }
        }

        public void Dismiss()
        {
            TransitionOut(false);
        }
    }
}
