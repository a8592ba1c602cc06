using UnityEngine;

namespace VSeeFace
{
	/// <summary>
	/// The screen-space image of a prop while it is dragged; its position is in screen pixels.
	/// </summary>
	public class PropImage : MonoBehaviour
	{
		public Prop prop;
		/// <summary>
		/// The camera distance at which the prop was last pasted.
		/// </summary>
		public float pastedDistance = 1f;
		bool dragging = false;
		Vector3 offset;

		public void StartDragging(Vector3 offset)
		{
			this.offset = offset;
			dragging = true;
			prop.StartDrag();
		}

		// Follows the pointer until the left button is released, then pastes the prop.
		void Update()
		{
			if (!dragging) return;
			transform.position = Input.mousePosition - offset;
			if (Input.GetMouseButtonUp(0))
			{
				dragging = false;
				gameObject.SetActive(false);
				prop.EndDrag();
			}
		}

		public Vector3 RightPoint()
		{
			return transform.TransformPoint(new Vector3(((RectTransform)transform).rect.width / 2, 0, 0));
		}

		public Vector3 TopPoint()
		{
			return transform.TransformPoint(new Vector3(0, ((RectTransform)transform).rect.height / 2, 0));
		}
	}
}
