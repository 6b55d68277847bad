// Stand-in for UnityEngine.EventSystems.EventSystem: no UI is drawn, so the pointer is over none.
namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; set; }

        private void Awake()
        {
            current = this;
        }

        private void OnDestroy()
        {
            if (ReferenceEquals(current, this))
            {
                current = null;
            }
        }

        public bool IsPointerOverGameObject()
        {
            return false;
        }
    }
}
