// Stand-in for UnityEngine.Behaviour: a component that can be switched on and off (OnEnable/OnDisable on the switch).
namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (value == _enabled) return;
				_enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if ((object)mb != null && awoken && !destroyed && gameObject.live)
					Engine.Send(mb, value ? "OnEnable" : "OnDisable");
			}
		}
	}
}
