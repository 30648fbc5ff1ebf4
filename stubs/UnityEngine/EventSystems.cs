// Stand-in for Unity's event system interfaces (a tap on a 3D object calls OnPointerClick; the
// host delivers it), and for the UnityEngine.Events and UnityEngine.UI namespaces that the scripts
// only name in their using lines.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public Vector2 position;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
    }
}
