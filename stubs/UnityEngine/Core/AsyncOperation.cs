// Stand-in for the game engine's UnityEngine.AsyncOperation: a pending engine operation a coroutine can yield on.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> m_Completed;
        private bool m_IsDone;

        public bool isDone
        {
            get { return m_IsDone; }
        }

        public float progress { get; internal set; }

        public int priority { get; set; }

        public bool allowSceneActivation { get; set; } = true;

        /// <summary>Raised on completion; a handler added after completion runs at once, as in the engine.</summary>
        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_IsDone)
                {
                    value?.Invoke(this);
                }
                else
                {
                    m_Completed += value;
                }
            }
            remove
            {
                m_Completed -= value;
            }
        }

        /// <summary>Engine side: the operation has finished.</summary>
        internal void Complete()
        {
            if (m_IsDone)
            {
                return;
            }
            progress = 1f;
            m_IsDone = true;
            Action<AsyncOperation> handlers = m_Completed;
            m_Completed = null;
            handlers?.Invoke(this);
        }
    }
}
