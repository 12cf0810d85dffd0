/*
 * Shows the player's saved statistics and lets them rename their account through the Scoreloop
 * user controller. ActivateState fills the text meshes from GameSettings. OnSave starts an
 * asynchronous update and shows a spinning loader. One of the two event handlers ends the request:
 * failure shows an error, while success stores the name in GameSettings, saves and returns. The
 * static lastPage, set by the screen that opened this one, decides where OnReturn goes.
 */
using UnityEngine;

public class ProfileState : NBaseState
{
	public TextMesh pointTotal;
	public TextMesh fastestTime;
	public TextMesh averageTime;
	public TextMesh fewestRolls;
	public TextMesh averageRolls;
	public UITextField usernameField;
	public PackedSprite loadingSpinner;
	
	private Vector3 outOfView = new Vector3(0, 500, 0);
	
	
	/// <summary>
	/// Set by the opening screen: 1 returns to MainMenu, and any other value returns to
	/// StatisticsType.
	/// </summary>
	public static int lastPage = 0;
	
	public override void ActivateState(NBaseScene a_stateMachine)
	{
		base.ActivateState(a_stateMachine);
		transform.localPosition = Vector3.zero;
		loadingSpinner.Hide(true);
		usernameField.Text = "" + GameSettings.instance.username;
		
		pointTotal.text = "" + GameSettings.instance.pointTotal;
		// A stored zero means there is no result yet, so a placeholder replaces the number.
		// Otherwise times show three decimals, so 8.5 becomes 8.500.
		fastestTime.text = ((GameSettings.instance.fastestTime == 0) ? "None": "" + string.Format("{0:0.000}", GameSettings.instance.fastestTime));
		fewestRolls.text = ((GameSettings.instance.fewestRolls == 0) ? "N/A": "" + GameSettings.instance.fewestRolls);
		averageTime.text = ((GameSettings.instance.avgTime == 0) ? "None": "" + string.Format("{0:0.000}", GameSettings.instance.avgTime));
		averageRolls.text = ((GameSettings.instance.avgRolls == 0) ? "N/A": "" + GameSettings.instance.avgRolls);
		AnimateIn("OnEnterComplete");
	}
	
	public override bool RunState()
	{
		if (!loadingSpinner.IsHidden())
		{
			// Spins the loader 15 degrees each frame while it is visible.
			loadingSpinner.transform.Rotate(0, 0, 15);
		}
		return exitState == 2;
	}
	
	public override void EndState()
	{
		transform.localPosition = outOfView;
		// Resets the field to the saved name, so an unsaved edit is dropped on leaving.
		UpdateUsername();
		base.EndState();
	}
	
	public void UpdateUsername()
	{
		usernameField.Text = "" + GameSettings.instance.username;
	}
		
	void OnReturn()
	{
		if (exitState != EXIT_NONE)
			return;
		
		
		nextState = (lastPage == 1) ? "MainMenu" : "StatisticsType";
		AnimateOut(null);
	}	
	
	void OnSave()
	{
		if (exitState != EXIT_NONE)
			return;
		
		stateMachine.PlayButtonClick(0);
		
		if (ScoreLoopMarshal.getClient().Session != null)
		{
			loadingSpinner.Hide(false);
			// exitState stays at 5 while the request runs, and both handlers put it back to
			// EXIT_NONE.
			exitState = 5;
			Scoreloop.CoreSocial.API.IUserController controller = ScoreLoopMarshal.getClient().CreateUserController();
			controller.UserUpdated += new System.EventHandler<Scoreloop.CoreSocial.API.Model.RequestControllerEventArgs<Scoreloop.CoreSocial.API.IUserController>>(this.HandleUserControllerUserUpdated);
			controller.RequestFailed += new System.EventHandler<Scoreloop.CoreSocial.API.Model.RequestControllerEventArgs<Scoreloop.CoreSocial.API.IRequestController>>(this.HandleUserControllerRequestFailed);
			controller.Update(usernameField.Text, null);
		}
		else
		{
			InfoBox.instance.ShowError("Not connected to network!");
		}
	}

	void HandleUserControllerRequestFailed (object sender, Scoreloop.CoreSocial.API.Model.RequestControllerEventArgs<Scoreloop.CoreSocial.API.IRequestController> e)
	{
		loadingSpinner.Hide(true);
		InfoBox.instance.ShowError("Username is unavailable");
		exitState = EXIT_NONE;
	}

	void HandleUserControllerUserUpdated (object sender, Scoreloop.CoreSocial.API.Model.RequestControllerEventArgs<Scoreloop.CoreSocial.API.IUserController> e)
	{
		Debug.Log("RECIEVED NEW USERNAME:" + e.Controller.User.Login);
		loadingSpinner.Hide(true);
		exitState = EXIT_NONE;
		
		
		// The name kept is the field's text, not the login returned in the event.
		GameSettings.instance.username = usernameField.Text;		
		GameSettings.instance.Save();
		
		InfoBox.instance.ShowError("New username saved!");
		// exitState was reset above, so OnReturn's EXIT_NONE guard lets this exit go ahead.
		OnReturn();
	}
}
