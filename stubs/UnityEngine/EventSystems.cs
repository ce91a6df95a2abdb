// Stand-in for UnityEngine.EventSystems: the pointer and drag interfaces scripts implement; the host's
// click sends OnPointerDown to them.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public Vector2 position { get; set; }
    }
}
