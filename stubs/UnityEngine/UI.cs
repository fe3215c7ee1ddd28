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
	}
}
