/*
 * Lets the player stake part of their point total before a Timed Tenzi game. The raise and lower
 * buttons change the bet by one per press and repeat quickly when held. RunState drives the hold
 * timing and treats the button as released once no touches remain. Starting with a positive bet
 * writes it to GameSettings.instance.gamble and moves to Gameplay.
 */
using UnityEngine;

public class SelectGambleState : NBaseState
{
	private Vector3 outOfView = new Vector3(0, 500, 0);
	
	public TextMesh availableCoins;
	public TextMesh currentBet;
	public NUIButton raiseButton, lowerButton;
	private Color originalColorRaise, originalColorLower;
	private int gamble;
	/// <summary>
	/// Seconds between repeated steps in fast mode; timeToSpeedUp is how long a button must be held
	/// before fast mode starts.
	/// </summary>
	private float pressTick = 0.05f;
	private float timeToSpeedUp = 1.0f;
	float pressStartTime;
	float totalTimePressed;
	int pressed;
	bool fast;
	
	public override void ActivateState(NBaseScene a_stateMachine)
	{
		base.ActivateState(a_stateMachine);
		transform.localPosition = Vector3.zero;
		// The stored bet is cleared on each visit and is only written again by OnStartGame.
		GameSettings.instance.gamble = 0;
		gamble = 0;
		availableCoins.text = "Coins Available: " + GameSettings.instance.pointTotal;
		originalColorRaise = raiseButton.Color;
		originalColorLower = lowerButton.Color;
		currentBet.text = "Bet: " + gamble;
		AnimateIn("OnEnterComplete");
	}
	
	void OnPressIncrease()
	{
		Debug.Log("PRESS INCREASE");
		pressStartTime = 0f;
		pressed = 1;
		totalTimePressed = 0f;
		fast = false;
		UpdateNumber(1);
		raiseButton.SetColor(raiseButton.clickedColor);
	}

	void OnPressReduce()
	{
		Debug.Log("PRESS REDUCE");
		pressStartTime = 0f;
		pressed = -1;
		totalTimePressed = 0f;
		fast = false;
		UpdateNumber(-1);
		lowerButton.SetColor(lowerButton.clickedColor);

	}
	
	void OnReleaseIncrease()
	{
		pressStartTime = 0f;
		pressed = 0;
		totalTimePressed = 0f;
		raiseButton.SetColor(originalColorRaise);
	}
	
	void OnReleaseReduce()
	{
		pressStartTime = 0f;
		pressed = 0;
		totalTimePressed = 0f;
		lowerButton.SetColor(originalColorLower);
	}
	
	
	public override bool RunState()
	{
		// Once no fingers remain on the screen, whichever button is held gets released.
		if (Input.touchCount == 0 && pressed != 0)
		{
			if (pressed == 1)
				OnReleaseIncrease();
			else
				OnReleaseReduce();
		}
		
		if (pressed != 0)
		{
			// Hold time builds up first. After one second, fast mode starts and the timer resets;
			// from then on, each time more than 0.05 s builds up, one more step follows. A
			// two-second hold therefore gives the first step plus just under 20 more.
			if (!fast && ((totalTimePressed += Time.deltaTime) > timeToSpeedUp))
			{
				totalTimePressed = 0f;
				fast = true;
			}
			else if (fast)
			{
				if ((totalTimePressed += Time.deltaTime) > pressTick)
				{
					totalTimePressed = 0f;
					UpdateNumber(pressed);
				}
			}
		}
		return exitState == EXIT_COMPLETE;
	}
	
	public override void EndState()
	{
		transform.localPosition = outOfView;
		base.EndState();
	}
	
	void OnReturn()
	{
		stateMachine.PlayButtonClick(0);
		if (exitState != EXIT_NONE)
			return;
		
		nextState = "PreGame";
		AnimateOut(null);
	}	
	
	bool ValidateNumber(int a_newNumber)
	{
		// Allowed bets run from 0 up to the current point total, inclusive.
		if (a_newNumber < 0) return false;
		if (a_newNumber <= GameSettings.instance.pointTotal) return true;
		return false;
	}
	
	void UpdateNumber(int a_change)
	{
		int newGamble = gamble + a_change;
		
		// An out-of-range step is ignored. With 3 points and a bet of 3, raising leaves the bet at
		// 3.
		if (ValidateNumber(newGamble))
		{
			gamble = newGamble;
			availableCoins.text = "Coins Available: " + (GameSettings.instance.pointTotal-gamble);
		}
		currentBet.text = "Bet: " + gamble;
	}
	
	void OnStartGame()
	{
		if (exitState != EXIT_NONE)
			return;

		stateMachine.PlayButtonClick(0);
		
		// A zero bet keeps the player on this screen.
		if (gamble > 0)
		{
			GameSettings.instance.gamble = gamble;
			nextState = "Gameplay";
			AnimateOut(null);
		}
	}
}
