// Stand-in for Unity's UI components (UnityEngine.UI): they keep the state the scripts set; nothing is drawn.
namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
		public float fillAmount = 1f;
	}

	public class ScrollRect : Behaviour
	{
		public float horizontalNormalizedPosition;
		public float verticalNormalizedPosition;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();

		/// <summary>Raised with the scroll position when the content moves.</summary>
		public class ScrollRectEvent
		{
			event System.Action<Vector2> listeners;

			public void AddListener(System.Action<Vector2> call) => listeners += call;

			public void Invoke(Vector2 position) => listeners?.Invoke(position);
		}
	}
}
