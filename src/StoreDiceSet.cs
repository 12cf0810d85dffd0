/*
 * Inspector data for a store dice set: id, background, pips object, store type and price.
 */
using UnityEngine;

public class StoreDiceSet : MonoBehaviour
{
	public enum StoreType
	{
		Cube,
		Pips
	};
	
	public string diceId;
	
	public Material background;
	public GameObject pips;
	public StoreType type = StoreType.Cube;
	
	public int purchaseCredits = 100;
}
