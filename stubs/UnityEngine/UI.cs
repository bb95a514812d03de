// Stand-in for the Unity engine: UI (TextAnchor, CanvasGroup, and UnityEngine.UI's Graphic, Image, Text, Selectable,
// Button, ScrollRect). Values are kept; nothing is laid out, rendered or raycast.
// ScrollRect keeps its normalized positions as values (content is not moved) and raises onValueChanged when they change.
using UnityEngine.Events;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1;
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public virtual Color color { get; set; } = new Color(1, 1, 1, 1);
	}

	public class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1;
	}

	public class Text : MaskableGraphic
	{
		public virtual string text { get; set; } = "";
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable
	{
		[System.Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class ScrollRect : MonoBehaviour
	{
		[System.Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
		Vector2 position;
		public RectTransform content { get; set; }
		public Vector2 velocity { get; set; }
		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
		public Vector2 normalizedPosition
		{
			get { return position; }
			set { if (value.x == position.x && value.y == position.y) return; position = value; onValueChanged.Invoke(value); }
		}
		public float horizontalNormalizedPosition { get { return position.x; } set { normalizedPosition = new Vector2(value, position.y); } }
		public void StopMovement() { velocity = new Vector2(0, 0); }
	}
}
