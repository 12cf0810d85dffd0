using UnityEngine;

public class GameplayState : NBaseState
{
	public const int ACTIVATE_NONE = 0;
	public const int ACTIVATE_NEW = 1;
	
	// Set by the states before this one; ACTIVATE_NEW starts a new round on the next activation.
	public static int activationMode = ACTIVATE_NONE;
	
	private static string[] modeNames = new string[] {
		"TENZI", "TIMED TENZI", "SPLITZI", "ADDZI", "TARGET TENZI"
	};
	
	public RuleSet rules;
	public DiceSet diceSet;
	public DiceTarget diceTarget;
	public VictoryState victoryState;
	
	public TextMesh publicTimer;
	public SpritePulse warningPulse;
	public GameObject tenziMarker;
	
	// Camera the dice are seen through; the scene's camera when not set.
	public Camera diceCamera;
	public LayerMask diceLayer;
	
	// Device acceleration (in g) that counts as a shake, and the least time between two shakes.
	public float shakeThreshold = 2f;
	public float shakeDelay = 0.5f;
	public float shakeForce = 10f;
	
	[HideInInspector]
	public int shakeId = 0;
	
	private float lastShakeTime = -1000f;
	private Vector3 outOfView = new Vector3(0, 500, 0);
	
	public override void ActivateState(NBaseScene a_stateMachine)
	{
		base.ActivateState(a_stateMachine);
		transform.localPosition = Vector3.zero;
		
		if (activationMode == ACTIVATE_NEW)
		{
			activationMode = ACTIVATE_NONE;
			NewRound();
		}
		
		AnimateIn("OnEnterComplete");
	}
	
	/// <summary>
	/// The dice stay hidden until the first roll, which shows them and starts the clock.
	/// </summary>
	private void NewRound()
	{
		diceSet.Reset();
		diceSet.HideDice();
		
		StoreDiceSet cubeSet = GameSettings.instance.GetCurrentSet(StoreDiceSet.StoreType.Cube);
		StoreDiceSet pipSet = GameSettings.instance.GetCurrentSet(StoreDiceSet.StoreType.Pips);
		
		foreach (Dice d in diceSet.activeDice)
		{
			d.SetSkin(cubeSet.background);
			// The pips are the die's second material, drawn over the cube.
			d.renderer.sharedMaterials = new Material[] { d.renderer.sharedMaterial, pipSet.background };
		}
		
		OnHideTenzi();
		rules.ResetRules(this);
		rules.StartWithRules();
		
		if (GameSettings.instance.gameplayMode == GameSettings.GameplayMode.GM_TIMEDTENZI)
		{
			GameSettings.instance.StartGamble();
		}
	}
	
	public override bool RunState()
	{
		if (exitState == EXIT_NONE)
		{
			for (int i = 0; i < diceSet.activeDice.Count; i++)
			{
				diceSet.activeDice[i].DiceUpdate();
			}
			
			CheckShake();
			
			if (Input.GetMouseButtonDown(0) && rules.AllowDiceClick())
			{
				Dice dice = DiceUnderPointer();
				if (dice != null)
				{
					dice.OnClick();
					rules.PostClick(dice, this);
				}
			}
			
			if (rules.CheckRules(this, diceSet))
			{
				OpenVictory();
			}
		}
		
		return exitState == EXIT_COMPLETE;
	}
	
	public override void EndState()
	{
		transform.localPosition = outOfView;
		base.EndState();
	}
	
	private Dice DiceUnderPointer()
	{
		Camera cam = diceCamera != null ? diceCamera : stateMachine.GetSceneCamera();
		RaycastHit hit;
		
		if (!Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, cam.farClipPlane, diceLayer))
			return null;
		
		return hit.collider.GetComponent<Dice>();
	}
	
	private void CheckShake()
	{
		Vector3 a = Input.acceleration;
		
		if (a.magnitude < shakeThreshold || Time.time - lastShakeTime < shakeDelay)
			return;
		
		lastShakeTime = Time.time;
		FirstRoll();
		shakeId++;
		diceSet.RollAllDiceShake(a.x * shakeForce, a.y * shakeForce, a.z * shakeForce);
	}
	
	/// <summary>
	/// Before the first roll shakeId is 0: the dice come out and the clock starts from now.
	/// </summary>
	private void FirstRoll()
	{
		if (shakeId == 0)
		{
			diceSet.ShowDice();
			rules.Recalibrate();
		}
	}
	
	private void OpenVictory()
	{
		diceSet.StopAllSounds();
		diceSet.HideActiveDice();
		
		// Blocks this state's input until the child gives its result.
		exitState = EXIT_GENERIC;
		
		victoryState.gameObject.SetActiveRecursively(true);
		victoryState.ActivateChildState(stateMachine, this);
	}
	
	public override void onChildResult(int a_result)
	{
		victoryState.gameObject.SetActiveRecursively(false);
		
		switch (a_result)
		{
		case 1:
			nextState = "Rankings";
			break;
		case 3:
			nextState = "Profile";
			break;
		case 4:
			activationMode = ACTIVATE_NEW;
			if (GameSettings.instance.gameplayMode == GameSettings.GameplayMode.GM_TIMEDTENZI)
				nextState = "SelectGamble";
			else
				nextState = "Gameplay";
			break;
		default:
			nextState = "MainMenu";
			break;
		}
		
		exitState = EXIT_NONE;
		AnimateOut(null);
	}
	
	void OnRoll()
	{
		if (exitState != EXIT_NONE)
			return;
		
		FirstRoll();
		diceSet.RollAllDiceManual();
	}
	
	public void SetModeName()
	{
		diceSet.rdts.text = modeNames[(int)GameSettings.instance.gameplayMode];
	}
	
	public void HideModeInfo()
	{
		diceTarget.DisableInfo();
	}
	
	public void ShowModeInfo()
	{
		diceTarget.EnableInfo();
	}
	
	public void OnShowTenzi()
	{
		tenziMarker.SetActiveRecursively(true);
	}
	
	public void OnHideTenzi()
	{
		tenziMarker.SetActiveRecursively(false);
	}
}
