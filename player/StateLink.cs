// Stand-in for a scene author's glue script: a button that leaves one state for another that no game code names.
using UnityEngine;

public class StateLink : MonoBehaviour
{
	public NBaseState from;
	public string to;

	// The state's own way out: its nextState, then the exit marked complete (NBaseState._ExitComplete).
	void OnClick()
	{
		if (!from.Active())
			return;
		from.nextState = to;
		from.SendMessage("_ExitComplete");
	}
}
