/*
 * Store button holding a dice item's id, store type, purchase look and price. A click hands the
 * button to the scene state that handles its store type.
 */
using UnityEngine;

public class StoreDiceButton : NUIButton
{
	public string diceId;
	
	public StoreDiceSet.StoreType type = StoreDiceSet.StoreType.Cube;
	
	public Material buyMaterial = null;
	public PackedSprite buyIcon = null;
	
	public int purchaseCredits = 10;
	
	void OnClick()
	{
		// Each looked-up state is cast directly, so the named state must be of the matching class.
		if(type == StoreDiceSet.StoreType.Cube)
			((CustomizeDiceState)NGameController.instance.GetSceneController().GetCurrentScene().FindStateByName("SelectDice")).OnSelect(this);
		else if(type == StoreDiceSet.StoreType.Pips)
			((CustomizePipsState)NGameController.instance.GetSceneController().GetCurrentScene().FindStateByName("SelectPips")).OnSelect(this);
	}
}
