// Stand-in for UnityEngine.Screen: a fixed portrait phone screen of 320 x 480 pixels and its rotation settings.
namespace UnityEngine
{
	/// <summary>
	/// Assigning orientation here only stores the value, and width and height stay 320 and 480. On
	/// a device, Unity rotates the screen and swaps its width and height for landscape.
	/// </summary>
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }

	public static class Screen
	{
		public static int width { get { return 320; } }
		public static int height { get { return 480; } }
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;
		public static bool autorotateToPortrait = true;
		public static bool autorotateToPortraitUpsideDown = true;
		public static bool autorotateToLandscapeLeft = true;
		public static bool autorotateToLandscapeRight = true;
	}

	public static class TouchScreenKeyboard
	{
		public static bool autorotateToPortrait = true;
		public static bool autorotateToPortraitUpsideDown = true;
		public static bool autorotateToLandscapeLeft = true;
		public static bool autorotateToLandscapeRight = true;
	}
}
