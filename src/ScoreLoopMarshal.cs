using UnityEngine;
using Scoreloop.CoreSocial.API;
using Scoreloop.CoreSocial.API.Model;

//
//	A version of ScoreLoop that can be integrated with Unity3D
//
public class ScoreLoopMarshal : MonoBehaviour {

	public string slGameID = "GameID from http://developer.scoreloop.com";
	public string slGameSecret = "GameSecret from http://developer.scoreloop.com";
	public string slGameCurrency = "GameCurrency from http://developer.scoreloop.com";
	
	public string gameName = "Your Game Name Here";
	public int gameMaiorVersion = 1;
	public int gameMinorVersion = 0;

	//used for incremental achievements
	public TextAsset awardAsset;
	
	//a reference to our global score loop client
	static ScoreloopClient client;
	
	//are we connected to scoreloop and ready to receive input yet
	public bool ready = false;
	
	void Start () {

		Debug.Log("Starting up Scoreloop Marshal...");
		
		// create a ScoreLoop configuration to override all default settings
        ConfigurationBuilder configBuilder = new ConfigurationBuilder();
		
		//need the game major and minor versions
		configBuilder.SetGame(gameName, new System.Version(gameMaiorVersion, gameMinorVersion), slGameID, slGameSecret, slGameCurrency);
		
		//custom property "Unity game object", when receiving messages from ScoreLoop they will use unity's scripting 
		//system as opposed to traditional broadcast messaging 
		configBuilder.SetOption("UnityGameObject", gameObject);

		//set award assets if available
		if(awardAsset!= null)
			configBuilder.SetAwardsContent(awardAsset.text, null);
		
        // create the client
        client = new ScoreloopClient(configBuilder);
		// Timeout is passed as given, so the unit is whatever ScoreloopClient expects.
		client.Timeout = 60000000;
		
		// load the user
		client.CreateSessionController();
        IUserController userController = client.CreateUserController();
        // Only the load success is handled; a failed load leaves ready false and the username
        // unchanged.
        userController.UserLoaded += new System.EventHandler<RequestControllerEventArgs<IUserController>>(UserController_UserLoaded);
        // User_Scope_Full loads achievements
        userController.Load(UserLoadScope.User_Scope_Full);
	}
	
	//delegate calls
	void RequestController_RequestFailed(object sender, RequestControllerEventArgs<IRequestController> e)
	{
		Debug.Log("Request failed" + e.Controller.Error,null);
	}
	
	void UserController_UserLoaded(object sender, RequestControllerEventArgs<IUserController> e)
	{
		ready = true;
		Debug.Log("Scoreloop user loaded! -->" + e.Controller.User.Login);
		// The login name is saved to settings on every successful load, replacing any stored name.
		GameSettings.instance.username = e.Controller.User.Login;
		GameSettings.instance.Save();
		
		//redirect to this state only
		if(NGameController.instance.currentState == "Profile")
			(NGameController.instance.currentScene.FindStateByName("Profile") as ProfileState).UpdateUsername();
	}
	
	//statics
	public static ScoreloopClient getClient()
	{
		// Returns null until some ScoreLoopMarshal has run Start; the client is static and shared
		// by all instances.
		return client;
	}

}
