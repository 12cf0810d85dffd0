using UnityEngine;
using System.Security.Cryptography;

public class GenericMarket
{
	/// <summary>
	/// Negative values are failures, 0 is idle and positive values are in progress or done.
	/// AppleMarket relies on this ordering.
	/// </summary>
	public enum StatusType
	{
		StFailed = -1,
		StCanceled = -2,
		StIdle = 0,
		StRunning = 1,
		StSuccess = 2
	}
	
	public GenericMarket()
	{}
	
	public static int GetDefinedProductVersion()
	{
		return 0;
	}
	
    /// <summary>
    /// Always builds an AndroidMarket. The result of SetProductIdent is ignored.
    /// </summary>
    public static GenericMarket CreateMarket(string a_productKey)
    {
        GenericMarket market = null;
		market = new AndroidMarket();       
		
        market.SetProductIdent(a_productKey);
        return market;
    }
	
	//Performs the purchase, returns success or fail
	//Note: the generic market class outputs success 100% of the time when purchase is called
	public virtual bool Purchase(string a_item, string a_developerString)
	{
		NDebug.Log("[GenericMarket] DEFAULT PURCHASE ALWAYS RETURNS SUCCEEDS");
		if ( PlayerPrefs.HasKey("receipt-" + a_item) )
			PlayerPrefs.DeleteKey("receipt-" + a_item);
		
		// The stored receipt is the item name itself, so Validate returns the item ID for anything
		// bought here.
		PlayerPrefs.SetString("receipt-" + a_item, a_item);		
		return true;
	}
	
	//Validates the ident. The generic market accepts it based on saved ident IDs in prefs
	public virtual string Validate(string a_itemId)
	{
		//Grab the ident:
		if ( PlayerPrefs.HasKey("receipt-" +a_itemId) )
		{
			NDebug.Log("[GenericMarket] ITEM ID VALID: "+PlayerPrefs.GetString("receipt-" + a_itemId));
			return PlayerPrefs.GetString("receipt-" +a_itemId);
		}
		
		// "0" means no receipt is stored for this item.
		return "0";
	}
	
	//Returns the current status of the market. 
	//[FAILED]: You encountered an error. Activate a fallback error state.
	//[IDLE]: Nothing is going on.
	//[RUNNING]: The market is working on something. STOP THE CALL IMMEDIATELY! Dispatch a fail-safe and run the codez that returns 
	//			 to whence your validation call started.
	public virtual StatusType CheckStatus() 
	{   
		return StatusType.StSuccess;
    }
	
	public virtual bool SetProductIdent(string a_productId)
	{
		return true;
	}
}
