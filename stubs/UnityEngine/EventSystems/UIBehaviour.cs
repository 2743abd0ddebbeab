// Stand-in for the Unity engine's UIBehaviour (UnityEngine.EventSystems): the base of the UI components, with
// the life-cycle methods virtual so UI subclasses override and call them.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}
