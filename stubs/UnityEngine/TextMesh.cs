// Stand-in for UnityEngine.TextMesh, Font, TextAnchor and TextAlignment: the text and its layout fields.
namespace UnityEngine
{
	public class TextMesh : Component
	{
		public string text = "";
		public Font font;
		public TextAnchor anchor = TextAnchor.UpperLeft;
		public TextAlignment alignment = TextAlignment.Left;
		public float characterSize = 1f;
		public float lineSpacing = 1f;
		public float offsetZ;
		public float tabSize = 4f;
		public int fontSize;
	}

	public class Font : Object
	{
	}

	public enum TextAnchor
	{
		UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
	}

	public enum TextAlignment
	{
		Left, Center, Right
	}
}
