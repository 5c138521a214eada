// Stand-in for UnityEngine.EventSystems: pointer handler interfaces that the host calls to hover and click.
using UnityEngine;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// What a pointer event carries: where the pointer is.
    /// </summary>
    public class PointerEventData
    {
        public Vector2 position;
    }

    /// <summary>
    /// Told when the pointer enters the object.
    /// </summary>
    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    /// <summary>
    /// Told when the pointer leaves the object.
    /// </summary>
    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    /// <summary>
    /// Told when the object is clicked.
    /// </summary>
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
