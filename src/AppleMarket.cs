using System.Text;
using UnityEngine;
using System.Security.Cryptography;

//This is intented as the class you will want to reference for validating products specific to a market:
//Contains a private class structures for storing the validation data for each of the in-game products:
public class AppleMarket : GenericMarket
{		
	//iOS versions:
	private const string STR_RECEIPT_ID = "receipt-";
	private string currentItemId = null;
	
	/// <summary>
	/// Always returns false, so Purchase never records currentItemId.
	/// </summary>
	private static bool PurchaseItem(string a_itemId, string a_title)
	{		
		return false;
	}   
	
    private static string GetReceipt(string a_itemId)
	{
		return string.Empty;
	}
	
	//returns the purchase status
	private static int GetTransactionStatus()
	{
		return 0;
	}
	
	//sets the iTunes product
	private static bool SetProduct(string a_product)
	{
		return false;
	}

	#region Overrides
	
	public override bool SetProductIdent(string a_productId)
	{		
		Debug.Log("Setting product key...");
		return SetProduct(a_productId);		
	}
	
	public override bool Purchase(string a_item, string a_developerString)
	{
		if ( PurchaseItem(a_item, a_developerString)) 
		{
			currentItemId = a_item; return true;
		}
		else
			return false;
	}
	
	public override string Validate(string a_itemId)
	{		
		// Uses the same "receipt-" prefix as GenericMarket, so receipts stored there are read here
		// too.
		string key = STR_RECEIPT_ID + a_itemId;
		if ( PlayerPrefs.HasKey(key) )
			return PlayerPrefs.GetString(key);
		return "0";		
	}
	
	public override StatusType CheckStatus() 
	{   		
		//Reset the item status IF we are done:
		StatusType status = (StatusType)GetTransactionStatus();			
		// Failure and cancel are negative and idle is 0, so any finished-without-success status
		// drops the tracked item.
		if ( (int)status <= (int)StatusType.StIdle )
		{
			currentItemId = null;
		}
		
		// Only success goes on to fetch a receipt. Running and failure states pass through
		// unchanged.
		if ( status != StatusType.StSuccess ) return status;
		
		//Get the receipt:
		string receipt = GetReceipt(currentItemId);
		// A missing receipt, or one of 0 or 1 characters, turns a reported success into failure.
		if ( receipt != null && receipt.Length > 1)
		{
			//Store the receipt in the validation table:
			string idCode = STR_RECEIPT_ID + currentItemId;			
			// Cleared before storing, so each receipt is recorded once.
			currentItemId = null;
			if ( PlayerPrefs.HasKey(idCode) )
				PlayerPrefs.DeleteKey(idCode);
			
			PlayerPrefs.SetString(idCode, receipt);
			
			return StatusType.StSuccess;
		}
		
		return StatusType.StFailed;
  	}
	#endregion
}
