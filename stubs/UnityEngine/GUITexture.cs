// Stand-in for UnityEngine.GUITexture: a screen-space image whose rectangle answers hit tests.
namespace UnityEngine
{
	public class GUITexture : Behaviour
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Texture texture;
		public Rect pixelInset;

		// As the engine places it: the transform's x/y and scale are fractions of the screen, pixelInset is added in pixels.
		public bool HitTest(Vector3 screenPosition)
		{
			Vector3 p = transform.position;
			Vector3 s = transform.localScale;
			float x = p.x * Screen.width + pixelInset.x - s.x * Screen.width * 0.5f;
			float y = p.y * Screen.height + pixelInset.y - s.y * Screen.height * 0.5f;
			float w = s.x * Screen.width + pixelInset.width;
			float h = s.y * Screen.height + pixelInset.height;
			return screenPosition.x >= x && screenPosition.x < x + w && screenPosition.y >= y && screenPosition.y < y + h;
		}
	}
}
