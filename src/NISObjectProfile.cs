using UnityEngine;

/// <summary>
/// Serializable, so Unity shows and saves it inline on the owning object.
/// </summary>
[System.Serializable]
public class NISObjectProfile {
	public enum ObjectType {
		Misc,
		Furniture,
		Electronic,
		Pet,
		Reward,
		Food
	}
	/// <summary>
	/// objectID identifies the kind of item; instanceID identifies this one copy.
	/// </summary>
	public int objectID;
	public int instanceID;
    /*
     * Human readable name
     */
	public string realName;
    /* 
     human readable description of what the object does
     */
	public string description;
    /* virtual currency value of the object, used in the store */
	public int salesCost;
    /* the number of star ratings of the object */
	public int starRating;
    /* the rarity of the object : common, special, rare, super-rare */
	public int rarity;
    /* the icon's url */
	public string iconURL;

	
	/// <summary>
	/// Hidden from the inspector but still copied by CopyData.
	/// </summary>
	[HideInInspector]
	public int itemContainer;
	public ObjectType objectType;
    /* if true, virtual currency is used */
	public bool useVirtualCurrency;
    /* if true, real currency is used */
	public bool useRealCurrency;
    /* the player's inventory */
	public int playerInventory;
    /* determine if the object is virtual */
	public bool isVirtual;
    /* the local resource path */
	public string resourcePath;
    /* can this object be docked onto something? */
	public bool isDockable;
    /* can this object receive docked objects? */
	public bool isDock;
	

    /* expiry date */
	public string expDate;
	/// <summary>
	/// usage is not copied by CopyData, so a duplicate starts with its default value.
	/// </summary>
	[HideInInspector]
	public int usage;
    /* other properties */
	[HideInInspector]
	public bool local = true;
	
    /* duplication support func taht helps us */
	public NISObjectProfile(NISObjectProfile oldProfile) {
		// Field-by-field copy used by the copy constructor; oldProfile must not be null.
		CopyData(oldProfile);
	}
    /* constructor */
	public NISObjectProfile() {
		
	}

    /* peform a clean deep copy from the old profile into the current one */
	public void CopyData(NISObjectProfile oldProfile) {
        
		// Every field here is a value type, string or enum, so the copy shares no changeable state
		// with the source. usage is left out.
		realName              = oldProfile.realName;
		description           = oldProfile.description;
		salesCost             = oldProfile.salesCost;
		starRating            = oldProfile.starRating;
		rarity                = oldProfile.rarity;
		iconURL               = oldProfile.iconURL;
		useVirtualCurrency    = oldProfile.useVirtualCurrency;
		useRealCurrency       = oldProfile.useRealCurrency;
		playerInventory       = oldProfile.playerInventory;
		resourcePath          = oldProfile.resourcePath;
		isVirtual             = oldProfile.isVirtual;
		objectID              = oldProfile.objectID;
		objectType            = oldProfile.objectType;
		isDock                = oldProfile.isDock;
		isDockable            = oldProfile.isDockable;
		local                 = oldProfile.local;
		instanceID            = oldProfile.instanceID;
		itemContainer         = oldProfile.itemContainer;
		expDate = oldProfile.expDate;
	}
    /* end CopyData */
}
/* end NISObjectProfile */
