// Stand-in for the game engine's UnityEngine.Behaviour: a component that can be enabled and disabled.
using System;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                OnEnabledChanged();
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && (object)gameObject != null && !_destroyed && gameObject.activeInHierarchy; }
        }

        /// <summary>Engine hook: MonoBehaviour sends OnEnable/OnDisable here.</summary>
        internal virtual void OnEnabledChanged()
        {
        }
    }
}
