using System;
using System.Text;
using UnityEngine;
using System.Security.Cryptography;

//This is intented as the class you will want to reference for validating products specific to a market:
//Contains a private class structures for storing the validation data for each of the in-game products:
public class AndroidMarket : GenericMarket
{
	private string requestKey; 
	
	#region Java Interface
		
	//DEBUGGING FOR KIIP:
	public AndroidMarket()
	{
		Debug.Log("KiipMgr: INITIALIZING ANDROID MARKET...");
		AndroidJNI.AttachCurrentThread();
	}
	
	//---------------------------------------------------------------
	// OS Java Interface
	// These are the methods to query the instance.
	//---------------------------------------------------------------
	
	static int SALT = 1245007; //Ah, salt of Zarathrustra..
	
    /// <summary>
    /// Asks the current Unity activity for its state string. CheckStatus reads "FAIL", "RUN", or a
    /// reply to compare against requestKey. The Java class and activity references are created and
    /// disposed on every call.
    /// </summary>
    static string PollState()
	{
		using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (AndroidJavaObject unityActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity"))
		{					
			return unityActivity.Call<string>("PollState");
		}
	}  
	
	// returns true if purchase req was submitted
	static bool PurchaseItem(string a_item, string a_developerString)
	{
		Debug.Log("Purchasing Item...");
		using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			Debug.Log("Stage 1");
			using (AndroidJavaObject unityActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity"))
			{	
				// The item and developer string reach the Java side as one argument, joined with
				// "/".
				bool rval = unityActivity.Call<bool>("PurchaseItem", a_item + "/" + a_developerString);
				Debug.Log("Stage 2.5");
				return rval;
			}
		}
	}

	// returns installation ID
	static string GetInstallationID()
	{
		Debug.Log("GetInstallationID()...");
		using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (AndroidJavaObject unityActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity"))
		{					
			return unityActivity.Call<string>("GetInstallationID");
		}
	}    
	
	// This is meaningful only if your app is signed by Google Play. 
	// returns true if supported
	static bool CheckBillingSupport()
	{
		Debug.Log("CheckBillingSupport()...");
		using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (AndroidJavaObject unityActivity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity"))
		{					
			return unityActivity.Call<bool>("CheckBillingSupport");            
		}
	}
	
	#endregion
	
	public override StatusType CheckStatus() 
	{   	
		string response = PollState();
		switch(response)
        {
          case null:
            return StatusType.StFailed;
          case "FAIL":
            return StatusType.StFailed;
		  case "RUN":
				return StatusType.StRunning;
          default:
            // Any other reply counts as success only if it equals the key computed by the last
            // Purchase. Before any Purchase, requestKey is null, so a non-null reply never
            // matches.
            if ( requestKey == response)
			{
				return StatusType.StSuccess;
			}
            else
                return StatusType.StFailed;
        }
    }

	public override bool Purchase(string a_item, string a_developerString)
	{
		SHA256Managed crypt = new SHA256Managed();
		// SALT is appended as its decimal digits by string concatenation. The reply from PollState
		// must equal the Base64 of this SHA-256 for CheckStatus to report success.
		byte[] hash = crypt.ComputeHash(Encoding.UTF8.GetBytes(a_item + GetInstallationID() + SALT));
        // Stored before the request is submitted, so every status poll after submission compares
        // against this purchase.
        requestKey = Convert.ToBase64String(hash);
        return PurchaseItem(a_item, a_developerString);
	}

	
	//VALIDATION DATA WORK
	public void SetAsAvailable(string a_levelName)
	{
		string ident = GetInstallationID();
		string validate = a_levelName + ident;		
		byte[] identPass  = NLocaleController.StrToByteArray(ident);

		// Both hashes get a non-null salt, so they are deterministic and Validate can recompute
		// the same key. Because the salt is the installation ID, entries written on one install
		// give different keys on another.
		string key =  SimpleHash.ComputeHash(a_levelName,"SHA256", identPass );
		string data = 	SimpleHash.ComputeHash(validate,"SHA256", identPass );

		NDebug.Log("encrypted data is " + data + " and iid is " + key);

		// Replaces any earlier entry for this level.
		if ( PlayerPrefs.HasKey(key) )
			PlayerPrefs.DeleteKey(key);
		
		PlayerPrefs.SetString(key, data);
	}
	
	public override string Validate(string a_item)
	{
		string ident = GetInstallationID();
		string validate = a_item + ident;		
		byte[] identPass  = NLocaleController.StrToByteArray(ident);
		
		string key =  SimpleHash.ComputeHash(a_item,"SHA256", identPass );
		
		NDebug.Log("key is " + key);
		
		// VerifyHash recovers the salt from the stored value and re-hashes level name plus
		// installation ID.
		if ( PlayerPrefs.HasKey(key) && 
			SimpleHash.VerifyHash(validate,"SHA256",PlayerPrefs.GetString(key)) )
		{
			return key;
		}
		else
		{			
			// "0" means not validated, the same marker the other markets return.
			return "0";		
		}						
	}
}
