// Stand-in for UnityEngine.Camera: an orthographic camera mapping screen pixels (0,0 bottom-left) to its view box.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0f);
		float _aspect = -1f;

		public float aspect
		{
			get { return _aspect > 0f ? _aspect : (float)Screen.width / Screen.height; }
			set { _aspect = value; }
		}

		public static Camera main
		{
			get
			{
				GameObject go = GameObject.FindWithTag("MainCamera");
				return go != null ? go.GetComponent(typeof(Camera)) as Camera : null;
			}
		}

		// World point at screen pixel (sx, sy), depth along the view direction.
		Vector3 ScreenToWorld(float sx, float sy, float depth)
		{
			Transform t = transform;
			// The orthographic flag is ignored and every mapping here is orthographic, while Unity
			// projects with perspective when the flag is false.
			float h = orthographicSize, w = h * aspect;
			return t.position + t.right * ((sx / Screen.width * 2f - 1f) * w) + t.up * ((sy / Screen.height * 2f - 1f) * h) + t.forward * depth;
		}

		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorld(p.x, p.y, nearClipPlane), transform.forward); }

		public Vector3 ScreenToWorldPoint(Vector3 p) { return ScreenToWorld(p.x, p.y, p.z); }

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Transform t = transform;
			Vector3 d = p - t.position;
			float h = orthographicSize, w = h * aspect;
			return new Vector3((Vector3.Dot(d, t.right) / w + 1f) * 0.5f * Screen.width,
				(Vector3.Dot(d, t.up) / h + 1f) * 0.5f * Screen.height, Vector3.Dot(d, t.forward));
		}
	}
}
