// Stand-in for the game engine's UI package: UnityEngine.EventSystems.UIBehaviour, the base of every
// UI component. The engine calls these messages by name; subclasses override and call the base.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive()
        {
            return enabled && gameObject.activeInHierarchy;
        }
    }
}
