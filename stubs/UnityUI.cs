// Stand-in for Unity's UI and event system packages (not Unity's code): the fields that src/ sets
// and the pointer handlers it implements. Layout and drawing are the renderer's.
namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
	}

	// 1 is the top of the content, 0 the bottom.
	public class ScrollRect : MonoBehaviour
	{
		public float verticalNormalizedPosition = 1;
	}

	public class VerticalLayoutGroup : MonoBehaviour
	{
		public float spacing;
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public enum InputButton { Left, Right, Middle }
		public InputButton button;
	}

	public interface IBeginDragHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}

	public interface IDragHandler
	{
		void OnDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}

	public interface IPointerDownHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}
}
